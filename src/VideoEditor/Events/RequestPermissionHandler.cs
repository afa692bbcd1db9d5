using System;

namespace VideoEditor.Events
{
    /// <summary>
    /// Делегат для обработчика события RequestPermission.
    /// </summary>
    public delegate EventHandler<RequestPermissionArgs> RequestPermissionHandler();
}
