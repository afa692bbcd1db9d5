/*
 * An observable collection whose change events do not travel with serialized data. It keeps its
 * own NonSerialized handler fields for CollectionChanged and PropertyChanged, and the event
 * accessors add and remove on those fields. The overridden On methods invoke only these fields, so
 * subscribers must attach through this class's events. After deserialization both fields are null
 * and nothing is raised until handlers are attached again.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace VideoEditor.Common
{
    /// <typeparam name="T"> Обобщение </typeparam>
    [Serializable]                          
    public class SObservableCollection<T> : ObservableCollection<T>, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps subscriber lists out of the serialized output.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChangedEventHandler;

        [NonSerialized]
        private NotifyCollectionChangedEventHandler _collectionChangedEventHandler;

        #region Constructors

        public SObservableCollection()
        {
        }


        #endregion

        #region Overrides
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler to a local before the null check means an unsubscribe between
            // check and call cannot leave a null delegate to invoke.
            NotifyCollectionChangedEventHandler handler = _collectionChangedEventHandler;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler handler = _propertyChangedEventHandler;

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Explicit implementation, so subscribers reach it only through an INotifyPropertyChanged
        /// reference.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { this._propertyChangedEventHandler += value; }
            remove { this._propertyChangedEventHandler -= value; }
        }
        #endregion

        #region INotifyCollectionChanged Members
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Delegate.Combine with a null first argument returns the new handler, so the
                // first subscription needs no special case.
                this._collectionChangedEventHandler =
                (NotifyCollectionChangedEventHandler)Delegate.Combine(
                this._collectionChangedEventHandler, value);
            }
            remove
            {
                // Delegate.Remove returns null once the last handler goes, which makes
                // OnCollectionChanged skip raising.
                this._collectionChangedEventHandler =
                (NotifyCollectionChangedEventHandler)Delegate.Remove(
                this._collectionChangedEventHandler, value);
            }
        }
        #endregion
    }
}
