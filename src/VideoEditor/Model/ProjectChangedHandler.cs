using System;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Model
{
    /// <summary>
    /// Делегат для обработчика события ProjectChanged.
    /// </summary>
    public delegate EventHandler<ProjectChangedArgs> ProjectChangedHandler();
}
