namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// Markup section for on-time objects: where on the frame the object is shown.
    /// </summary>
    public sealed class MarkupSectionOnTime : MarkupSection
    {
        public OnTimeElement OnTimeElement { get; set; }

        public override MarkupType MarkupType
        {
            get { return MarkupType.OnTime; }
        }
    }
}
