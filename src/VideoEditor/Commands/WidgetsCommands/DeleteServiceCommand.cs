namespace VideoEditor.Commands.WidgetsCommands
{
    using System.Windows;

    /// <summary>
    /// Delete service command.
    /// </summary>
    public sealed class DeleteServiceCommand : ModelCommandBase<MainWindowModel>
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteServiceCommand"/> class.
        /// </summary>
        /// <param name="model">The main window model.</param>
        public DeleteServiceCommand(MainWindowModel model)
            : base(model)
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.  If the command does not require data to be passed, this object can be set to null.</param>
        public override void Execute(object parameter)
        {
            // A missing or out-of-range selection does nothing.
            if (Model.ServiceIndex < 0 || Model.ServiceIndex >= Model.Services.Count)
                return;

            // The service is read before the server call so that the same index is removed
            // afterwards.
            var service = Model.Services[Model.ServiceIndex];

            // delete service on the server
            if (ServiceApi.Instance.DeleteService(Model.User.PortalAddressExt, service))
            {
                // remove service from collection
                Model.Services.RemoveAt(Model.ServiceIndex);

                // hide delete service popup message
                Model.ShowServicePopupMessage = Visibility.Collapsed;

                // update links collection
                Model.UpdateServicesList();
            }
        }

        #endregion Methods 
    }
}
