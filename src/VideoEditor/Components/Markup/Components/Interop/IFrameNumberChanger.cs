/*
 * Extends INotifyPropertyChanged with settable properties for the current video frame, the frame
 * rate and the duration in frames.
 */
using System.ComponentModel;

namespace VideoEditor.Components.Markup.Components.Interop
{
    public interface IFrameNumberChanger: INotifyPropertyChanged
    {
        int CurrentVideoFrame { get; set; }
        double FrameRate { get; set; }
        int DurationFrames { get; set; }
    }
}
