using System;
using VideoEditor.Model.ActiveObjectModel;
using ___zalroto;

namespace VideoEditor.Model
{
    /// <summary>
    /// Делегат для обработчика события ProjectChanged.
    /// </summary>
    public delegate EventHandler<ProjectChangedArgs> ProjectChangedHandler();
}
