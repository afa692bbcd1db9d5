using System;
using VideoEditor.UI;
using ___zalroto;

namespace VideoEditor.Services
{
    /// <summary>
    /// Делегат для обработчика события UIDispatcherHandler.
    /// </summary>
    public delegate EventHandler<DispatcherEventArgs> UIDispatcherHandler();
}
