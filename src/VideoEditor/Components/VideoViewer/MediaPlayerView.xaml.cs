using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoEditor.Components.VideoViewer
{
    /// <summary>
    /// The video viewer: the player's picture at the zoom of its VideoViewerModel (the
    /// DataContext) and the playback, speed and zoom controls.
    /// </summary>
    public partial class MediaPlayerView : UserControl
    {
        public MediaPlayerView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
                {
                    var model = e.NewValue as VideoViewerModel;
                    if (model != null)
                    {
                        model.MediaPlayer = this;
                        model.ActualSize = videoArea.RenderSize;
                    }
                };
        }

        /// <summary>
        /// The model fits the video into the area it is given.
        /// </summary>
        private void VideoAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var model = DataContext as VideoViewerModel;
            if (model != null)
                model.ActualSize = e.NewSize;
        }

        private void VideoAreaMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var model = DataContext as VideoViewerModel;
            if (model == null || (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;
            model.Zoom(e.Delta > 0);
            e.Handled = true;
        }
    }
}
