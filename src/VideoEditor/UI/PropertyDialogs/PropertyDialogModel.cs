using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.UI.PropertyDialogs
{
    /// <summary>
    /// The model of the property window of an active object. The window edits ActiveObject, a copy
    /// of OriginalObject with its content checked against the video area; the command that opened
    /// it copies the copy back when Result is true. Shown and hidden windows are told through
    /// PropertyDialogVisibilityChangedHandler.
    /// </summary>
    public sealed class PropertyDialogModel : ViewModelBase
    {
        private readonly EventHub _eventController;
        private ActiveObject _activeObject;
        private Window _dialog;
        private Color _editorFontColorValue;
        private int _editorFontSizeValue;
        private ActiveObject _originalObject;

        public PropertyDialogModel(MainWindowModel mainWindowModel)
        {
            MainWindowModel = mainWindowModel;
            _eventController = EventControllerFactory.GetController(this);
        }

        public MainWindowModel MainWindowModel { get; private set; }

        /// <summary>
        /// The property window; a new one starts with no result and no rendered image.
        /// </summary>
        public Window Dialog
        {
            get { return _dialog; }
            set
            {
                if (_dialog != null)
                {
                    _dialog.IsVisibleChanged -= DialogIsVisibleChanged;
                    _dialog.Closed -= DialogClosed;
                }
                _dialog = value;
                Result = false;
                RenderedImage = null;
                // Hooked before the opening command hooks Closed, so the check below ends before
                // the command copies the content back.
                if (_dialog != null)
                {
                    _dialog.IsVisibleChanged += DialogIsVisibleChanged;
                    _dialog.Closed += DialogClosed;
                }
            }
        }

        public bool IsDialogVisible
        {
            get { return _dialog != null && _dialog.IsVisible; }
        }

        /// <summary>
        /// The object the window is opened for; setting it makes ActiveObject a copy of it.
        /// </summary>
        public ActiveObject OriginalObject
        {
            get { return _originalObject; }
            set
            {
                _originalObject = value;
                ActiveObject = value == null ? null : (ActiveObject)value.Clone();
            }
        }

        public ActiveObject ActiveObject
        {
            get { return _activeObject; }
            private set
            {
                _activeObject = value;
                OnPropertyChanged("ActiveObject");
            }
        }

        /// <summary>
        /// True once the user confirmed the window.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// The content as the window's HTML editor showed it when the window closed.
        /// </summary>
        public ImageSource RenderedImage { get; set; }

        public Color EditorFontColorValue
        {
            get { return _editorFontColorValue; }
            set
            {
                _editorFontColorValue = value;
                OnPropertyChanged("EditorFontColorValue");
            }
        }

        public int EditorFontSizeValue
        {
            get { return _editorFontSizeValue; }
            set
            {
                _editorFontSizeValue = value;
                OnPropertyChanged("EditorFontSizeValue");
            }
        }

        public void SetDialog(Window dialog)
        {
            Dialog = dialog;
        }

        /// <summary>
        /// Shows the window set by SetDialog over the main window, for OriginalObject.
        /// </summary>
        public void ShowDialog()
        {
            _dialog.Owner = MainWindowModel.MainWindow;
            _dialog.ShowInTaskbar = false;
            _dialog.DataContext = this;
            _dialog.Show();
        }

        /// <summary>
        /// A widget dropped on the window's editor: an image shows the widget, an HTML text gets
        /// the widget's tag at the caret. Other data is left to the editor.
        /// </summary>
        public void ProcessDrop(object sender, DragEventArgs e)
        {
            var service = e.Data.GetData("Service") as ServerInteraction.Service;
            if (service == null || _activeObject == null)
                return;
            e.Handled = true;
            var image = _activeObject.Content as ActiveContentImage;
            if (image != null)
            {
                image.WidgetName = service.Name;
                return;
            }
            var box = sender as TextBox;
            if (box == null)
                return;
            var html = box.Text.Insert(box.CaretIndex, string.Format("<widget type=\"{0}\">{1}</widget>", service.ServiceType.ServiceType, service.Id));
            var popup = _activeObject.Content as ActiveContentPopup;
            if (popup != null)
                popup.Content = html;
            var sidebar = _activeObject.Content as ActiveContentSidebar;
            if (sidebar != null)
                sidebar.Content = html;
        }

        /// <summary>
        /// While the window is shown the content's positions and sizes are checked against the
        /// video area.
        /// </summary>
        private void DialogIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            SetEditMode(true);
        }

        private void DialogClosed(object sender, EventArgs e)
        {
            SetEditMode(false);
        }

        private void SetEditMode(bool isEditMode)
        {
            if (_activeObject != null && _activeObject.Content != null)
            {
                _activeObject.Content.IsEditMode = isEditMode;
            }
            _eventController.RaiseEvent(typeof(PropertyDialogVisibilityChangedHandler), this, new PropertyDialogVisibilityChangedArgs { IsVisible = isEditMode });
        }
    }
}
