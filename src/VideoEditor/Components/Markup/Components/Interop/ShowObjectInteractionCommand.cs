namespace VideoEditor.Components.Markup.Components.Interop
{
    /// <summary>
    /// The command that shows an object's interaction; the markup control only hands it on.
    /// </summary>
    public sealed class ShowObjectInteractionCommand
    {
    }
}
