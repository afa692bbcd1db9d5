/*
 * Makes a one-second 64x48 MPEG-4 clip from ffmpeg's test source in the temp folder, opens it
 * through MediaInfo, reads its size and container format with Inform templates, and checks that a
 * missing file opens as 0.
 */
using System.Diagnostics;
using System.IO;
using MediaInfoLib;
using Xunit;

public class MediaInfoTests
{
    [Fact]
    public void ProbesVideoMadeByFfmpegAndRefusesMissingFile()
    {
        string path = Path.Combine(Path.GetTempPath(), "mediainfo-probe.mp4");
        var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
            "-y -loglevel error -f lavfi -i testsrc=size=64x48:rate=10 -t 1 -c:v mpeg4 \"" + path + "\"")
            { UseShellExecute = false });
        // ffmpeg must be on PATH, or Process.Start throws, and the clip must be fully written
        // before MediaInfo opens it.
        ffmpeg.WaitForExit();

        var mediaInfo = new MediaInfo();
        Assert.True(mediaInfo.Open(path) > 0);
        // Each Option call sets the template that the next Inform fills.
        mediaInfo.Option("Inform", "Video;%Width%x%Height%");
        Assert.Equal("64x48", mediaInfo.Inform());
        mediaInfo.Option("Inform", "General;%Format%");
        Assert.Equal("MPEG-4", mediaInfo.Inform());
        mediaInfo.Close();

        Assert.Equal(0, new MediaInfo().Open(path + ".missing"));
    }
}
