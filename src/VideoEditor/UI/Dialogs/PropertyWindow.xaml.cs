using System.Windows;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// The project's properties: the project given as DataContext is edited in place.
    /// </summary>
    public partial class PropertyWindow : Window
    {
        public PropertyWindow()
        {
            InitializeComponent();
        }
    }
}
