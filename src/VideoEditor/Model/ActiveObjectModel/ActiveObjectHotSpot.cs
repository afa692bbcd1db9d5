/*
 * A hot-spot active object that holds marker, cursor, tooltip and visibility settings. Each setter
 * stores the value and raises PropertyChanged with the property's name only when the value
 * differs, so assigning an equal value sends no notification. CopyTo copies the base fields
 * through ActiveObject.CopyTo. When the target is also a hot spot, it then copies these seven
 * properties through their setters.
 */
using Editor.shared.Annotations;

namespace VideoEditor.Model.ActiveObjectModel
{
    public sealed class ActiveObjectHotSpot : ActiveObject
    {
        private bool _hideTooltip;
        private bool _isHiddenObject;
        private int _markerId;
        /// <summary>
        /// The string fields start as empty strings, so a new hot spot's URLs and tooltip read as
        /// empty, not null.
        /// </summary>
        private string _cursorUrl = string.Empty;
        private string _markerUrl = string.Empty;
        private string _tooltip = string.Empty;
        private bool _useCustomMarker;

        public ActiveObjectHotSpot(int id) : base(id)
        {
        }

        /// <summary>
        /// Fixed for the class, with no backing field.
        /// </summary>
        public override ActiveObjectKind Kind
        {
            get
            {
                return ActiveObjectKind.HotSpot;
            }
        }

        public int MarkerId
        {
            get
            {
                return _markerId;
            }
            set
            {
                if (_markerId != value)
                {
                    _markerId = value;
                    OnPropertyChanged("MarkerId");
                }
            }
        }

        public string MarkerUrl
        {
            get
            {
                return _markerUrl;
            }
            set
            {
                // != on strings compares content, so setting an equal string raises no event.
                if (_markerUrl != value)
                {
                    _markerUrl = value;
                    OnPropertyChanged("MarkerUrl");
                }
            }
        }

        public string CursorUrl
        {
            get
            {
                return _cursorUrl;
            }
            set
            {
                if (_cursorUrl != value)
                {
                    _cursorUrl = value;
                    OnPropertyChanged("CursorUrl");
                }
            }
        }

        /// <summary>
        /// The attribute tells code-analysis tools not to report the property as unused.
        /// </summary>
        [UsedImplicitly]
        public bool HideTooltip
        {
            get
            {
                return _hideTooltip;
            }
            set
            {
                if (_hideTooltip != value)
                {
                    _hideTooltip = value;
                    OnPropertyChanged("HideTooltip");
                }
            }
        }

        public string Tooltip
        {
            get
            {
                return _tooltip;
            }
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    OnPropertyChanged("Tooltip");
                }
            }
        }

        /// <summary>
        /// Whether MarkerUrl, rather than the preset MarkerId, gives the marker.
        /// </summary>
        public bool UseCustomMarker
        {
            get
            {
                return _useCustomMarker;
            }
            set
            {
                if (_useCustomMarker != value)
                {
                    _useCustomMarker = value;
                    OnPropertyChanged("UseCustomMarker");
                }
            }
        }

        public bool IsHiddenObject
        {
            get
            {
                return _isHiddenObject;
            }
            set
            {
                if (_isHiddenObject != value)
                {
                    _isHiddenObject = value;
                    OnPropertyChanged("IsHiddenObject");
                }
            }
        }

        public override void CopyTo(ActiveObject target)
        {
            base.CopyTo(target);
            // For a target of another kind, only the base fields are copied.
            var hotSpot = target as ActiveObjectHotSpot;
            if (hotSpot == null)
            {
                return;
            }
            // Assigned through the setters, so the target raises PropertyChanged for each value
            // that changes.
            hotSpot.MarkerId = MarkerId;
            hotSpot.MarkerUrl = MarkerUrl;
            hotSpot.UseCustomMarker = UseCustomMarker;
            hotSpot.CursorUrl = CursorUrl;
            hotSpot.HideTooltip = HideTooltip;
            hotSpot.Tooltip = Tooltip;
            hotSpot.IsHiddenObject = IsHiddenObject;
        }
    }
}
