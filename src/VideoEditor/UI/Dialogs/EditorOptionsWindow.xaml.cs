using System.Windows;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// The editor's options, shown over an EditorOptionsViewModel.
    /// </summary>
    public sealed partial class EditorOptionsWindow : Window
    {
        public EditorOptionsWindow(EditorOptionsViewModel model)
        {
            InitializeComponent();
            model.View = this;
            DataContext = model;
        }
    }
}
