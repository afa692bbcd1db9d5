using System;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.Protection;

namespace VideoEditor
{
    /// <summary>
    /// The rest of RegistrationManager: the licence state the newer windows read. It is the state
    /// VideoEditorData keeps in isolated storage; ahs reads it when the instance is made and
    /// SaveUserConfig writes it back.
    /// </summary>
    internal sealed partial class RegistrationManager
    {
        /// <summary>
        /// Serial number of the system volume.
        /// </summary>
        public static string HardDrive
        {
            get { return _hardDrive; }
            private set { _hardDrive = value; }
        }

        public UserRegistrationStatus ActivationStatus
        {
            get { return _activationStatus; }
            set
            {
                _activationStatus = value;
                OnPropertyChanged("ActivationStatus");
            }
        }

        /// <summary>
        /// Registred only once a key was registered on the portal.
        /// </summary>
        public RegisterKeyStatus RegisterKeyStatus
        {
            get { return _keyStatus; }
        }

        private RegisterKeyStatus iK
        {
            set
            {
                _keyStatus = value;
                OnPropertyChanged("RegisterKeyStatus");
            }
        }

        /// <summary>
        /// The date the key was registered; the first start while none is.
        /// </summary>
        private DateTime iL
        {
            set { _keyDate = value; }
        }

        /// <summary>
        /// Reads the stored licence state. The product identifier (the hardware GUID) is given
        /// only for a registered key.
        /// </summary>
        private void ahs()
        {
            VideoEditorData data = VideoEditorData.Instance;
            Key = data.Key;
            iL = data.FistStartDate;
            ActivationStatus = data.ActivationStatus;
            _regDate = data.UserRegistrationTime;
            iK = data.KeyStatus;
            if (RegisterKeyStatus == RegisterKeyStatus.Registred)
            {
                PID = HardwareGuid;
            }
        }

        public void SaveUserConfig()
        {
            VideoEditorData data = VideoEditorData.Instance;
            data.Key = Key;
            data.FistStartDate = _keyDate;
            data.ActivationStatus = ActivationStatus;
            data.UserRegistrationTime = _regDate;
            data.Save();
        }
    }
}
