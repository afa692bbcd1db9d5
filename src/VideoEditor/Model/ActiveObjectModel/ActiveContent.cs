using System;
using System.Windows;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// What an active object shows: a popup, a sidebar, an image or a link.
    /// </summary>
    public abstract class ActiveContent : ViewModelBase, ICloneable
    {
        public int ID { get; set; }

        /// <summary>
        /// While set (in a property dialog) positions and sizes are checked against the video
        /// area.
        /// </summary>
        public bool IsEditMode { get; set; }

        /// <summary>
        /// The element that shows the content on the markup canvas.
        /// </summary>
        public UIElement UIContent { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
