/*
 * Bundles the action manager, image source, external commands and frame changer so they can be
 * passed together as one initialization object.
 */
using GuiLabs.Undo;
using VideoEditor.Common;

namespace VideoEditor.Components.Markup.Components.Interop
{
    public sealed class InitializationParameters
    {
        public ActionManager ActionManager;

        public IEmguImageSource EmguImageSource;

        public IExternalCommands ExternalCommands;

        public IFrameNumberChanger FrameChanger;
    }
}
