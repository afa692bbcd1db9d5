using System;
using System.Windows;
using System.Windows.Controls;
using VideoEditor.Common;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.MarkupTimeline
{
    /// <summary>
    /// The markup timeline under the video; its DataContext is the MarkupTimelineModel.
    /// </summary>
    public partial class MarkupTimelineView : UserControl
    {
        /// <summary>
        /// The object whose name is being edited, set only while Rename runs.
        /// </summary>
        private ActiveObject _renamedObject;

        public MarkupTimelineView()
        {
            InitializeComponent();
            DataContextChanged += MarkupTimelineViewDataContextChanged;
        }

        private MarkupTimelineModel Model
        {
            get { return (MarkupTimelineModel)DataContext; }
        }

        private void MarkupTimelineViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as MarkupTimelineModel;
            if (oldModel != null)
            {
                oldModel.ScrollRequested -= ModelScrollRequested;
                oldModel.RenameRequested -= ModelRenameRequested;
            }
            var model = e.NewValue as MarkupTimelineModel;
            if (model != null)
            {
                model.ScrollRequested += ModelScrollRequested;
                model.RenameRequested += ModelRenameRequested;
            }
        }

        private void ModelScrollRequested(object sender, EventArgs<int> e)
        {
            if (e.Value >= 0 && e.Value < dataGrid.Items.Count)
                dataGrid.ScrollIntoView(dataGrid.Items[e.Value]);
        }

        /// <summary>
        /// Opens the name of the selected object for editing.
        /// </summary>
        private void ModelRenameRequested(object sender, EventArgs e)
        {
            _renamedObject = Model.SelectedActiveObject;
            dataGrid.Focus();
            dataGrid.CurrentCell = new DataGridCellInfo(_renamedObject, dataGrid.Columns[0]);
            dataGrid.BeginEdit();
        }

        private void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (_renamedObject == null || e.Row.Item != _renamedObject)
                e.Cancel = true;
        }

        /// <summary>
        /// A new name is handed to the rename action, which the undo history records.
        /// </summary>
        private void DataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var activeObject = _renamedObject;
            _renamedObject = null;
            var textBox = e.EditingElement as TextBox;
            if (e.EditAction != DataGridEditAction.Commit || activeObject == null || textBox == null || textBox.Text == activeObject.Name)
                return;
            Model.Commands.RenameActiveObjectAction.Execute(activeObject, activeObject.Name, textBox.Text);
        }

        /// <summary>
        /// An object and a scenario command are not selected at once, so Delete removes one thing.
        /// </summary>
        private void DataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataGrid.SelectedItem != null && Model != null)
                Model.SelectedScenarioCommand = null;
        }

        private void ScenarioCommandsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (scenarioCommands.SelectedItem != null && Model != null)
                Model.SelectedActiveObject = null;
        }
    }
}
