/*
 * Holds the markup items of one map view model and moves their shapes on and off the Canvy. Items
 * raise AddShape and RemoveShape, which the container handles only while it holds them. Remove
 * takes an item's shape and attached content off the Canvy before dropping the item. Both indexers
 * return the first matching item.
 */
using System.Collections.ObjectModel;
using System.Linq;
using VideoEditor.Components.Markup.Drawing;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// The markup items of a map. Showing or hiding an item puts its shape on or takes it off the
    /// canvy; removing an item takes its shapes off.
    /// </summary>
    public sealed class MarkupItemContainer
    {
        private readonly ObservableCollection<MarkupItem> _items = new ObservableCollection<MarkupItem>();
        private readonly MarkupMapViewModel _mapViewModel;

        public MarkupItemContainer(MarkupMapViewModel mapViewModel)
        {
            _mapViewModel = mapViewModel;
        }

        /// <summary>
        /// While this is null, shapes are neither added nor removed, and Remove only drops the
        /// item.
        /// </summary>
        public Canvy Canvy { get; set; }

        public ObservableCollection<MarkupItem> Items
        {
            get { return _items; }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public MarkupItem SelectedItem { get; set; }

        /// <summary>
        /// Returns the first item with this ID, or null; Add does not stop two items from sharing
        /// an ID.
        /// </summary>
        public MarkupItem this[int id]
        {
            get { return _items.FirstOrDefault(p => p.ID == id); }
        }

        public MarkupItem this[CanvyShapeBase shape]
        {
            get { return _items.FirstOrDefault(p => p.Shape == shape); }
        }

        public void Add(MarkupItem item)
        {
            // Handlers are hooked before the item enters the list and unhooked in Remove, so only
            // held items can reach the Canvy.
            item.AddShape += ItemAddShape;
            item.RemoveShape += ItemRemoveShape;
            _items.Add(item);
        }

        public void Remove(int id)
        {
            var item = this[id];
            if (item == null)
                return;

            item.AddShape -= ItemAddShape;
            item.RemoveShape -= ItemRemoveShape;
            // Shapes are taken off only when a Canvy is set.
            if (Canvy != null)
            {
                if (item.Shape != null)
                    item.Shape.RemoveFromCanvy(Canvy);
                if (item.AttachedContent != null)
                    item.AttachedContent.RemoveFromCanvy(Canvy);
            }
            _items.Remove(item);
            // A removed item must not stay selected.
            if (SelectedItem == item)
                SelectedItem = null;
        }

        public void Clear()
        {
            // ToArray copies the list first, because Remove changes it during the loop.
            foreach (var item in _items.ToArray())
                Remove(item.ID);
        }

        public void EnableMarkupItems()
        {
            foreach (var item in _items)
                item.IsEnabled = true;
        }

        public void DisableMarkupItems()
        {
            foreach (var item in _items)
                item.IsEnabled = false;
        }

        private void ItemAddShape(object sender, CanvyShapeEventArgs e)
        {
            if (e.Shape != null && Canvy != null)
                e.Shape.AddToCanvy(Canvy);
        }

        private void ItemRemoveShape(object sender, CanvyShapeEventArgs e)
        {
            if (e.Shape != null && Canvy != null)
                e.Shape.RemoveFromCanvy(Canvy);
        }
    }
}
