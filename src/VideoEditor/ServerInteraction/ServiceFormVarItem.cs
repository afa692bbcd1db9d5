namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// One field of a widget form.
    /// </summary>
    public class ServiceFormVarItem : ServiceFormBase
    {
        private string _varibleValue;

        public string Title { get; set; }

        public string Label { get; set; }

        public bool IsReadOnly { get; set; }

        public string GroupId { get; set; }

        /// <summary>
        /// Whether the field is required (it cannot be removed from its list).
        /// </summary>
        public bool Reque { get; set; }

        public FieldAreaType AreaType { get; set; }

        /// <summary>
        /// Raises PropertyChanged, so an uploaded image's address shows in its field.
        /// </summary>
        public string VaribleValue
        {
            get { return _varibleValue; }
            set
            {
                _varibleValue = value;
                OnPropertyChanged("VaribleValue");
            }
        }

        /// <summary>
        /// The list the field belongs to; null for a field of the form itself.
        /// </summary>
        public ServiceFormListItem ParentList { get; set; }
    }
}
