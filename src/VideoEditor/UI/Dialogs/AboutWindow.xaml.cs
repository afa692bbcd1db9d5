using System;
using System.Windows.Controls;
using System.Windows.Input;
using VideoEditor.Model;

namespace VideoEditor.UI.Dialogs {
	/// <summary>
	/// Logique d'interaction pour AboutWindow.xaml
	/// </summary>
	public sealed partial class AboutWindow {
		/// <summary>
		/// Initializes a new instance of the <see cref="AboutWindow"/> class.
		/// </summary>
		public AboutWindow() {
			InitializeComponent();
			Loaded += AboutWindowLoaded;
		}

		void AboutWindowLoaded(object sender, System.Windows.RoutedEventArgs e) {
			PID.Visibility = String.IsNullOrEmpty(RegistrationManager.Instance.PID) ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
		}

		private void WindowMouseDown(object sender, MouseButtonEventArgs e) {
			DragMove();
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
			Close();
		}
	}
}
