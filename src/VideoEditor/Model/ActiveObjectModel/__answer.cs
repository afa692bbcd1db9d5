using System;
using VideoEditor.UI;
using ___zalroto;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// Делегат для обработчика события ActiveObjectsCollectionChanged
    /// </summary>
    public delegate EventHandler<ActiveObjectChangedEventArgs> ActiveObjectsCollectionChangedHandler();
}
