/*
 * Exposes the viewer's play/pause and frame-stepping actions as ICommand objects. Each command
 * reads the player through VideoViewerModel.MediaPlayerModel on every call, so it always acts on
 * the video the player holds now. Stepping writes VideoFile.CurrentVideoFrame directly and is
 * enabled only while a video is loaded and not playing. Play/pause is sent out as an event rather
 * than called on the player.
 */
using System;
using System.Windows.Input;
using VideoEditor.Components.MediaPlayer;
using VideoEditor.Components.MediaPlayer.VideoControl;
using VideoEditor.Model;
using VideoEditor.UI.Service;

namespace VideoEditor.Components.VideoViewer
{
    /// <summary>
    /// The commands of the video viewer: play or pause, and step to the previous, next, first or
    /// last frame while the video does not play.
    /// </summary>
    public sealed class VideoViewerCommands
    {
        private readonly VideoViewerModel _model;

        public VideoViewerCommands(VideoViewerModel model)
        {
            _model = model;

            PlayVideoCommand = new RelayCommand(p => PlayVideo(), p => VideoFile != null);
            GotoPrevFrame = new RelayCommand(p => VideoFile.CurrentVideoFrame--,
                                             p => CanStep && VideoFile.CurrentVideoFrame > 0);
            // Frames are indexed from 0, so the last one is DurationFrames - 1: with 100 frames,
            // next and last stay enabled up to frame 98 and are disabled at 99.
            GotoNextFrame = new RelayCommand(p => VideoFile.CurrentVideoFrame++,
                                             p => CanStep && VideoFile.CurrentVideoFrame < VideoFile.DurationFrames - 1);
            GotoFirstFrame = new RelayCommand(p => VideoFile.CurrentVideoFrame = 0,
                                              p => CanStep && VideoFile.CurrentVideoFrame > 0);
            GotoLastFrame = new RelayCommand(p => VideoFile.CurrentVideoFrame = VideoFile.DurationFrames - 1,
                                             p => CanStep && VideoFile.CurrentVideoFrame < VideoFile.DurationFrames - 1);
        }

        public ICommand PlayVideoCommand { get; private set; }

        public ICommand GotoPrevFrame { get; private set; }

        public ICommand GotoNextFrame { get; private set; }

        public ICommand GotoFirstFrame { get; private set; }

        public ICommand GotoLastFrame { get; private set; }

        private MediaElementAbstract MediaElement
        {
            get { return _model.MediaPlayerModel.MediaElement; }
        }

        private VideoFile VideoFile
        {
            get { return MediaElement == null ? null : MediaElement.VideoFile; }
        }

        private bool CanStep
        {
            // A non-null VideoFile implies a non-null MediaElement, so the && keeps IsPlaying from
            // being read when there is no player.
            get { return VideoFile != null && !MediaElement.IsPlaying; }
        }

        /// <summary>
        /// Asks the player (MediaPlayerModel) to play or to pause.
        /// </summary>
        private void PlayVideo()
        {
            // A playing video is asked to pause and anything else to play; the player reacts
            // through whoever handles StopVideoPlayingHandler.
            var state = MediaElement.IsPlaying ? PlaybackCommand.Pause : PlaybackCommand.Play;
            EventControllerFactory.GetController(this).RaiseEvent(typeof(StopVideoPlayingHandler), this, new StateChangedEventArgs(state));
        }
    }
}
