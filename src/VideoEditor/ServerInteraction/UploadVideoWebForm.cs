using System.Net;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Sends the project and its video to the portal; the progress goes to the upload window's
    /// model through PositionChanged, and the portal's answer is read as SendProjectToSite reads it.
    /// </summary>
    public sealed class UploadVideoWebForm : AsyncMultiPartForm
    {
        private readonly UploadWindowModel _model;

        public UploadVideoWebForm(HttpWebRequest request, UploadWindowModel model)
            : base(request)
        {
            _model = model;
        }

        protected override void OnResponse(string response)
        {
            AddProjectResult result;
            if (response.IndexOf("UPLOAD_SUCCESS") != -1)
            {
                result = AddProjectResult.UploadSuccess;
            }
            else
            {
                switch (response)
                {
                    case "USER_NOT_REGISTERED":
                        result = AddProjectResult.UserNotRegistered;
                        break;
                    case "USER_LOGIN_ERROR":
                        result = AddProjectResult.UserLoginError;
                        break;
                    case "USER_NOT_ACTIVATED_LIMIT_EXCEPT":
                        result = AddProjectResult.UserNotActivatedLimitExcept;
                        break;
                    default:
                        result = AddProjectResult.UploadError;
                        break;
                }
            }
            _model.ShowUploadResult(result);
        }

        protected override void OnFailed()
        {
            _model.ShowUploadResult(AddProjectResult.UploadError);
        }
    }
}
