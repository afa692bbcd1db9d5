/*
 * Holds the settings of a popup overlay: its position, anchor, size, colours, close button, text,
 * link and scaling. Each setter drops a write equal to the stored value and raises change
 * notification only for real changes. In edit mode, the position, anchor and size setters check
 * the new value against the video area size before storing it. That size is fetched fresh on each
 * check by raising an event through the event controller for this object. Position, Anchor and
 * Size are composites that write through their X/Y or Width/Height setters, so each part gets the
 * same checks and notifications.
 */
using System;
using System.Windows;
using System.Windows.Media;
using VideoEditor.Components;
using VideoEditor.Components.VideoViewer;
using VideoEditor.Resources;

namespace VideoEditor.Model.ActiveObjectModel {
    /// <summary>
    /// Khung nhap khi popup
    /// </summary>
    public sealed class ActiveContentPopup : ActiveContent {
        
        /// <summary>
        /// Starts as opaque white, so Transparency reads 1.0 until the alpha channel of this colour
        /// is changed.
        /// </summary>
        Color _background = Colors.White;

        bool _closeButton = true;

        string _content = string.Empty;

        Color _foreground = Colors.Black;

        string _linkValue = string.Empty;

        bool _scalable = true;

        private ActiveContentEnableBehavior _enableBehavior;
        public ActiveContentEnableBehavior EnableBehavior {
            get { return _enableBehavior; }
            set {
                // An equal write returns before notifying, so bindings see only real changes. The
                // enum, text, colour and flag setters below use the same guard.
                if (_enableBehavior == value) return;
                _enableBehavior = value;
                RaisePropertyChanged(() => EnableBehavior);
            }
        }

        private ActiveContentPopupType _popupType;
        public ActiveContentPopupType PopupType {
            get { return _popupType; }
            set {
                if (_popupType == value) return;
                _popupType = value;
                RaisePropertyChanged(() => PopupType);
            }
        }

        private double _positionX;
        public double PositionX {
            get { return _positionX; }
            set {
                // Skips only when the difference is below the smallest positive double, which in
                // effect means an exact match. The other geometry setters use the same test.
                if (Math.Abs(_positionX - value) < Double.Epsilon) return;
                // Range checks run only in edit mode. Outside it, any value is stored unchecked.
                if (IsEditMode) {
                    var videoArea = VideoArea;
                    // The half extents are (size - 1) / 2. For example, a video area 101 wide
                    // gives half.X = 50.
                    var half = new Point ((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // Allowed values are -half.X up to videoArea.Width - Width - half.X. With
                    // width 101 and Width 20, that is -50..31. The message shows both bounds
                    // multiplied by 100 and floored: -5000 and 3100.
                    if (value < -half.X || Width + half.X + value > videoArea.Width)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, -Math.Floor(half.X * 100), Math.Floor((videoArea.Width - Width - half.X) * 100)));
                }
                _positionX = value;
                RaisePropertyChanged (() => PositionX);
                // Position is notified as well because its getter is built from PositionX and
                // PositionY.
                RaisePropertyChanged (() => Position);
            }
        }

        private double _positionY;
        public double PositionY {
            get { return _positionY; }
            set {
                if (Math.Abs(_positionY - value) < Double.Epsilon) return;
                if (IsEditMode) {
                    var videoArea = VideoArea;
                    var half = new Point ((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // Mirrors PositionX using heights and only the Y half extent.
                    if (value < -half.Y || Height + half.Y + value > videoArea.Height)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, -Math.Floor(half.Y * 100), Math.Floor((videoArea.Height - Height - half.Y) * 100)));
                }
                _positionY = value;
                RaisePropertyChanged (() => PositionY);
                RaisePropertyChanged (() => Position);
            }
        }

        public Point Position {
            get { return new Point (PositionX, PositionY); }
            // X is set before Y. If the X check throws, Y keeps its old value, and each changed
            // part raises its own Position notification.
            set { PositionX = value.X; PositionY = value.Y; }
        }

