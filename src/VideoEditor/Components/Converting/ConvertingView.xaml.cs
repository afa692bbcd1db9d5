/*
 * A WPF user control's code-behind; its constructor only loads the layout declared in XAML.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace VideoEditor.Components.Converting
{
    /// <summary>
    /// ConvertingView.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertingView : UserControl
    {
        public ConvertingView()
        {
            // Loads the XAML markup; named elements in it exist only after this call.
            InitializeComponent();
        }
    }
}
