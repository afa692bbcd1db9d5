/*
 * Fills the media fields of a VideoFile from the MediaInfo library whenever Uri is set.
 * ReadMediaInfo first turns the library's full text report into name/value records, then asks for
 * single numbers through Inform templates to set FrameRate, DurationFrames and Size. InformNumber
 * is the helper for those numbers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using MediaInfoLib;
using VideoEditor.Log;

namespace VideoEditor.Model
{
    /// <summary>
    /// Reads what MediaInfo tells about the video file.
    /// </summary>
    public sealed partial class VideoFile
    {
        /// <summary>
        /// Clears InfoParameters first, so a file that is missing or unreadable leaves no records
        /// from the previous file. An early return leaves FrameRate, DurationFrames and Size as
        /// they were.
        /// </summary>
        private void ReadMediaInfo()
        {
            InfoParameters.Clear();
            if (_uri == null || !_uri.IsFile || !File.Exists(_uri.LocalPath))
                return;

            try
            {
                var mediaInfo = new MediaInfo();
                // Open returns a positive count only when MediaInfo could read the file; otherwise
                // only Close runs.
                if (mediaInfo.Open(_uri.LocalPath) > 0)
                {
                    // The full report comes first, while no template is set: "Name : Value" lines
                    // under a line naming the stream, e.g. "Video" then "Format : AVC".
                    string section = string.Empty;
                    foreach (var line in mediaInfo.Inform().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int colon = line.IndexOf(':');
                        // A line without a colon names the stream whose parameters follow.
                        if (colon < 0)
                        {
                            section = line.Trim();
                            continue;
                        }
                        // Only the first colon splits the line, so "Duration : 1:23" keeps "1:23"
                        // as the value. With no stream line seen yet, the outer Trim removes the
                        // leading space.
                        InfoParameters.Add(new InfoParametersRecord(string.Format("{0} {1}", section, line.Substring(0, colon).Trim()).Trim(),
                                                                    line.Substring(colon + 1).Trim()));
                    }

                    double frameRate = InformNumber(mediaInfo, "Video;%FrameRate%");
                    double frames = InformNumber(mediaInfo, "Video;%FrameCount%");
                    // Without a frame count (FLV often has none) the length in milliseconds gives it.
                    if (frames <= 0)
                        frames = InformNumber(mediaInfo, "General;%Duration%") * 0.001 * frameRate;
                    FrameRate = frameRate;
                    DurationFrames = (int)Math.Round(frames);
                    Size = new Size(InformNumber(mediaInfo, "Video;%Width%"), InformNumber(mediaInfo, "Video;%Height%"));
                }
                mediaInfo.Close();
            }
            catch (Exception ex)
            {
                // An exception is only logged. Fields already set stay set.
                VideoEditorLog.WriteException(ex);
            }
        }

        /// <summary>
        /// Sets the Inform template and parses the answer with invariant culture. An empty or
        /// unparseable answer gives 0, because TryParse sets value to 0 when it fails.
        /// </summary>
        private static double InformNumber(MediaInfo mediaInfo, string template)
        {
            mediaInfo.Option("Inform", template);
            double value;
            double.TryParse(mediaInfo.Inform(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }
}
