/*
 * Declares a delegate that takes no arguments and returns an EventHandler typed on
 * ActionManagerArgs.
 */
using System;

namespace VideoEditor
{
    public delegate EventHandler<ActionManagerArgs> ActionManagerHandler();
}
