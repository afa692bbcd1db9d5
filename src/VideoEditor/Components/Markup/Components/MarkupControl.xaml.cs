using System.Windows;
using System.Windows.Controls;
using VideoEditor.Components.Markup.Components.ViewModel;

namespace VideoEditor.Components.Markup.Components
{
    /// <summary>
    /// The markup over the video: its Canvy and the buttons of the markup items. The view model
    /// (DataContext) draws on this control's Canvy.
    /// </summary>
    public partial class MarkupControl : UserControl
    {
        public MarkupControl()
        {
            InitializeComponent();
            DataContextChanged += MarkupControlDataContextChanged;
        }

        private void MarkupControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = e.NewValue as MarkupControlViewModel;
            if (model != null)
                model.Canvy = canvy;
        }
    }
}
