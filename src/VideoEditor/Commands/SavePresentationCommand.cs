/*
 * Exports the current project as a standalone presentation. It first checks that a project and a
 * selected non-.wmv video exist, then asks the user for a folder. A subfolder named after the
 * project then receives a bootstrap executable and a data folder holding the saved project, the
 * video, the player files and a settings XML. The copying runs on a delegate while a progress
 * dialog is shown, and a cancel in that dialog removes what was copied. Failures are logged and
 * reported in message boxes rather than thrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Windows.Controls;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Resources;
using System.Windows.Forms;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Save presentation with the offline player
    /// </summary>
    public sealed class SavePresentationCommand : EditorCommand<MainWindowModel>
    {
        public SavePresentationCommand(MainWindowModel model)
            : base(model)
        {
        }


        /// <summary>
        /// The checks run in order and each stops with its own message, so a missing project never
        /// reaches the video lookup.
        /// </summary>
        public override void Execute (object parameter)
        {
            Model.PauseVideo();

            if (Model.Project == null)
            {
                MessageBox.Show(Model.MainWindow, LocalizedStrings.Message_NoDataAvs, "Save Presentation", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }

            VideoFile currentVideo = Model.Project.Videos.SelectedItem;
            if (currentVideo == null || currentVideo.Uri == null)
            {
                MessageBox.Show(Model.MainWindow, LocalizedStrings.MsgNoVideoFiles, "Save Presentation", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }

            string videoPath = currentVideo.Uri.OriginalString;
            string fileExtension = Path.GetExtension(videoPath);
            // Only the .wmv extension is refused, compared in lower case; other extensions, and
            // paths without one, pass.
            if (fileExtension != null && fileExtension.ToLower() == ".wmv")
            {
                MessageBox.Show(Model.MainWindow, "Preview supports only .flv video. Convert your video using Video panel.", "Save Presentation", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }
            var folderDialog = new FolderBrowserDialog
                                   {
                                       Description =
                                           LocalizedStrings.Message_SpecifyExportFolder
                                   };
            // Only Cancel stops the export; any other result goes on with SelectedPath.
            if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                return;

            // Falls back to the whole file name when stripping the extension gives null; for
            // example "demo.avs" gives "demo", so the output goes into a "demo" folder under the
            // chosen path.
            string projectName = Path.GetFileNameWithoutExtension(Model.Project.FileName) ?? Model.Project.FileName;
            string outputFolder = Path.Combine(folderDialog.SelectedPath, projectName);
            // The trailing backslash matters because later paths are built by plain concatenation
            // onto dataPath, such as dataPath + "data.xml".
            string dataPath = Path.Combine(outputFolder, "data\\");

            try
            {
                // Clears the data folder of an earlier export so old files don't mix in; if that
                // fails, the error is only logged and the export continues.
                if (Directory.Exists(dataPath))
                {
                    Directory.Delete(dataPath, true);
                }
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
            }

            // The bootstrap takes the project's name, so the user runs "<project>.exe" from the
            // output folder.
            string bootstrapFileName = Path.Combine(outputFolder, projectName + ".exe");
            if (!CopyPlayAirFiles(dataPath, outputFolder, videoPath, bootstrapFileName))
            {
                MessageBox.Show(Model.MainWindow, "Save presentation error. Unable to copy files.", "Save presentation", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }

            // The output folder and the executable name are passed as the format arguments to the
            // joined localized text.
            string message = String.Format(
                LocalizedStrings.Message_FilesCopiedSuccessfully + Environment.NewLine +
                LocalizedStrings.Message_ToRunPresentation, outputFolder, projectName + ".exe");
            MessageBox.Show(Model.MainWindow, message, "Save Presentation", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
        }

        public override bool CanExecute(object parameter)
        {
            // Keeps the command disabled unless a model, a project and a selected video all exist.
            return Model != null && Model.Project != null && Model.Project.Videos.SelectedItem != null;
        }

        /// <summary>
        /// Returns true only when the copy finished and the user did not cancel. The work runs
        /// inside the delegate, which writes res, and res is read only after EndInvoke.
        /// </summary>
        private bool CopyPlayAirFiles(string dataPath, string outputFolder, string videoPath, string bootstrapFileName)
        {
            // Stays false on any exception and on the early return for a null file name.
            bool res = false;
            Action action = () =>
            {
                try
                {
                    Directory.CreateDirectory(outputFolder);
                    Directory.CreateDirectory(dataPath);

                    string avsPath = Path.Combine(dataPath, Model.Project.FileName);

                    // Saves into the data folder under the project's own file name, so avsPath is
                    // the copy that the settings XML points to.
                    Model.Project.Save(avsPath, false);
                    
                    
                    string videoFileName = Path.GetFileName(videoPath);
                    if(videoFileName == null)
                    {
                        return;
                    }
                    // The video keeps its file name and replaces any file of the same name.
                    File.Copy(videoPath, dataPath + videoFileName, true);
                    // Copies the player folder next to the application, including its subfolders,
                    // straight into the data folder.
                    CopyDirectory(AppDomain.CurrentDomain.BaseDirectory + @"player\AirPlayer", dataPath, true);

                    string airSetupPath = AppDomain.CurrentDomain.BaseDirectory + @"player\AdobeAIRInstaller.exe";

                    // The installer is optional and is copied only if it ships with the
                    // application.
                    if (File.Exists(airSetupPath))
                    {
                        File.Copy(airSetupPath, outputFolder + @"\AdobeAIRInstaller.exe", true);
                    }

                    string sourceFile = AppDomain.CurrentDomain.BaseDirectory + @"player\Player.OfflineBootstrap.exe";

                    // Unlike the installer, the bootstrap is required; a missing source throws and
                    // the export fails.
                    File.Copy(sourceFile, bootstrapFileName, true);
                    string dataFileName = dataPath + "data.xml";
                    if (File.Exists(dataFileName))
                    {
                        File.Delete(dataFileName);
                    }

                    // Points the player at the saved project and the copied video by absolute
                    // path, with a fixed language.
                    var data = new XDocument(
                        new XElement("PlayerSettings",
                                     new XElement("AvsFile", avsPath),
                                     new XElement("VideoFile", dataPath + videoFileName),
                                     new XElement("Language", "en-US")
                                     )
                        );

                    data.Save(dataFileName);

                    res = true;
                }
                catch (Exception ex)
                {
                    VideoEditorLog.WriteException(ex);
                    res = false;
                }
                finally
                {
                    // Runs on success and on failure alike, so the progress dialog is always
                    // closed.
                    Model.ProgressDialogModel.Close();
                }
            };
            // BeginInvoke runs the copy on a thread-pool thread while the dialog is shown on this
            // thread; EndInvoke then blocks until the copy has finished.
            IAsyncResult invokeResult = action.BeginInvoke(null, null);
            Model.ProgressDialogModel.Show("Saving presentation…", true, true);
            action.EndInvoke(invokeResult);
            // A failed copy returns false before the cancel check, so files it already wrote stay
            // in place.
            if (!res)
            {
                return false;
            }

            if (Model.ProgressDialogModel.IsCanceled)
            {
                // The data folder is the export's own and goes whole; of the output folder only
                // the copied files go, and the folder itself only if that leaves it empty. Any
                // failure is logged, and the cancel is still reported as false.
                try
                {
                    Directory.Delete(dataPath, true);
                    File.Delete(outputFolder + @"\AdobeAIRInstaller.exe");
                    File.Delete(bootstrapFileName);
                    Directory.Delete(outputFolder);
                }
                catch (Exception ex)
                {
                    VideoEditorLog.WriteException(ex);
                }
            }

            // A cancel makes the result false even when every file was copied.
            return !Model.ProgressDialogModel.IsCanceled;
        }

        /// <summary>
        /// Recursively copies the files and subfolders of the source into the destination, creating
        /// folders as needed. It returns true when the source does not exist, with nothing copied,
        /// and false at the first failure, which stops the copy.
        /// </summary>
        private static bool CopyDirectory(string sourcePath, string destinationPath, bool overwriteexisting)
        {
            try
            {
                // Both paths end in a backslash because names are joined by concatenation; for
                // example, "C:\out\data" becomes "C:\out\data\".
                sourcePath = sourcePath.EndsWith(@"\") ? sourcePath : sourcePath + @"\";
                destinationPath = destinationPath.EndsWith(@"\") ? destinationPath : destinationPath + @"\";

                if (Directory.Exists(sourcePath))
                {
                    if (Directory.Exists(destinationPath) == false)
                    {
                        Directory.CreateDirectory(destinationPath);
                    }

                    foreach (string fls in Directory.GetFiles(sourcePath))
                    {
                        var flinfo = new FileInfo(fls);
                        flinfo.CopyTo(destinationPath + flinfo.Name, overwriteexisting);
                    }
                    // The subfolder list is read again on each pass, and each subfolder is copied
                    // into a folder of the same name under the destination.
                    for (int i=0; i<Directory.GetDirectories(sourcePath).Length;i++)
                    {
                        string drs = Directory.GetDirectories(sourcePath)[i];
                        var drinfo = new DirectoryInfo(drs);
                        if (CopyDirectory(drs, destinationPath + drinfo.Name, overwriteexisting) == false)
                            return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                VideoEditorLog.WriteException(ex);
                return false;
            }
        }
    }
}
