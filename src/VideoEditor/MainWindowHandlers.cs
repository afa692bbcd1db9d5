/*
 * Declares three delegates that take no arguments, returning EventHandlers for DoneEventArgs,
 * InteractionEventArgs and MainWindowModelArgs.
 */
using System;

namespace VideoEditor
{
    public delegate EventHandler<DoneEventArgs> LoadWidgetsHandler();

    public delegate EventHandler<InteractionEventArgs> MainWindowInteractionHandler();

    public delegate EventHandler<MainWindowModelArgs> MainWindowModelInitializeHandler();
}
