using System.Collections.Generic;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// The outlines (markup elements) a hotspot section shows.
    /// </summary>
    public sealed class MarkupMap
    {
        private readonly List<MarkupElement> _markupElements = new List<MarkupElement>();

        public int ID { get; set; }

        public MarkupSectionHotSpot MarkupSection { get; set; }

        public List<MarkupElement> MarkupElements
        {
            get { return _markupElements; }
        }

        /// <summary>
        /// The element keeps its own MarkupMap, so a map can gather elements of other maps.
        /// </summary>
        public void AddMarkupElement(MarkupElement markupElement)
        {
            _markupElements.Add(markupElement);
        }

        public void RemoveMarkupElement(MarkupElement markupElement)
        {
            _markupElements.Remove(markupElement);
        }

        public void ClearMarkup()
        {
            _markupElements.Clear();
        }
    }
}
