/*
 * Wraps one swappable playback element and exposes its loading and initialization state for
 * binding. An event hub delivers stop-video-playing events, which are forwarded to the element as
 * playback commands. The element's VideoFile changes and its Initialized event drive IsLoading and
 * IsInitialized. Each change of IsInitialized is broadcast back through the hub as a media-changed
 * event. Switching the element type stops and detaches the old element before the new one is
 * created and attached.
 */
namespace VideoEditor.Components.MediaPlayer;

using System;
using System.ComponentModel;
using global::VideoEditor.Components.MediaPlayer.VideoControl;
using global::VideoEditor.Components.VideoViewer;
using global::VideoEditor.Model;

public sealed class MediaPlayerModel : INotifyPropertyChanged
{
    private readonly EventHub _eventController;
    private bool _isInitialized;
    private bool _isLoading;
    private MediaElementType _mediaElementType = MediaElementType.Emgu;
    private MediaElementAbstract _mediaElement;

    public MediaPlayerModel()
    {
        // Registers for stop-video-playing events on this model's hub; HandleStopVideoPlaying
        // reads their arguments either as an explicit playback command or as a plain request to
        // pause.
        this._eventController = EventControllerFactory.GetController(this);
        this._eventController.AddHandler(typeof(StopVideoPlayingHandler), this.HandleStopVideoPlaying);

        #region ctor

        // Both flags already hold false, so these setters return without notifying; in particular
        // IsInitialized raises no hub event here, before any element exists.
        this.IsInitialized = false;
        this.IsLoading = false;

        // With no element yet, the MediaElementType setter creates one even though the requested
        // type equals the stored default, Emgu.
        this.ChangeMediaElement(this._mediaElementType);

        #endregion
    }

    #region Public properties

    public MediaElementType MediaElementType
    {
        get
        {
            return this._mediaElementType;
        }

        set
        {
            // The null check lets assigning the current type recreate a missing element; assigning
            // the same type while an element exists does nothing.
            if (this._mediaElementType != value || this.MediaElement == null)
            {
                this.CreateMediaElement(value);
                this.OnPropertyChanged("MediaElementType");
            }
        }
    }

    public MediaElementAbstract MediaElement
    {
        get
        {
            return this._mediaElement;
        }

        private set
        {
            if (this._mediaElement != value)
            {
                this._mediaElement = value;
                this.OnPropertyChanged();
            }
        }
    }

    public bool IsLoading
    {
        get
        {
            return this._isLoading;
        }

        private set
        {
            if (this._isLoading != value)
            {
                this._isLoading = value;
                this.OnPropertyChanged();
            }
        }
    }

    public bool IsInitialized
    {
        get
        {
            return this._isInitialized;
        }

        private set
        {
            if (value == this._isInitialized)
            {
                return;
            }

            this._isInitialized = value;
            this.OnPropertyChanged("IsInitialized");

            // Raised on both transitions, to true and to false, carrying the element's current
            // video file.
            this._eventController.RaiseEvent(
                typeof(MediaChangedHandler),
                this,
                new VideoFileEventArgs { VideoFile = this.MediaElement.VideoFile });
        }
    }

    #endregion

    #region Event handlers

    private void HandleStopVideoPlaying(object sender, EventArgs eventArgs)
    {
        // Arguments of any other type are treated as a pause request, applied only while the
        // element is playing.
        if (eventArgs is StateChangedEventArgs)
        {
            var args = eventArgs as StateChangedEventArgs;
            switch (args.State)
            {
                case PlaybackCommand.Play:
                    this.MediaElement.Play();
                    break;

                case PlaybackCommand.Pause:
                    this.MediaElement.Pause();
                    break;

                case PlaybackCommand.SoftPause:
                    this.MediaElement.SoftPause();
                    break;

                case PlaybackCommand.Stop:
                    // Stop is only sent to a playing element, whereas Play, Pause and SoftPause
                    // are passed on unconditionally.
                    if (this.MediaElement.IsPlaying)
                    {
                        this.MediaElement.Stop();
                    }

                    break;
            }
        }
        else
        {
            if (this.MediaElement.IsPlaying)
            {
                this.MediaElement.Pause();
            }
        }
    }

    #endregion

    #region Private methods

    private void CreateMediaElement(MediaElementType type)
    {
        // The type is stored before the switch, so an unlisted value changes the type while
        // keeping the old element; VlcPlayer creates nothing and leaves MediaElement null.
        this._mediaElementType = type;
        MediaElementAbstract mediaElement = null;
        switch (type)
        {
            case MediaElementType.MediaElement:
                mediaElement = new MediaElementWrapper();
                break;
            case MediaElementType.VlcPlayer:
                break;
            case MediaElementType.Emgu:
                mediaElement = new MediaElementEmguWrapper();
                break;
            default:
                return;
        }

        this.MediaElement = mediaElement;
    }

    #endregion

    #region Public methods

    public void ChangeMediaElement(MediaElementType type)
    {
        // The old element is stopped and unsubscribed first, so its later VideoFile changes cannot
        // reset this model's flags.
        if (this.MediaElement != null)
        {
            this.MediaElement.Stop();
            this.MediaElement.PropertyChanged -= this.ElementPropertyChanged;
        }

        // With the same type and an existing element, the setter keeps the current element, which
        // is then only stopped and resubscribed.
        this.MediaElementType = type;

        if (this.MediaElement != null)
        {
            this.MediaElement.PropertyChanged += this.ElementPropertyChanged;
            // Only this handler sets the flag to true; ElementPropertyChanged sets it back to
            // false whenever the element's VideoFile changes.
            this.MediaElement.Initialized += (s, e) => { this.IsInitialized = true; };
        }
    }

    private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "VideoFile":
                // Loading is reported while a file is assigned; clearing the file to null ends it.
                this.IsLoading = this.MediaElement.VideoFile != null;
                this.IsInitialized = false;
                break;
        }
    }

    #endregion

    #region INotifyPropertyChanged memeber

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The parameterless calls pass a null name, which by INotifyPropertyChanged convention tells
    /// listeners that all properties changed.
    /// </summary>
    private void OnPropertyChanged(string propertyName = null)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    #endregion
}
