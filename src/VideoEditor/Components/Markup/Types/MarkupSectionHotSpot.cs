/*
 * A hotspot-type markup section that wraps a single MarkupMap and forwards element changes to it.
 * SetMarkupMap must run before AddMarkupElement or RemoveMarkupElement, since both use the map
 * without a null check. Setting the map also links it back to this section and gives it the
 * section's ID. Until a map is set, MarkupElements and MarkupMap return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// Markup section for hotspots.
    /// </summary>
    public sealed class MarkupSectionHotSpot : MarkupSection
    {
        private MarkupMap _markup;

        #region Properties

        public List<MarkupElement> MarkupElements
        {
            get 
            {
                if (_markup == null)
                {
                    return null;
                }
                return _markup.MarkupElements;
            }
        }

        public MarkupMap MarkupMap
        {
            get
            {
                return _markup;
            }
        }

        /// <summary>
        /// Type of this markup section.
        /// </summary>
        public override MarkupType MarkupType
        {
            get
            {
                return MarkupType.HotSpot;
            }
        }

        #endregion

        #region Methods

        public void SetMarkupMap(MarkupMap markupMap)
        {
            if (markupMap == null)
            {
                // A null map is rejected with ArgumentException rather than left in place.
                throw new ArgumentException("Markup section can not have NULL markup map!");
            }

            _markup = markupMap;
            // The back link and copied ID keep the map and its section tied to the same identity.
            _markup.MarkupSection = this;
            _markup.ID = ID;
        }

        /// <summary>
        /// Add new markup element to the markup.
        /// </summary>
        public void AddMarkupElement(MarkupElement markupElement)
        {
            _markup.AddMarkupElement(markupElement);
        }

        /// <summary>
        /// Remove markup element from the markup.
        /// </summary>
        public void RemoveMarkupElement(MarkupElement markupElement)
        {
            // Removing an element that is not in the map is a no-op.
            if (!_markup.MarkupElements.Contains(markupElement))
            {
                return;
            }

            _markup.RemoveMarkupElement(markupElement);
        }
        #endregion
    }
}
