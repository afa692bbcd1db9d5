namespace VideoEditor.Model.ActiveObjectModel
{
    public enum ActiveContentPopupType
    {
        // для идентификации что это стиль по умолчанию
        Default,
        Dialog,
        Thought,
        Transparent
    }
}
