using System.Net;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Sends the project and its video to the portal; the progress goes to the upload window's
    /// model through PositionChanged.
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
            _model.ProgressValue = 100;
        }
    }
}
