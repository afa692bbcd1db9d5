using System;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// Represents hotspot behavior
    /// </summary>
    public enum ActiveObjectHotspotBehavior
    {
        /// <summary>
        /// None is member zero, so an unset hotspot has no behavior.
        /// </summary>
        None,
        Click,
        Hover
    }

    /// <summary>
    /// Делегат для обработчика события SelectedActiveObjectChanged;
    /// </summary>
    public delegate EventHandler<SelectedActiveObjectChangedArgs> SelectedActiveObjectChangedHandler();
}
