/*
 * Opens a modal dialog for editing the parameters of the service selected in the main model.
 * Execute checks the selection, asks ServiceApi for the service's form data, and runs each form
 * value through HtmlSanitizer.DecodeText. It then fills the data with the decoded name, the
 * window, the service and the model, and shows the window with that data as its DataContext.
 * CanExecute applies the same index range test and also requires Services to be non-null.
 */
using System;
using System.Linq;
using VideoEditor.Common;
using VideoEditor.ServerInteraction;
using VideoEditor.UI.Service;
using VideoEditor.UI.Dialogs;

namespace VideoEditor.Commands.WidgetsCommands {
	/// <summary>
	/// команда открытия редактирования параметров сервиса
	/// </summary>
	public sealed class EditServiceCommand : ModelCommandBase<MainWindowModel> {
		/// <summary>
		/// конструктор
		/// </summary>
		public EditServiceCommand(MainWindowModel model)
			: base(model) {
		}

		public override void Execute(object parameter) {
			// Execute repeats the index range test, so a call made without CanExecute does nothing
			// when no service is selected.
			if (this.Model.ServiceIndex < 0 || this.Model.ServiceIndex >= this.Model.Services.Count) {
				return;
			}

			Service service = this.Model.Services[this.Model.ServiceIndex];
            string name = HtmlSanitizer.DecodeText(service.Name, false);

			// A null result means there is no form, and no window opens.
			ServiceFormData data = ServiceApi.Instance.GetEditServiceForm(this.Model.User.PortalAddressExt, service);
			if (data == null) {
				return;
			}

			foreach (ServiceFormBase item in data.FormList) {
				ServiceFormVarItem varItem = item as ServiceFormVarItem;
				if (varItem != null) {
					// The flag passed is whether the lower-cased label contains the string given
					// by ReservedStatics.blo.
					varItem.VaribleValue = HtmlSanitizer.DecodeText(varItem.VaribleValue, varItem.Label.ToLower().Contains(ReservedStatics.blo("WKRS")));
				} else {
					ServiceFormListItem listItem = item as ServiceFormListItem;
					if (listItem != null) {
						// Only list items one level deep are decoded; a list item inside another
						// list item is left as it is.
						foreach (ServiceFormBase listVarItem in listItem.VarList) {
							varItem = listVarItem as ServiceFormVarItem;
							if (varItem != null) {
								varItem.VaribleValue = HtmlSanitizer.DecodeText(varItem.VaribleValue, varItem.Label.ToLower().Contains(ReservedStatics.blo("WKRS")));
							}
						}
					}
				}
			}

			this.Model.ShowRegServComment = false;

			EditServiceWindow window = new EditServiceWindow();
			window.Owner = this.Model.MainWindow;
			// The name was decoded before the request and is only assigned here.
			data.Name = name;
			data.CurrentWindow = window;
			data.CurrentService = service;
			data.MainModel = this.Model;
			window.DataContext = data;

			window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			// ShowDialog blocks until the window closes.
			window.ShowDialog();
		}

		public override bool CanExecute(object parameter) {
			return this.Model.Services != null && this.Model.ServiceIndex >= 0 && this.Model.ServiceIndex < this.Model.Services.Count;
		}
	}
}
