/*
 * Base for models that raise PropertyChanged, with subscribers kept out of serialization.
 * Subscriptions are added and removed without a lock, and OnPropertyChanged reads the current
 * handler list once before raising the event.
 */
using System;
using System.ComponentModel;


namespace VideoEditor.Common
{
	[Serializable]
	public abstract class ModelBase : INotifyPropertyChanged
	{
		#region Events
		/// <summary>
		/// [NonSerialized] keeps subscribers out of the serialized graph, so after deserialization
		/// the field is null until handlers subscribe again.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler current = _propertyChanged;
				PropertyChangedEventHandler original;
				// Retry until no other thread swapped the field between our read and the
				// CompareExchange, so concurrent subscriptions are never lost.
				do
				{
					original = current;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combined, original);
				}
				while (current != original);
			}
			remove
			{
				PropertyChangedEventHandler current = _propertyChanged;
				PropertyChangedEventHandler original;
				// Same compare-and-swap retry as add, so a concurrent add or remove is not
				// overwritten.
				do
				{
					original = current;
					PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Remove(original, value);
					current = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, combined, original);
				}
				while (current != original);
			}
		}

		public void OnPropertyChanged(string propertyName)
		{
			// Read into a local so that a concurrent unsubscribe between the null check and the
			// call cannot leave a null to invoke.
			PropertyChangedEventHandler handler = _propertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion // Events
	}
}
