using System;
using System.Windows;

namespace VideoEditor {
	/// <summary>
	/// сообщение посылаемое при изменении размера окна
	/// </summary>
	public sealed class SizeEventArgs : EventArgs {
		/// <summary>
		/// получить или установить новый размер
		/// </summary>
		public Size Size {
			get;
			set;
		}
	}
}