        private double _anchorX;
        public double AnchorX {
            get { return _anchorX; }
            set {
                if (Math.Abs(_anchorX - value) < Double.Epsilon) return;
                if (IsEditMode) {
                    var videoArea = VideoArea;
                    // The anchor must lie within half the video width on either side. A width of
                    // 101 allows ±50.5, shown in the message as ±5050.
                    if (Math.Abs(value) > videoArea.Width * 0.5)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, -Math.Floor(videoArea.Width * 0.5 * 100), Math.Floor(videoArea.Width * 0.5 * 100)));
                }
                _anchorX = value;
                RaisePropertyChanged (() => AnchorX);
                RaisePropertyChanged (() => Anchor);
            }
        }

        private double _anchorY;
        public double AnchorY {
            get { return _anchorY; }
            set {
                if (Math.Abs(_anchorY - value) < Double.Epsilon) return;
                if (IsEditMode) {
                    var videoArea = VideoArea;
                    if (Math.Abs(value) > videoArea.Height * 0.5)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, -Math.Floor(videoArea.Height * 0.5 * 100), Math.Floor(videoArea.Height * 0.5 * 100)));
                }
                _anchorY = value;
                RaisePropertyChanged (() => AnchorY);
                RaisePropertyChanged (() => Anchor);
            }
        }

        public Point Anchor {
            get { return new Point (AnchorX, AnchorY); }
            set { AnchorX = value.X; AnchorY = value.Y; }
        }

        double _width = 0;
        public double Width {
            get { return _width; }
            set {
                if (Math.Abs(_width - value) < Double.Epsilon) return;
                if (IsEditMode) {
                    // Negative widths are rejected, but zero passes.
                    if (value < 0) throw new ArgumentException(LocalizedStrings.PropertyDialogValueGreaterThanZero);
                    var videoArea = VideoArea;
                    var half = new Point ((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // This check uses the current PositionX, so the order of moving and resizing
                    // matters. For example, with area width 101 and PositionX 10, the largest
                    // width allowed is 101 - 10 - 50 = 41. Growing the popup before moving it left
                    // can throw where the reverse order would succeed.
                    if (PositionX + value + half.X > videoArea.Width)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, 0, Math.Floor((videoArea.Width - PositionX - half.X) * 100)));
                }
                _width = value;
                RaisePropertyChanged (() => Width);
                RaisePropertyChanged (() => Size);
            }
        }

        /// <summary>
        /// Asks for the size by raising a VideoAreaSizeHandler event with an empty SizeEventArgs,
        /// then returns whatever Size the handlers left in it.
        /// </summary>
        private Size VideoArea {
            get { 
                var controller = EventControllerFactory.GetController(this);
                var size = new SizeEventArgs ();
                // The event is raised again on every read, so each check sees the current video
                // area rather than a cached size.
                controller.RaiseEvent (typeof (VideoAreaSizeHandler), this, size);
                return size.Size;
            }
        }

        double _height = 0;
        public double Height {
            get { return _height; }
            set {
                if (Math.Abs(_height - value) < Double.Epsilon) return;
                if (IsEditMode) {
                    if (value < 0) throw new ArgumentException(LocalizedStrings.PropertyDialogValueGreaterThanZero);
                    var videoArea = VideoArea;
                    var half = new Point ((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // Same rule as Width, applied vertically with PositionY and half.Y.
                    if (PositionY + half.Y + value > videoArea.Height)
                        throw new ArgumentException(String.Format(LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, 0, Math.Floor((videoArea.Height - PositionY - half.Y) * 100)));
                }
                _height = value;
                RaisePropertyChanged (() => Height);
                RaisePropertyChanged (() => Size);
            }
        }

        private int _displayFrames;
        public int DisplayFrames {
            get { return _displayFrames; }
            set {
                // No range check is made here, so any int is stored.
                if (_displayFrames == value) return;
                _displayFrames = value;
                RaisePropertyChanged (() => DisplayFrames);
            }
        }

        public Size Size {
            get { return new Size (Width, Height); }
            // Width is written before Height. If the Height check throws, the new Width stays.
            set { Width = value.Width; Height = value.Height; }
        }

        public Color Background {
            get { return _background; }
            set {
                if (_background == value) return;
                _background = value;
                RaisePropertyChanged (() => Background);
            }
        }

        /// <summary>
        /// ARGB - Mau sac va do trong suot
        /// </summary>
        public Color Foreground {
            get { return _foreground; }
            set {
                if (_foreground == value) return;
                _foreground = value;
                RaisePropertyChanged (() => Foreground);
            }
        }

        public bool CloseButton {
            get { return _closeButton; }
            set {
                if (_closeButton == value) return;
                _closeButton = value;
                RaisePropertyChanged (() => CloseButton);
            }
        }

        /// <summary>
        /// Chi so phan tram trong suot 0~1
        /// </summary>
        public double Transparency {
            // Maps the byte alpha of Background onto 0..1. For example, alpha 255 gives 1.0 and
            // alpha 128 gives about 0.502.
            get { return Background.A / 255.0; }
            // Rebuilds Background with a new alpha and the same RGB channels. For example, 0.5 ×
            // 255 = 127.5, which Math.Round takes to 128, the even neighbour. Because the write
            // goes through Background, only Background raises a notification, not Transparency.
            // Values outside 0..1 produce products outside the byte range before the cast.
            set { Background = Color.FromArgb ((byte) Math.Round (value * 255), Background.R, Background.G, Background.B); }
        }

        /// <summary>
        /// N?i dung 
        /// </summary>
        public string Content {
            get { return _content; }
            set {
                if (_content == value) return;
                _content = value;
                RaisePropertyChanged (() => Content);
            }
        }

        private ActiveContentLinkType _linkType;
        /// <summary>
        /// Loai lien ket
        /// </summary>
        public ActiveContentLinkType LinkType {
            get { return _linkType; }
            set {
                if (_linkType == value) return;
                _linkType = value;
                RaisePropertyChanged (() => LinkType);
            }
        }

        /// <summary>
        /// Gia tri hien thi
        /// </summary>
        public string LinkValue {
            get { return _linkValue; }
            set {
                if (_linkValue == value) return;
                _linkValue = value;
                RaisePropertyChanged (() => LinkValue);
            }
        }

        private ActiveContentLinkTarget _linkTarget;

        public ActiveContentLinkTarget LinkTarget {
            get { return _linkTarget; }
            set {
                if (_linkTarget == value) return;
                _linkTarget = value;
                RaisePropertyChanged (() => LinkTarget);
            }
        }

        /// <summary>
        /// Cho phep chinh Zoom noi dung 
        /// </summary>
        public bool Scalable {
            get { return _scalable; }
            set {
                if (_scalable == value) return;
                _scalable = value;
                RaisePropertyChanged (() => Scalable);
            }
        }
    }
}
