using System;
using VideoEditor.UI;

namespace VideoEditor.Services
{
    /// <summary>
    /// Делегат для обработчика события UIDispatcherHandler.
    /// </summary>
    public delegate EventHandler<DispatcherEventArgs> UIDispatcherHandler();
}
