/*
 * Four playback commands, valued zero to three in order. Play is the default.
 */
namespace VideoEditor
{
    public enum PlaybackCommand
    {
        Play,
        Pause,
        SoftPause,
        Stop
    }
}
