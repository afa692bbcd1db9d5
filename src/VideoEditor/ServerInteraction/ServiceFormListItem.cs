namespace VideoEditor.ServerInteraction
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A repeatable group of fields of a widget form.
    /// </summary>
    public class ServiceFormListItem : ServiceFormBase
    {
        public ServiceFormListItem()
        {
            VarList = new ObservableCollection<ServiceFormBase>();
        }

        public ObservableCollection<ServiceFormBase> VarList { get; private set; }

        public int MaxCount { get; set; }
    }
}
