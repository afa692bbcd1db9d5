using System;
using ___zalroto;

namespace VideoEditor.Events
{
    /// <summary>
    /// Делегат для обработчика события RequestPermission.
    /// </summary>
    public delegate EventHandler<RequestPermissionArgs> RequestPermissionHandler();
}
