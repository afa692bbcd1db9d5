using System;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.ServerInteraction;

namespace VideoEditor.UI.Dialogs
{
    /// <summary>
    /// Uploads the project to the video portal: Upload starts the newer upload
    /// (StartUploadCommand), which shows its progress here; Send and wait runs the older one
    /// (SendProjectToWebCommand.SendProject) behind the progress dialog.
    /// </summary>
    public sealed partial class UploadWindow : Window
    {
        public UploadWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// As the window says it connects, it asks the portal whether it holds the video already.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            var model = (UploadWindowModel)DataContext;
            ActioUser user = model.MainModel.User;
            ServerInteractionModule.Instance.GetUploadVideoStatus(user.PortalAddressExt, user.Login, user.Password,
                                                                  model.VideoFile, model.MainModel.Project.ID, model);
        }

        private void BtnSendClick(object sender, RoutedEventArgs e)
        {
            var model = (UploadWindowModel)DataContext;
            MainWindowModel mainModel = model.MainModel;
            ActioUser user = mainModel.User;
            string projectName = model.ProjectTitle;
            AddProjectResult result = AddProjectResult.UploadError;

            Action send = () =>
                {
                    try
                    {
                        result = mainModel.SendProjectToWebCommand.SendProject(user.PortalAddressExt, projectName, user.Login, user.Password);
                    }
                    catch (Exception ex)
                    {
                        VideoEditorLog.WriteException(ex);
                    }
                    finally
                    {
                        mainModel.ProgressDialogModel.Close();
                    }
                };
            IAsyncResult invokeResult = send.BeginInvoke(null, null);
            mainModel.ProgressDialogModel.Show("Uploading project…", false, true);
            // EndInvoke waits for the worker, so result is read only after the worker has written it.
            send.EndInvoke(invokeResult);
            model.Message = UploadWindowModel.ResultMessage(result);
        }

        private void TitleMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BtnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
