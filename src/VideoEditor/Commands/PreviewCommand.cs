/*
 * Previews the project in an external AIR player. Execute pauses playback and returns if there are
 * no videos. It then makes sure Adobe AIR is present, running a bundled installer if it is not.
 * Next it saves the project to a temporary .avsx file and launches airplayer.exe with that file
 * and the first video's local path. For a user still waiting for registration confirmation whose
 * key is not registered, an extra -hideFilePath argument is added.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Windows.Controls;
using VideoEditor;
using VideoEditor.Model;
using VideoEditor.Protection;
using VideoEditor.ServerInteraction;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    public sealed class PreviewCommand : EditorCommand<MainWindowModel>
    {
        #region ctor
        public PreviewCommand(MainWindowModel model) : base(model)
        {
        }
        #endregion ctor

        public override void Execute(object parameter)
        {
            Model.PauseVideo();

            ProjectModel project = Model.Project;
            if (project.Videos.Count == 0)
            {
                return;
            }
            if(!AdobeAirAppStart())
            {
                return;
            }

            // Uses the first video in the list, not the selected video that CanExecute checks.
            string uriFlv = project.Videos[0].Uri.LocalPath;
            // Only the file name is kept; for example, C:\work\a.avsx is saved as a.avsx in the
            // temp folder. With no name, preview.avsx is used.
            string tempAvx = !string.IsNullOrEmpty(Model.Project.FileName)
                                 ? Path.Combine(Path.GetTempPath(), Path.GetFileName(Model.Project.FileName)
                                                                    ?? Model.Project.FileName)
                                 : Path.Combine(Path.GetTempPath(), "preview.avsx");
            string airplayer = AppDomain.CurrentDomain.BaseDirectory + @"player\AirPlayer\airplayer.exe";            

            // The player is started only if the temporary save succeeds and the exe exists;
            // otherwise nothing happens.
            if (project.Save(tempAvx, false) && !string.IsNullOrEmpty(airplayer) && File.Exists(airplayer))
            {
                // Both paths are quoted so that paths with spaces stay single arguments.
                string args = string.Format("-avs \"{0}\" -flv \"{1}\" -shortname", tempAvx, uriFlv);
                
                if (App.CurrentUser.ActiveStatus == StatusUserResult.WaitingRegistrationConfirmation &&
                    VideoEditorData.Instance.KeyStatus != RegisterKeyStatus.Registred)
                {
                    args += " -hideFilePath";
                }

                Process.Start(airplayer, args);
            }
        }

        public override bool CanExecute(object parameter)
        {
            return Model != null && Model.Project != null && Model.Project.Videos.SelectedItem != null;
        }

        /// <summary>
        /// Checks whether adobe air tool is installed on machine.
        /// </summary>
        private static bool CheckAdobeAirInstalled()
        {
            // AIR counts as installed if an Adobe AIR folder exists under either of the two common
            // program files folders.
            string patformX86 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            string platformX32 = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
            patformX86 += "\\Adobe AIR";
            platformX32 += "\\Adobe AIR";
            
            if (!Directory.Exists(patformX86) && !Directory.Exists(platformX32))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Installs adobe air tool .
        /// </summary>
        private static bool InstallAdobeAir()
        {
            string airInstaller = AppDomain.CurrentDomain.BaseDirectory + @"player\AdobeAIRInstaller.exe";
            if (!File.Exists(airInstaller))
            {
                return false;                
            }

            // Waits for the installer to exit. The exit code is not read, so true means only that
            // the installer file existed and was started.
            Process procInstaller = Process.Start(airInstaller);
            if (procInstaller != null)
            {
                procInstaller.WaitForExit();
            }

            return true;
        }

        private static bool AdobeAirAppStart()
        {            
            // The installer runs only when the folder check fails, and the message appears only
            // when it cannot be found.
            if (!CheckAdobeAirInstalled() && 
                !InstallAdobeAir())
            {
                MessageBox.Show(Application.Current.MainWindow,
                                "Cannot install adobe air tool on your machine.", "Add Video", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation, MessageBoxResult.OK);
                return false;
            }
            return true;
        }
    }
}
