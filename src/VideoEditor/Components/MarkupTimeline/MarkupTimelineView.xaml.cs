using System.Windows;
using System.Windows.Controls;
using VideoEditor.Common;

namespace VideoEditor.Components.MarkupTimeline
{
    /// <summary>
    /// The markup timeline under the video; its DataContext is the MarkupTimelineModel.
    /// </summary>
    public partial class MarkupTimelineView : UserControl
    {
        public MarkupTimelineView()
        {
            InitializeComponent();
            DataContextChanged += MarkupTimelineViewDataContextChanged;
        }

        private void MarkupTimelineViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as MarkupTimelineModel;
            if (oldModel != null)
                oldModel.ScrollRequested -= ModelScrollRequested;
            var model = e.NewValue as MarkupTimelineModel;
            if (model != null)
                model.ScrollRequested += ModelScrollRequested;
        }

        private void ModelScrollRequested(object sender, EventArgs<int> e)
        {
            if (e.Value >= 0 && e.Value < dataGrid.Items.Count)
                dataGrid.ScrollIntoView(dataGrid.Items[e.Value]);
        }
    }
}
