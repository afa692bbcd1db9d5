/*
 * Holds shared state for commands that add an active object through the main window model: a
 * protected ActiveObject, an index that is -1 until set, a LastSelectedIndex and a RunOnce flag.
 * Each is a plain field or property with no logic of its own.
 */
using System.Windows;
using GuiLabs.Undo;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor.Commands
{
    public class AddObjectCommand : EditorCommand<MainWindowModel>
    {
        protected ActiveObject ActiveObject;
        private int _activeObjectIndex = -1;

        public AddObjectCommand(MainWindowModel model)
            : base(model)
        {
        }


        /// <summary>
        /// Defaults to true; nothing in the project reads or changes it.
        /// </summary>
        private bool _runOnce = true;
        public bool RunOnce
        {
            get { return _runOnce; }
            set { _runOnce = value; }
        }

        public int ActiveObjectIndex
        {
            get { return _activeObjectIndex; }
            set { _activeObjectIndex = value; }
        }

        public int LastSelectedIndex { get; set; }
    }
}
