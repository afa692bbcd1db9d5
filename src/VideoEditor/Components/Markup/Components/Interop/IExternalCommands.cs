/*
 * Declares five settable command properties: a ShowObjectInteractionCommand, an undo-library
 * AbstractAction and three WPF ICommand properties. An implementer can have each command assigned
 * from outside.
 */
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Components.Commands;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Components.Interop
{
    public interface IExternalCommands
    {
        ShowObjectInteractionCommand ShowObjectInteractionCommand { get; set; }
        AbstractAction DeleteActiveObjectCommand { get; set; }
        ICommand EditInteractionCommand { get; set; }
        ICommand ShowAddInteractionObject { get; set; }
        ICommand AddSingleActiveObjectCommand { get; set; }
    }
}
