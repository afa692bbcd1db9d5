namespace VideoEditor.ServerInteraction
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using VideoEditor.Common;
    using VideoEditor.UI.Dialogs;
    using VideoEditor.UI.Service;

    /// <summary>
    /// The form of a widget as the portal gives it for creating or editing, shown in
    /// EditServiceWindow. A form with no CurrentService creates a new widget when saved.
    /// </summary>
    public class ServiceFormData : ModelBase
    {
        private double _progressValue;
        private object _currentWindow;
        private ICommand _saveCommand;
        private ICommand _uploadFileCommand;

        public ServiceFormData()
        {
            FormList = new ObservableCollection<ServiceFormBase>();
        }

        public string Name { get; set; }

        public ObservableCollection<ServiceFormBase> FormList { get; private set; }

        /// <summary>The widget type of a new widget.</summary>
        public ServiceData ServiceData { get; set; }

        /// <summary>The widget being edited.</summary>
        public Service CurrentService { get; set; }

        /// <summary>The field last edited: an uploaded image's address goes there.</summary>
        public ServiceFormVarItem FileVarible { get; set; }

        /// <remarks>Held in an object field, so the class also loads where WPF is missing (the tests under Mono).</remarks>
        public EditServiceWindow CurrentWindow
        {
            get { return (EditServiceWindow)_currentWindow; }
            set { _currentWindow = value; }
        }

        public MainWindowModel MainModel { get; set; }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        public ICommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(p => Save())); }
        }

        /// <summary>Uploads the image file named in the field last edited.</summary>
        public ICommand UploadFileCommand
        {
            get { return _uploadFileCommand ?? (_uploadFileCommand = new RelayCommand(p => UploadFile(), p => FileVarible != null)); }
        }

        private void Save()
        {
            string portal = MainModel.User.PortalAddressExt;
            if (CurrentService == null)
            {
                if (ServerInteractionModule.Instance.CreateService(portal, this) == null)
                    return;
            }
            else
            {
                if (!ServerInteractionModule.Instance.EditService(portal, this))
                    return;
                CurrentService.Name = Name;
            }

            MainModel.UpdateServicesList();
            CurrentWindow.Close();
        }

        private void UploadFile()
        {
            ServerInteractionModule.Instance.UploadFile(MainModel.User.PortalAddressExt, FileVarible.VaribleValue, this);
        }
    }
}
