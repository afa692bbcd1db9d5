/*
 * Holds every setting of a sidebar in a field whose property raises a change notification only
 * when the value really changes. The defaults give a white panel with black text and a close
 * button, zero size, zero transparency and empty text; enum settings start at their zero value.
 * The sidebar also carries a link type, value and target, like ActiveContentLink.
 * ActiveContent.Clone copies these fields memberwise, and every one is a value or a string, so
 * edits to a clone's settings never reach the original.
 */
using System.Windows.Media;

namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// A sidebar docked to one edge of the video.
    /// </summary>
    public sealed class ActiveContentSidebar : ActiveContent
    {
        private Color _background = Colors.White;
        private bool _closeButton = true;
        private string _content = string.Empty;
        private int _displayFrames;
        private ActiveContentEnableBehavior _enableBehavior;
        private Color _foreground = Colors.Black;
        private bool _hideSidebarButton;
        private ActiveContentLinkTarget _linkTarget;
        private ActiveContentLinkType _linkType;
        private string _linkValue = string.Empty;
        private ActiveContentSidebarLocation _location;
        private double _size;
        private double _transparency;

        public ActiveContentEnableBehavior EnableBehavior {
            get { return _enableBehavior; }
            set {
                // Returning on an equal value keeps bindings from hearing of changes that did not
                // happen; each setter below follows the same pattern.
                if (_enableBehavior == value) return;
                _enableBehavior = value;
                RaisePropertyChanged(() => EnableBehavior);
            }
        }

        /// <summary>
        /// The edge the sidebar is docked to.
        /// </summary>
        public ActiveContentSidebarLocation Location {
            get { return _location; }
            set {
                if (_location == value) return;
                _location = value;
                RaisePropertyChanged(() => Location);
            }
        }

        /// <summary>
        /// The thickness as a fraction of the frame, across the docked edge.
        /// </summary>
        public double Size {
            get { return _size; }
            set {
                // Compared exactly as a double: setting 0.25 twice notifies once, but 0.1 + 0.2
                // and 0.3 count as different values.
                if (_size == value) return;
                _size = value;
                RaisePropertyChanged(() => Size);
            }
        }

        public Color Background {
            get { return _background; }
            set {
                // Color equality covers all four channels, so a change to alpha alone still counts
                // as a change.
                if (_background == value) return;
                _background = value;
                RaisePropertyChanged(() => Background);
            }
        }

        public Color Foreground {
            get { return _foreground; }
            set {
                if (_foreground == value) return;
                _foreground = value;
                RaisePropertyChanged(() => Foreground);
            }
        }

        /// <summary>
        /// Transparency from 0 to 1.
        /// </summary>
        public double Transparency {
            get { return _transparency; }
            set {
                // Not clamped here: a value of 1.5 or -0.2 is stored and notified as given.
                if (_transparency == value) return;
                _transparency = value;
                RaisePropertyChanged(() => Transparency);
            }
        }

        public bool CloseButton {
            get { return _closeButton; }
            set {
                if (_closeButton == value) return;
                _closeButton = value;
                RaisePropertyChanged(() => CloseButton);
            }
        }

        /// <summary>
        /// Starts false, unlike CloseButton, which starts true.
        /// </summary>
        public bool HideSidebarButton {
            get { return _hideSidebarButton; }
            set {
                if (_hideSidebarButton == value) return;
                _hideSidebarButton = value;
                RaisePropertyChanged(() => HideSidebarButton);
            }
        }

        public int DisplayFrames {
            get { return _displayFrames; }
            set {
                // A count of frames, 0 by default; negative counts are stored as given.
                if (_displayFrames == value) return;
                _displayFrames = value;
                RaisePropertyChanged(() => DisplayFrames);
            }
        }

        public string Content {
            get { return _content; }
            set {
                // Strings compare by value, so assigning equal text from another instance raises
                // nothing; null is stored as given, although the field starts empty.
                if (_content == value) return;
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        public ActiveContentLinkType LinkType {
            get { return _linkType; }
            set {
                if (_linkType == value) return;
                _linkType = value;
                RaisePropertyChanged(() => LinkType);
            }
        }

        public string LinkValue {
            get { return _linkValue; }
            set {
                if (_linkValue == value) return;
                _linkValue = value;
                RaisePropertyChanged(() => LinkValue);
            }
        }

        public ActiveContentLinkTarget LinkTarget {
            get { return _linkTarget; }
            set {
                if (_linkTarget == value) return;
                _linkTarget = value;
                RaisePropertyChanged(() => LinkTarget);
            }
        }
    }
}
