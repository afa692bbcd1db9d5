using System.Windows;
using VideoEditor.Components.Markup.Components.AutoMarkup;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Turns a shape drawn with a tool into markup of the current frame: a section of one frame
    /// on a new timeline (ID -1) and a markup item that is not yet an active object. Only one such
    /// item is kept; drawing again replaces it.
    /// </summary>
    public sealed class CreateMarkupCommand
    {
        private readonly MarkupDataModel _dataModel;
        private readonly MarkupControlViewModel _viewModel;

        public CreateMarkupCommand(MarkupDataModel dataModel, MarkupControlViewModel viewModel)
        {
            _dataModel = dataModel;
            _viewModel = viewModel;
        }

        public void Execute(CanvyShapeBase shape)
        {
            var canvy = _viewModel.Canvy;
            var mapViewModel = _viewModel.MarkupMapViewModel;

            var pending = mapViewModel.MarkupItemContainer[-1];
            if (pending != null)
            {
                mapViewModel.RemoveItem(pending);
            }

            var section = _dataModel.CreateCurrentMarkup();
            var markupElement = new MarkupElement
            {
                ID = section.ID,
                MarkupMap = section.MarkupMap
            };
            markupElement.AddPoints(shape.Vertices, canvy.RenderSize);
            section.AddMarkupElement(markupElement);

            var center = shape.Center;
            var objectDetection = new ObjectDetection(_viewModel)
            {
                Canvy = canvy,
                MediaElement = _viewModel.MediaElement,
                ReInitialize = true
            };
            objectDetection.SelectRect(shape.BoundingRectangle);

            var markupItem = new MarkupItem
            {
                MarkupControlViewModel = _viewModel,
                ID = section.ID,
                Shape = shape,
                MarkupSection = section,
                MarkupElement = markupElement,
                ObjectDetection = objectDetection,
                Anchor = new Thickness(center.X, center.Y, 0, 0)
            };

            mapViewModel.MarkupItemContainer.Add(markupItem);
            mapViewModel.SelectedMarkupItem = markupItem;
            markupItem.Visibility = Visibility.Visible;
        }
    }
}
