/*
 * View model for one markup element on the markup canvas. Selection, visibility and the
 * auto-markup flag raise change notifications only when their value actually changes. The anchor
 * margin is shifted and clamped inside the canvas of the parent MarkupControlViewModel.
 */
namespace VideoEditor.Components.Markup.Components.ViewModel
{
    using System.Windows;
    using VideoEditor.Common;

    public sealed class MarkupElementViewModel : ModelBase
    {
        /// <summary>
        /// Right and bottom clearance on the canvas. The left or top offset may not exceed the
        /// canvas size minus this value.
        /// </summary>
        private const double OffsetMax = 150;
        /// <summary>
        /// Smallest left and top offset allowed.
        /// </summary>
        private const double OffsetMin = 4;

        private Thickness _anchor;

        private bool _isSelected;
        private MarkupControlViewModel _markupControlViewModel;
        private Visibility _visibility;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }


        private bool _canDoAutoMarkup = true;
        public bool CanDoAutoMarkup
        {
            get
            {
                return _canDoAutoMarkup;
            }
            set
            {
                if (_canDoAutoMarkup == value)
                    return;
                
                _canDoAutoMarkup = value;
                OnPropertyChanged("CanDoAutoMarkup");
            }
        }

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                if (_visibility == value)
                {
                    return;
                }

                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        public MarkupControlViewModel MarkupControlViewModel
        {
            get
            {
                return _markupControlViewModel;
            }
            set
            {
                if (_markupControlViewModel == value)
                {
                    return;
                }

                // No change notification is raised for this property.
                _markupControlViewModel = value;
            }
        }
        
        public Thickness Anchor
        {
            get
            {
                return _anchor;
            }
            // MarkupControlViewModel must be set before assigning the anchor, because its canvas
            // size is read for clamping.
            set
            {
                if (_anchor == value)
                {
                    // The stored anchor is already shifted and clamped, so it rarely equals a new
                    // raw value, and reassigning the same input recomputes it.
                    return;
                }

                // Moves the element 75 left and 50 up from the given point. Right and bottom pass
                // through unchanged.
                double left = value.Left - 75;
                double top = value.Top - 50;
                double right = value.Right;
                double bottom = value.Bottom;

                // For example, on an 800×600 canvas, an input left of 40 gives -35, which is
                // raised to 4. An input left of 900 gives 825, which is lowered to 650.
                if (left < OffsetMin)
                {
                    left = OffsetMin;
                }

                // The upper bound is applied after the lower bound. On a canvas narrower than 154,
                // left can therefore end up below OffsetMin.
                if (left > MarkupControlViewModel.Canvy.ActualWidth - OffsetMax)
                {
                    left = MarkupControlViewModel.Canvy.ActualWidth - OffsetMax;
                }

                if (top < OffsetMin)
                {
                    top = OffsetMin;
                }

                if (top > MarkupControlViewModel.Canvy.ActualHeight - OffsetMax)
                {
                    top = MarkupControlViewModel.Canvy.ActualHeight - OffsetMax;
                }

                
                _anchor = new Thickness(left, top, right, bottom);
                OnPropertyChanged("Anchor");
            }
        }
    }
}
