// Stand-in for the WPF Toolkit's MessageBox: hands on to System.Windows.MessageBox.
using System.Windows;

namespace Microsoft.Windows.Controls
{
  public static class MessageBox
  {
    /// <summary>
    /// Shows the system dialog, not the toolkit's own styled message window.
    /// </summary>
    public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
    {
      return owner == null
        ? System.Windows.MessageBox.Show(messageBoxText, caption, button, icon, defaultResult)
        : System.Windows.MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult);
    }
  }
}
