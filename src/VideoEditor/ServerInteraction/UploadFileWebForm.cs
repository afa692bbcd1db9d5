using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Uploads a widget image; the address the portal gives the image becomes the value of the
    /// form field the user last edited (ServiceFormData.FileVarible).
    /// </summary>
    public sealed class UploadFileWebForm : AsyncMultiPartForm
    {
        public UploadFileWebForm(HttpWebRequest request)
            : base(request)
        {
        }

        public ServiceFormData Model { get; set; }

        protected override void OnResponse(string response)
        {
            XElement url = XElement.Parse(response).Elements().SingleOrDefault(x => x.Name == "var");
            if (url != null && Model.FileVarible != null)
            {
                Model.FileVarible.VaribleValue = url.Value;
            }
        }
    }
}
