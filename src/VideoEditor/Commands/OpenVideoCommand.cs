/*
 * Opens a video into the project as an undoable step. Execute pauses playback and records the
 * command with the undo ActionManager, which runs ExecuteCore. On its first run ExecuteCore takes
 * a file from a preset path or a dialog and classifies it with MediaInfo. Media that is not FLV
 * with AVC or VP6 video is converted with ffmpeg and then yamdi on a worker delegate while a
 * progress dialog shows. Later runs (redo) reload the stored path, and UnExecuteCore reloads the
 * file shown before. During conversion, ffmpeg's stderr handler updates progress and a 500 ms
 * dispatcher timer handles cancel; both share _convertionResult and the process fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using MediaInfoLib;

namespace VideoEditor.Commands
{
  public sealed class OpenVideoCommand : EditorCommand<MainWindowModel>
  {
    /// <summary>
    /// Conversion progress in percent, parsed from ffmpeg output; reset to 0 at the start of every
    /// conversion.
    /// </summary>
    public double ProgressStep;

    /// <summary>
    /// Other means a missing file or no video stream, Media means video that needs conversion, and
    /// PlayableMedia is loaded as is.
    /// </summary>
    private enum CheckResult
    {
      Other,
      Media,
      PlayableMedia
    }
    /// <summary>
    /// Set true just before ffmpeg starts, cleared by an exception or a confirmed cancel, and read
    /// by ExecuteCore once ConvertToFlv returns.
    /// </summary>
    private bool _convertionResult;
    /// <summary>
    /// Path shown before this open, for UnExecuteCore; null when nothing was loaded, so undo then
    /// just empties the project's video list.
    /// </summary>
    private string _previousFileName;
    private string _fileName;
    /// <summary>
    /// Held in fields so TimerTick can kill whichever process is still running; nulled after a
    /// successful conversion.
    /// </summary>
    private Process _processConvert1;
    private Process _processConvert2;
    /// <summary>
    /// Source length in seconds, taken from ffmpeg's Duration line and used as the divisor for
    /// progress.
    /// </summary>
    private double _videoDuration;
    /// <summary>
    /// For a line with "Duration: 00:01:30.50," group 1 is 00:01:30.50.
    /// </summary>
    private readonly Regex _durationRegex = new Regex(@"Duration:\s+([0-9][0-9]:[0-9][0-9]:[0-9][0-9]\.[0-9][0-9])\,",
                                                      RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// For "... kB time=45.20 bitrate ..." group 1 is 45.20, the seconds encoded so far.
    /// </summary>
    private readonly Regex _progressRegex = new Regex(@"kB\s+time=([0-9]+\.[0-9]+)\s+bitrate",
                                                      RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Stays true until a file is loaded. After that ExecuteCore only replays _fileName.
    /// </summary>
    private bool _runOnce = true;

    public OpenVideoCommand(MainWindowModel model) : base(model) { }

    public override void Execute(object parameter)
    {
      Model.PauseVideo();
      Model.ShowRegServComment = false;
      base.Execute(parameter);
      Model.ActionManager.RecordAction(this);
    }

    protected override void ExecuteCore()
    {
      if (_runOnce)
      {
        var openFileDialog = new OpenFileDialog
        {
          Filter = Resources.LocalizedStrings.ActioOpenFileDialogFilter
        };
        bool? result;
        // A preset path skips the dialog and counts as confirmed; if the file is missing,
        // CheckMediaFile reports Other.
        if (!string.IsNullOrEmpty(Model.OpenVideoPath))
        {
          openFileDialog.FileName = Model.OpenVideoPath;
          result = true;
        }
        else
        {
          result = openFileDialog.ShowDialog();
        }
        // A cancelled dialog loads nothing and falls through to the property change and command
        // replacement below.
        if (result != null && (bool) result && !string.IsNullOrEmpty(openFileDialog.FileName))
        {
          // Captured before anything changes so that undo can restore the file that was playing.
          _previousFileName = Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile == null
                         ? null
                         : Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile.Uri.LocalPath;
          _fileName = openFileDialog.FileName;
          CheckResult mediaType = CheckMediaFile(_fileName);
          switch (mediaType)
          {
            case CheckResult.Media:
              {
                var msgResult = Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, "Video file conversion is required. Please, select the output file location.",
                                                                "Add Video",
                                                                MessageBoxButton.OKCancel,
                                                                MessageBoxImage.Asterisk,
                                                                MessageBoxResult.Cancel);
                if (msgResult != MessageBoxResult.OK)
                {
                  return;
                }
                var sfd = new SaveFileDialog();
                var extension = Path.GetExtension(_fileName);
                if (extension != null)
                {
                  string defaultFileName;
                  // An .flv source gets a "_v" suffix so the output does not overwrite it. If
                  // adding two characters would exceed 254, the two characters before ".flv" are
                  // removed first, e.g. "...ABCD.flv" becomes "...AB_v.flv".
                  if (extension == ".flv")
                  {
                    defaultFileName = _fileName;
                    if (defaultFileName.Length + 2 > 254)
                    {
                      defaultFileName = defaultFileName.Remove(defaultFileName.Length - 6, 2);
                    }
                    defaultFileName = Path.ChangeExtension(defaultFileName, null) + "_v.flv";
                  }
                  else
                  {
                    defaultFileName = Path.ChangeExtension(_fileName, ".flv");
                  }
                  sfd.DefaultExt = ".flv";
                  sfd.Filter = "Flv (.flv)|*.flv";
                  sfd.FileName = Path.GetFileName(defaultFileName);
                  sfd.InitialDirectory = Path.GetDirectoryName(defaultFileName);
                }
                var sfdResult = sfd.ShowDialog();
                if (!sfdResult.Value)
                {
                  return;
                }
                _convertionResult = false;
                // Defaults in kbit/s and keyframe interval, used as they stand when MediaInfo
                // cannot open the file.
                var videoBitrate = 1000;
                var audioBitrate = 128;
                var keyFrame = 10;
                var mediaInfo = new MediaInfo();
                var culture = CultureInfo.CreateSpecificCulture("en-US");
                if (mediaInfo.Open(_fileName) > 0)
                {
                  mediaInfo.Option("Inform", "Video;%BitRate%");
                  var inform = mediaInfo.Inform();
                  int.TryParse(inform, NumberStyles.Integer, culture, out videoBitrate);
                  // MediaInfo reports bits per second: 1500000 * 0.001 gives 1500 kbit/s. An
                  // unreported bitrate (or no audio stream) parses as 0 and keeps the default.
                  videoBitrate = (int) (videoBitrate*0.001);
                  if (videoBitrate <= 0)
                  {
                    videoBitrate = 1000;
                  }
                  mediaInfo.Option("Inform", "Audio;%BitRate%");
                  inform = mediaInfo.Inform();
                  int.TryParse(inform, NumberStyles.Integer, culture, out audioBitrate);
                  audioBitrate = (int) (audioBitrate*0.001);
                  if (audioBitrate <= 0)
                  {
                    audioBitrate = 128;
                  }
                  mediaInfo.Option("Inform", "Video;%Format_Settings_GOP%");
                  inform = mediaInfo.Inform();
                  if (!string.IsNullOrEmpty(inform))
                  {
                    // A GOP value such as "M=3, N=12" leaves "12", which parses to 12; if parsing
                    // fails, keyFrame becomes 0 and falls back to 10 below.
                    inform = inform.Substring(inform.IndexOf("N=") + 2);
                    int.TryParse(inform, NumberStyles.Integer, culture, out keyFrame);
                  }
                  if (keyFrame <= 0)
                  {
                    keyFrame = 10;
                  }
                  mediaInfo.Close();
                }
                // Blocks until conversion ends. _convertionResult is set inside it and cleared
                // again by a failed step or a confirmed cancel.
                string convertedFile = ConvertToFlv(_fileName, sfd.FileName, videoBitrate, keyFrame, audioBitrate, Application.Current.MainWindow.Dispatcher);
                // On failure or cancel, any file at the chosen output path is removed and nothing
                // is loaded.
                if (!_convertionResult)
                {
                  if (File.Exists(convertedFile)) File.Delete(convertedFile);
                  return;
                }
                // The converted file is what gets loaded and replayed on redo.
                _fileName = sfd.FileName;
              }
              break;
            case CheckResult.Other:
              Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, string.Format("You should select media file.\nFile \"{0}\" doesn't contain video data.", Path.GetFileName(_fileName)),
                                              "Add Video",
                                              MessageBoxButton.OK,
                                              MessageBoxImage.Asterisk,
                                              MessageBoxResult.Cancel);
              return;
          }
          // Reached for PlayableMedia directly and for Media after a successful conversion.
          Process(_fileName);
          // Cleared only after a load, so redo replays _fileName without dialogs and undo has
          // something to revert.
          _runOnce = false;
        }
      }
      else
      {
        Process(_fileName);
      }

      Model.OnPropertyChanged("ProjectName");
      // This instance now only replays its file, so the next open needs a fresh command to become
      // a new undo step.
      Model.OpenVideoCommand = new OpenVideoCommand(Model);
    }

    protected override void UnExecuteCore()
    {
      // A cancelled open loaded nothing, so its undo leaves the video shown now.
      if (_runOnce)
      {
        return;
      }
      Process(_previousFileName);
    }

    /// <summary>
    /// Clears Videos first, so the project holds at most one video; for a missing or null path it
    /// stops there and leaves the project empty. The player's VideoFile is set to null before the
    /// new item, so it is reassigned from an empty state.
    /// </summary>
    private void Process(string fileName)
    {
      if (Model.Project.Videos.Count > 0)
      {
        Model.Project.Videos.Clear();
      }
      if (!File.Exists(fileName))
      {
        return;
      }
      var uri = new Uri(fileName);
      var file = new VideoEditor.Model.VideoFile(Model.Project.VideoFileId)
                 {
                   Uri = uri
                 };
      Model.Project.Videos.Add(file);
      Model.Project.Videos.SelectedItem = file;
      // Every scenario is pointed at the newly loaded file.
      foreach (var scenario in Model.Project.Scenarios)
      {
        scenario.VideoFile = file;
      }
      Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = null;
      Model.VideoViewerModel.MediaPlayerModel.MediaElement.VideoFile = Model.Project != null ? Model.Project.Videos.SelectedItem : null;
    }

    /// <summary>
    /// Missing file gives Other; if MediaInfo cannot open the file the result stays PlayableMedia.
    /// Otherwise: no video format gives Other, a container other than "Flash Video" gives Media,
    /// and FLV with AVC or VP6 gives PlayableMedia, any other FLV codec Media.
    /// </summary>
    private CheckResult CheckMediaFile(string path)
    {
      if (!File.Exists(path))
      {
        return CheckResult.Other;
      }
      CheckResult result = CheckResult.PlayableMedia;
      var mediaInfo = new MediaInfo();
      if (mediaInfo.Open(path) > 0)
      {
        mediaInfo.Option("Inform", "Video;%Format%");
        string video = mediaInfo.Inform();
        if (string.IsNullOrEmpty(video))
        {
          result = CheckResult.Other;
        }
        else
        {
          mediaInfo.Option("Inform", "General;%Format%");
          var container = mediaInfo.Inform();
          if (container != "Flash Video")
          {
            result = CheckResult.Media;
          }
          else
          {
            mediaInfo.Option("Inform", "Video;%Format%");
            video = mediaInfo.Inform();
            switch (video)
            {
              case "AVC":
              case "VP6":
                break;
              default:
                result = CheckResult.Media;
                break;
            }
          }
        }
      }
      mediaInfo.Close();
      return result;
    }

    /// <summary>
    /// Runs the conversion on a thread pool thread through the delegate's BeginInvoke, shows the
    /// progress dialog on the calling thread, then waits in EndInvoke. It returns destinationFile
    /// whatever the outcome; callers check _convertionResult.
    /// </summary>
    public string ConvertToFlv(string sourceFile, string destinationFile, int videoBitrate, int keyFrame, int audioBitrate, Dispatcher disp)
    {
      var action = new Action(() =>
      {
        DispatcherTimer timer = null;
        try
        {
          ProgressStep = 0;
          _videoDuration = 0;
          // Created on the passed dispatcher so TimerTick runs on that thread and can show message
          // boxes.
          timer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Normal, TimerTick, disp);
          timer.Start();
          Model.ProgressDialogModel.IsCanceled = false;
          // Files are chained by suffix: for out.flv, ffmpeg writes out.flv.converted.flv, yamdi
          // writes out.flv.meta.flv, and that is moved to out.flv.
          var argumentsConvert1 = string.Format(@"-i ""{0}"" -vcodec libx264 -b {1}k -threads {2} -g {3} -nr 500 -acodec libmp3lame -ar 44100 -ac 2 -ab {4}k -i_qfactor 0.71 -f flv -y ""{5}.converted.flv"" ", 
            sourceFile, videoBitrate, Environment.ProcessorCount, keyFrame, audioBitrate, destinationFile);
          var argumentsConvert2 = string.Format(@"-i ""{0}.converted.flv"" -o ""{0}.meta.flv"" -c ""TordeNia Editor"" -s -k ", destinationFile);
          _processConvert1 = new Process
          {
            StartInfo =
            {
              CreateNoWindow = true,
              UseShellExecute = false,
              FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe",
              Arguments = argumentsConvert1,
              RedirectStandardError = true
            }
          };
          _processConvert1.ErrorDataReceived += ProcessConvert1ErrorDataReceived;
          // Set before Start so that a cancel during ffmpeg can clear it.
          _convertionResult = true;
          _processConvert1.Start();
          _processConvert1.BeginErrorReadLine();
          _processConvert1.WaitForExit();
          _processConvert1.Close();
          // ffmpeg has ended here, so the bar is set to 100 whatever the last parsed value was.
          Model.ProgressDialogModel.SetProgress(100);
          _processConvert2 = new Process
          {
            StartInfo =
            {
              CreateNoWindow = true,
              UseShellExecute = false,
              FileName = AppDomain.CurrentDomain.BaseDirectory + "yamdi.exe",
              Arguments = argumentsConvert2
            }
          };
          _processConvert2.Start();
          _processConvert2.WaitForExit();
          // The target is deleted first because File.Move throws when the destination exists.
          File.Delete(destinationFile);
          File.Move(destinationFile + ".meta.flv", destinationFile);
          File.Delete(destinationFile + ".converted.flv");
          File.Delete(destinationFile + ".meta.flv");
          _processConvert1.Dispose();
          _processConvert1 = null;
          _processConvert2.Dispose();
          _processConvert2 = null;
        }
        catch (Exception ex)
        {
          // Marshalled with BeginInvoke because this catch runs on the worker thread.
          _convertionResult = false;
          Log.VideoEditorLog.WriteException(ex);
          Model.MainWindow.Dispatcher.BeginInvoke(new Action(() => 
            Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, "File already in use. Please, close all media players.", "Converting video file",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Asterisk,
                                    MessageBoxResult.OK)));
        }
        finally
        {
          // Stops the polling and closes the dialog on success, failure and cancel alike.
          if (timer != null)
          {
            timer.Stop();
          }
          Model.ProgressDialogModel.Close();
          Model.MainWindow.Dispatcher.BeginInvoke(new Action(() => Model.MainWindow.Focus()));
        }
      });
      IAsyncResult ar = action.BeginInvoke(null, null);
      Model.ProgressDialogModel.Show("Converting video file…", true, true);
      action.EndInvoke(ar);
      return destinationFile;
    }

    /// <summary>
    /// Called for each stderr line of ffmpeg, off the UI thread. Progress is time*100/duration,
    /// e.g. 45.2 s of 90.5 s gives about 49.9; before a duration is known the result is infinite,
    /// which the check below resets to 0.
    /// </summary>
    private void ProcessConvert1ErrorDataReceived(object sender, DataReceivedEventArgs e)
    {
      var culture = CultureInfo.CreateSpecificCulture("en-US");
      if (string.IsNullOrEmpty(e.Data))
      {
        return;
      }
      var mathes = _durationRegex.Match(e.Data);
      if (mathes.Success)
      {
        var duration = mathes.Groups[1].ToString();
        TimeSpan time;
        // An unparsable duration leaves TimeSpan.Zero, so _videoDuration becomes 0.
        TimeSpan.TryParse(duration, out time);
        _videoDuration = time.TotalMilliseconds * 0.001;
      }
      mathes = _progressRegex.Match(e.Data);
      if (mathes.Success)
      {
        double progress;
        double.TryParse(mathes.Groups[1].ToString(), NumberStyles.Float, culture, out progress);
        ProgressStep = progress * 100 / _videoDuration;
        if (ProgressStep > 100)
        {
          ProgressStep = 0;
        }
        Model.ProgressDialogModel.SetProgress(ProgressStep);
      }
    }

    /// <summary>
    /// Runs every 500 ms on the dispatcher thread. A cancel request is confirmed first; "No" resets
    /// the flag and conversion goes on, "Yes" kills both processes and clears _convertionResult.
    /// Without a cancel, values above 100 are capped.
    /// </summary>
    private void TimerTick(object sender, EventArgs args)
    {
      if (Model.ProgressDialogModel.IsCanceled)
      {
        var cancelAnswer = Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, "Do you want to cancel video file conversion?", "Converting video file", 
          MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
        if (cancelAnswer != MessageBoxResult.Yes)
        {
          Model.ProgressDialogModel.IsCanceled = false;
          return;
        }
        try
        {
          if (_processConvert1 != null && !_processConvert1.HasExited)
          {
            _processConvert1.Kill();
          }
          if (_processConvert2 != null && !_processConvert2.HasExited)
          {
            _processConvert2.Kill();
          }
          _convertionResult = false;
        }
        catch(Exception ex)
        {
          _convertionResult = false;
          Log.VideoEditorLog.WriteException(ex);
          Microsoft.Windows.Controls.MessageBox.Show(Model.MainWindow, "Video file conversion failed. Error: " + ex.Message, "Converting video file", 
            MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
        }
      }
      else
      {
        try
        {
          if (ProgressStep > 100)
          {
            ProgressStep = 100;
            Model.ProgressDialogModel.SetProgress(ProgressStep);
          }
        }
        catch (Exception ex)
        {
          Log.VideoEditorLog.WriteException(ex);
        }
      }
    }
  }
}
