using System.Net;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Asks the portal whether it already holds the project's video (the answer names FLV_EXIST,
    /// as for GetVideoStatus).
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
        }
    }
}
