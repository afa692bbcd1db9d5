using System.Windows;

namespace VideoEditor
{
    /// <summary>
    /// Asks which kind of object to add; its DataContext is a SelectObjectTypeViewModel.
    /// </summary>
    public partial class SelectObjectTypeView : Window
    {
        public SelectObjectTypeView()
        {
            InitializeComponent();
        }
    }
}
