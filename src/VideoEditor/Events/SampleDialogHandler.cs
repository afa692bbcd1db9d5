using System;
using VideoEditor.UI;
using VideoEditor.ServerInteraction;

namespace VideoEditor.Events
{
    /// <summary>
    /// Делегат для обработчика события SimpleDialog.
    /// </summary>
    public delegate EventHandler SampleDialogHandler();
}
