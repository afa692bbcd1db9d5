/*
 * Uploads the saved project and its video to the web portal. Execute requires a saved local
 * project file and an online user. If an upload window is already open, it focuses that window
 * instead of opening a second. Otherwise it opens one whose model holds the file paths and sizes
 * in thousands of bytes. SendProject, called with the portal and credentials, resolves the video
 * path and turns away videos over the size limit. It then sends both files through
 * ServerInteractionModule and, on success, stores the returned web project id on the project.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Windows.Controls;

using VideoEditor.Model;
using VideoEditor.Resources;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Dialogs;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace VideoEditor.Commands
{
    public sealed class SendProjectToWebCommand : EditorCommand<MainWindowModel>
    {
        public SendProjectToWebCommand(MainWindowModel model) : base(model)
        {
        }

        // ReSharper disable once InconsistentNaming
        public static UploadWindow CurrentUploadWindow { get; set; }

        public override void Execute(object parameter)
        {
            Model.PauseVideo();
            if (!File.Exists(Model.Project.LocalFile))
            {
                MessageBox.Show(App.Current.MainWindow, LocalizedStrings.MsgNeedSaveProject, "Upload project",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }
            if (App.CurrentUser.Status != UserStatus.Online)
            {
                MessageBox.Show(App.Current.MainWindow, LocalizedStrings.MsgUploadErrorNeedLogin, "Upload project",
                    MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK);
                return;
            }
            if (CurrentUploadWindow != null)
            {
                CurrentUploadWindow.Focus();
                return;                
            }
            
            CurrentUploadWindow = new UploadWindow();
            var file = new FileInfo(Model.Project.LocalFile);

            // Sizes use integer division by 1000; for example, 999 bytes gives 0.
            var uploadWindowModel = new UploadWindowModel
                {
                    CurrentWindow = CurrentUploadWindow, 
                    MainModel = Model,
                    AvsFile = Model.Project.LocalFile, 
                    AvsSize = file.Length/1000
                };
            // A project file under 1000 bytes would show as 0, so it is raised to 1.
            if (uploadWindowModel.AvsSize == 0)
            {
                uploadWindowModel.AvsSize = 1;
            }
            

            // If the video is not on disk, VideoFile and VideoSize stay unset.
            if (File.Exists(Model.Project.Videos.SelectedItem.Uri.LocalPath))
            {
                uploadWindowModel.VideoFile = Model.Project.Videos.SelectedItem.Uri.LocalPath;
                file = new FileInfo(Model.Project.Videos.SelectedItem.Uri.LocalPath);
                uploadWindowModel.VideoSize = file.Length/1000;
            }
            uploadWindowModel.Message = "Connecting to the video portal…";
            CurrentUploadWindow.DataContext = uploadWindowModel;
            // The handler clears the static field, so the next Execute opens a new window.
            CurrentUploadWindow.Closing += CurrentUploadWindowClosing;
            CurrentUploadWindow.Show();
        }


        void CurrentUploadWindowClosing(object sender, CancelEventArgs e)
        {
            CurrentUploadWindow = null;
        }

        public override bool CanExecute(object parameter)
        {
            return Model.Project != null && Model.Project.Videos.SelectedItem != null;
        }
        
        public AddProjectResult SendProject(string portal, string projectName, string userLogin, string userPwd)
        {
            // OriginalString keeps any escaping, such as %20 for a space.
            var url = Model.Project.Videos.SelectedItem.Uri.OriginalString;
            //for correct upload url in %20 
            if (url.IndexOf("%") != -1)
            {
                url = url.Replace("%20", " ");
                url = Environment.ExpandEnvironmentVariables(url);
            }
            var file = new FileInfo(url);
            // A video missing on disk, which Execute allows, counts as empty; the form leaves it out.
            long size = file.Exists ? file.Length : 0;
            // The limit is in bytes; for example, 220,000,001 bytes returns LargeVideo before
            // anything is sent.
            if (size > 220000000)
            {
                //message no upload video big than 220 MB
                return AddProjectResult.LargeVideo;
            }

            // The stored WebProjectId is sent with the files, along with the resolved local video
            // path.
            AddProjectResult result = ServerInteractionModule.Instance.SendProjectToSite(portal, projectName,
                                                                                          Model.Project.LocalFile, url,                                                    
                                                                                          userLogin, userPwd,
            
                                                                                          Model.Project.WebProjectId);
            if (result == AddProjectResult.UploadSuccess)
            {
                // Keeping the server's id means the next send passes it back as the project's
                // WebProjectId.
                Model.Project.WebProjectId = ServerInteractionModule.Instance.ProjectId;
            }

            return result;
        }
    }
}
