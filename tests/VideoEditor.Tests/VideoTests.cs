/*
 * Builds a three-second FLV with ffmpeg, adds metadata with yamdi, and rewrites three metadata
 * fields with FlvTools. It then checks the fields through ffprobe and checks the raw keyframe
 * index in the file's bytes. Run requires every external program to exit with 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using VideoEditor.Models;
using Xunit;

public class VideoTests
{
    /// <summary>
    /// After yamdi the conversion rewrites metadata of the FLV (FlvTools): a longer text moves the
    /// tags behind it, and the keyframe index must still point at the video tags.
    /// </summary>
    [Fact]
    public void MetadataRewriteKeepsTheKeyframeIndexOfTheConvertedVideo()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string converted = Path.Combine(dir, "clip.converted.flv");
        string meta = Path.Combine(dir, "clip.meta.flv");
        // At 10 fps for 3 s with a keyframe every 10 frames, the clip has keyframes at frames 0,
        // 10 and 20, so the index holds 3 entries.
        Run("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=64x48:rate=10 -t 3 -g 10 -c:v flv1 \"" + converted + "\"");
        Run("yamdi", "-i \"" + converted + "\" -o \"" + meta + "\" -c editor");

        FlvTools.RewriteMetadataAttribute(meta, "creator", "a creator name longer than before");
        FlvTools.RewriteMetadataAttribute(meta, "datasize", 12345);
        FlvTools.RewriteMetadataAttribute(meta, "missing", "nothing changes");

        string tags = Run("ffprobe", "-v error -show_format \"" + meta + "\"");
        Assert.Contains("TAG:creator=a creator name longer than before", tags);
        Assert.Contains("TAG:datasize=12345", tags);
        Assert.DoesNotContain("missing", tags);

        byte[] file = File.ReadAllBytes(meta);
        // ASCII decoding turns each byte into one char, so the char index equals the byte offset.
        int index = IndexOf(file, "filepositions") + "filepositions".Length;
        // After the name comes an AMF array type byte, then a 4-byte big-endian entry count.
        int count = (file[index + 1] << 24) | (file[index + 2] << 16) | (file[index + 3] << 8) | file[index + 4];
        Assert.Equal(3, count);
        for (int i = 0; i < count; i++)
        {
            var number = new byte[8];
            // Each entry takes 9 bytes, a type byte and then an 8-byte big-endian double. The +1
            // skips the type byte, and the reverse makes it readable by BitConverter.
            Array.Copy(file, index + 5 + i * 9 + 1, number, 0, 8);
            Array.Reverse(number);
            // Each offset must land on an FLV tag whose type byte is 9, a video tag.
            Assert.Equal(9, file[(int) BitConverter.ToDouble(number, 0)]);
        }
        Directory.Delete(dir, true);
    }

    private static int IndexOf(byte[] data, string text)
    {
        string ascii = Encoding.ASCII.GetString(data);
        return ascii.IndexOf(text, StringComparison.Ordinal);
    }

    private static string Run(string program, string arguments)
    {
        var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
        // Reading stdout before WaitForExit keeps a full output pipe from blocking the child.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output;
    }
}
