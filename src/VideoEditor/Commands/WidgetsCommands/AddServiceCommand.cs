using VideoEditor.ServerInteraction;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.Commands.WidgetsCommands
{
    /// <summary>
    /// Представляет команду, открывающую окно добавления сервиса.
    /// </summary>
    public sealed class AddServiceCommand : ModelCommandBase<MainWindowModel>
    {
        public AddServiceCommand(MainWindowModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Определяет метод, который будет вызываться при выполнении команды.
        /// </summary>
        /// <param name="parameter"> Данные, используемые командой.  Если команде не требуется передавать данные, этот объект может иметь значение null. </param>
        public override void Execute(object parameter)
        {
            // With no popup service data selected, the command does nothing.
            ServiceData serviceData = Model.PopupServiceData;
            if (serviceData == null) return;

            // Fetches the form for this service type from the user's portal. A null result ends
            // the command silently and opens no window.
            ServiceFormData service = ServiceApi.Instance.GetService(Model.User.PortalAddressExt, serviceData.ServiceType);
            if (service == null) return;

            // Hides the registration comment before the dialog opens.
            Model.ShowRegServComment = false;
            EditServiceWindow window = new EditServiceWindow { Owner = Model.MainWindow };
            // The form gets its window, service data and main model before it becomes the
            // DataContext, so bindings see a fully set up object.
            service.CurrentWindow = window;
            service.ServiceData = serviceData;
            service.MainModel = Model;            
            window.DataContext = service;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // Modal: the command returns only after the window closes.
            window.ShowDialog();
        }
    }
}
