/*
 * Declares a delegate that takes no arguments. Calling it returns an EventHandler typed on
 * CropRectEventArgs.
 */
using System;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.VideoViewer
{
    public delegate EventHandler<CropRectEventArgs> RequestActiveObjectsAreaRectHandler();
}
