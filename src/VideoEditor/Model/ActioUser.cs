using VideoEditor.ServerInteraction;

namespace VideoEditor.Model
{
    /// <summary>
    /// The portal user of the editor: App.CurrentUser and MainWindowModel.User are this one object,
    /// which ServerInteractionModule.UserAuthentication fills from the server's answer.
    /// </summary>
    public class ActioUser
    {
        public string Login { get; set; }

        public string Password { get; set; }

        public string PasswordHash { get; set; }

        public string PortalAddress { get; set; }

        /// <summary>
        /// The portal address with its scheme, as requests and the browser need it.
        /// </summary>
        public string PortalAddressExt
        {
            get
            {
                if (string.IsNullOrEmpty(PortalAddress) || PortalAddress.Contains("://"))
                    return PortalAddress;
                return "http://" + PortalAddress;
            }
        }

        public UserStatus Status { get; set; }

        /// <summary>
        /// The account state the server reported at the last sign-in.
        /// </summary>
        public StatusUserResult ActiveStatus { get; set; }

        public bool IsOnline
        {
            get { return Status == UserStatus.Online; }
            set { Status = value ? UserStatus.Online : UserStatus.Offline; }
        }

        public bool RememberMe { get; set; }
    }
}
