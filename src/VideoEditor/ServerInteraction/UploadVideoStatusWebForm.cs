using System.Net;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Asks the portal whether it already holds the project's video (the answer names FLV_EXIST,
    /// as for GetVideoStatus); without an answer the video is sent with the project.
    /// </summary>
    public sealed class UploadVideoStatusWebForm : AsyncMultiPartForm
    {
        private readonly UploadWindowModel _model;

        public UploadVideoStatusWebForm(HttpWebRequest request, UploadWindowModel model)
            : base(request)
        {
            _model = model;
        }

        protected override void OnResponse(string response)
        {
            _model.FlvExist = response.IndexOf("FLV_EXIST") != -1;
            _model.Message = _model.FlvExist
                                 ? "The video portal already holds the video: only the project will be sent."
                                 : "Connected to the video portal.";
        }

        protected override void OnFailed()
        {
            _model.Message = "The video portal did not answer.";
        }
    }
}
