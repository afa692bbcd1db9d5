/*
 * Switches the markup tool between polygon and selection mode on each run.
 */
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Commands
{
    /// <summary>
    /// Command for changing marking tools.
    /// </summary>
    public sealed class SelectPolygonToolCommand : EditorCommand<MainWindowModel>
    {
        public SelectPolygonToolCommand(MainWindowModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            // Toggle polygon selection mode.
            Model.MarkupControlViewModel.MarkupToolType = Model.MarkupControlViewModel.MarkupToolType == MarkupToolType.Polygon ? MarkupToolType.Selection : MarkupToolType.Polygon;
        }
    }
}
