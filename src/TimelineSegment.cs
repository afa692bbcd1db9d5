using System;
using System.Collections.Generic;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimelineObject;
using VideoEditor;

/// <summary>
/// Represents a segment of a markup object on the timeline.
/// </summary>
public sealed partial class TimelineSegment : ViewModelBase
{
    private int _startingFrame;

    private EventHandler _startingFrameChanged;

    private bool _isNotifying;

    /// <summary>
    /// Gets or sets the markup timeline object model that owns the segment.
    /// </summary>
    public MarkupTimelineObjectModel Model { get; set; }

    /// <summary>
    /// Gets or sets the first frame of the segment.
    /// </summary>
    public int StartingFrame
    {
        get { return _startingFrame; }
        set
        {
            if (_startingFrame != value)
            {
                // Negative starting frames are rejected; zero is allowed.
                if (value < 0)
                    throw new ArgumentException(ReservedStatics.DecryptString("yVMLK\u001FLZ\\KVPQ\u001FYM^RZ\u001FRJLK\u001F]Z\u001FXMZ^KZM\u001FPM\u001FZNJ^SL\u001FKP\u001F\u000F\u0011"));

                // The owner captures the segment before the change so that undo can restore it;
                // while undoing nothing is captured, so the undo itself is not recorded again.
                if (!IsUndoing)
                    Model.CaptureContainer(this);

                _startingFrame = value;
                RaisePropertyChanged(() => StartingFrame);
                // EndFrame depends on the starting frame, so bindings to it must be told as well.
                RaisePropertyChanged(() => EndFrame);
                OnStartingFrameChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the length of the segment in frames.
    /// </summary>
    public int Duration
    {
        get { return _duration; }
        set
        {
            if (_duration == value)
                return;

            // A segment always spans at least one frame, which matches the initial value of 1.
            if (value < 1)
                throw new ArgumentException(ReservedStatics.DecryptString("sZQXKW\u001FPY\u001FLZ\\KVPQ\u001FRJLK\u001F]Z\u001FXMZ^KZM\u001FKW^Q\u001F\u000F\u0011"));

            if (!IsUndoing)
                Model.CaptureContainer(this);

            _duration = value;
            RaisePropertyChanged(() => Duration);
            // EndFrame depends on the duration, so bindings to it must be told as well.
            RaisePropertyChanged(() => EndFrame);
        }
    }

    /// <summary>
    /// Gets the frame that follows the last frame of the segment.
    /// </summary>
    public int EndFrame
    {
        // Exclusive end, for example start 10 with duration 5 gives 15, one past the last frame.
        get { return StartingFrame + Duration; }
    }

    /// <summary>
    /// The markup sections of the segment.
    /// </summary>
    public List<MarkupSection> MarkupSections = new List<MarkupSection>();

    private int _duration = 1;

    /// <summary>
    /// Set while an undo puts old values back; nothing in this program undoes a segment.
    /// </summary>
    private bool IsUndoing { get; set; }

    /// <summary>
    /// Nothing in this program listens to a segment's start.
    /// </summary>
    private void OnStartingFrameChanged()
    {
    }
}
