using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VideoEditor.Commands.WidgetsCommands;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Service;

namespace VideoEditor
{
    /// <summary>
    /// The portal part of the main window's model: the user's account and the user's widgets
    /// (services), listed in the main window's popupInfo.
    /// </summary>
    public sealed partial class MainWindowModel
    {
        private ObservableCollection<Service> _services = new ObservableCollection<Service>();
        private List<ServiceData> _servicesTypes = new List<ServiceData>();
        private int _serviceIndex = -1;
        private ServiceData _popupServiceData;
        private Visibility _showServicePopupMessage = Visibility.Collapsed;

        private void InitializePortal()
        {
            SettingsProject settings = SettingsProject.Instance;
            App.CurrentUser = new ActioUser
                {
                    PortalAddress = settings.PortalAddress,
                    Login = settings.LastUserMail,
                    Password = settings.LastUserPwd,
                    Status = UserStatus.Offline
                };
            ServerInteractionModule.Instance.MainWindowModel = this;
            InitializeLogin();

            ShowServicesCommand = new RelayCommand(p => ShowServices(), p => User.IsOnline);
            AddServiceCommand = new AddServiceCommand(this);
            EditServiceCommand = new EditServiceCommand(this);
            AskDeleteServiceCommand = new RelayCommand(p => ShowServicePopupMessage = Visibility.Visible,
                                                       p => EditServiceCommand.CanExecute(p));
            CancelDeleteServiceCommand = new RelayCommand(p => ShowServicePopupMessage = Visibility.Collapsed);
            DeleteServiceCommand = new DeleteServiceCommand(this);
        }

        #region Portal properties

        /// <summary>The portal user: the same object as App.CurrentUser.</summary>
        public ActioUser User
        {
            get { return App.CurrentUser; }
        }

        /// <summary>The user's widgets of every type, as the popup lists them.</summary>
        public ObservableCollection<Service> Services
        {
            get { return _services; }
        }

        /// <summary>The widget types the portal offers.</summary>
        public List<ServiceData> ServicesTypes
        {
            get { return _servicesTypes; }
        }

        /// <summary>Index of the selected widget in Services, -1 for none.</summary>
        public int ServiceIndex
        {
            get { return _serviceIndex; }
            set
            {
                _serviceIndex = value;
                OnPropertyChanged("ServiceIndex");
            }
        }

        /// <summary>The widget type a new widget is added with.</summary>
        public ServiceData PopupServiceData
        {
            get { return _popupServiceData; }
            set
            {
                _popupServiceData = value;
                OnPropertyChanged("PopupServiceData");
            }
        }

        /// <summary>The popup's question before a widget is deleted.</summary>
        public Visibility ShowServicePopupMessage
        {
            get { return _showServicePopupMessage; }
            set
            {
                _showServicePopupMessage = value;
                OnPropertyChanged("ShowServicePopupMessage");
            }
        }

        #endregion

        #region Portal commands

        public ICommand ShowServicesCommand { get; private set; }

        public ICommand AddServiceCommand { get; private set; }

        public ICommand EditServiceCommand { get; private set; }

        public ICommand AskDeleteServiceCommand { get; private set; }

        public ICommand CancelDeleteServiceCommand { get; private set; }

        public ICommand DeleteServiceCommand { get; private set; }

        #endregion

        /// <summary>
        /// Reads the widget types and the user's widgets from the portal again (each time the
        /// widgets popup opens, and after a widget is saved or deleted).
        /// </summary>
        public void UpdateServicesList()
        {
            Dictionary<string, ServiceData> types = ServerInteractionModule.Instance.GetServicesTypesList(User.PortalAddressExt);
            if (types != null && !ServerInteractionModule.Instance.GetServicesList(User.PortalAddressExt, types))
            {
                types = null;
            }

            _servicesTypes = types == null ? new List<ServiceData>() : types.Values.ToList();
            _services = new ObservableCollection<Service>(_servicesTypes.SelectMany(t => t.Services));
            OnPropertyChanged("ServicesTypes");
            OnPropertyChanged("Services");

            // The type picked for a new widget stays picked when the portal still offers it.
            string picked = PopupServiceData == null ? null : PopupServiceData.ServiceType;
            PopupServiceData = _servicesTypes.FirstOrDefault(t => t.ServiceType == picked) ?? _servicesTypes.FirstOrDefault();
            ServiceIndex = _services.Count > 0 ? 0 : -1;
        }

        private void ShowServices()
        {
            MainWindow.popupInfo.PlacementTarget = null;
            ShowRegServComment = true;
        }
    }
}
