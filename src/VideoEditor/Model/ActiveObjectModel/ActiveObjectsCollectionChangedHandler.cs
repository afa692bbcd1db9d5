using System;
using VideoEditor.UI;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// Делегат для обработчика события ActiveObjectsCollectionChanged
    /// </summary>
    public delegate EventHandler<ActiveObjectChangedEventArgs> ActiveObjectsCollectionChangedHandler();
}
