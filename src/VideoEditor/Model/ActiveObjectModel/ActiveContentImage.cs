/*
 * Holds the editable state of an image placed over the video: where it sits, how big it is, its
 * link settings and its display flags. Each notifying setter returns early when the value is
 * unchanged; otherwise it stores the value and raises change notifications, including one for the
 * combined Position or Size property. While IsEditMode is true, the position and size setters ask
 * the surrounding editor for the video area size through an event. They throw ArgumentException
 * with a localized range message when the image would leave that area. Clone gives the copy its
 * own Image element loaded from Url.
 */
namespace VideoEditor.Model.ActiveObjectModel
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;


    using VideoEditor.Components.VideoViewer;
    using VideoEditor.Log;
    using VideoEditor.Resources;

    public sealed class ActiveContentImage : ActiveContent
    {
        /// <summary>
        /// Of the three flags, only Stretch starts off; the close button and scaling start enabled.
        /// </summary>
        private bool _closeButton = true;

        private string _content = string.Empty;

        private int _displayFrames;

        private ActiveContentEnableBehavior _enableBehavior;

        private double _height;

        private string _linkValue;

        private double _positionX;

        private double _positionY;

        private bool _scalable = true;

        private bool _stretch;

        private string _url = string.Empty;

        private string _widgetName;

        private double _width;

        public string WidgetName
        {
            get
            {
                return _widgetName;
            }
            set
            {
                if (_widgetName == value)
                {
                    return;
                }
                _widgetName = value;
                this.RaisePropertyChanged(() => WidgetName);
            }
        }

        public bool Stretch
        {
            get
            {
                return _stretch;
            }
            set
            {
                if (_stretch == value)
                {
                    return;
                }
                _stretch = value;
                this.RaisePropertyChanged(() => Stretch);
            }
        }

        public bool Scalable
        {
            get
            {
                return _scalable;
            }
            set
            {
                if (_scalable == value)
                {
                    return;
                }
                _scalable = value;
                this.RaisePropertyChanged(() => Scalable);
            }
        }

        /// <summary>
        /// Gets the video area size by raising VideoAreaSizeHandler on this object's EventHub and
        /// returning whatever the handlers wrote into the event args. Each read raises the event
        /// again, so every validation sees the size as reported at that moment.
        /// </summary>
        private System.Windows.Size VideoArea
        {
            get
            {
                EventHub controller = EventControllerFactory.GetController(this);
                var sizeEventArgs = new SizeEventArgs();
                controller.RaiseEvent(typeof(VideoAreaSizeHandler), this, sizeEventArgs);
                return sizeEventArgs.Size;
            }
        }

        public ActiveContentEnableBehavior EnableBehavior
        {
            get
            {
                return _enableBehavior;
            }
            set
            {
                if (_enableBehavior == value)
                {
                    return;
                }
                _enableBehavior = value;
                RaisePropertyChanged(() => EnableBehavior);
            }
        }

        public double PositionX
        {
            get
            {
                return _positionX;
            }
            set
            {
                // double.Epsilon is the smallest positive double, so this skips only exact repeats
                // and lets any real change through.
                if (Math.Abs(_positionX - value) < double.Epsilon)
                {
                    return;
                }

                if (IsEditMode)
                {
                    System.Windows.Size videoArea = VideoArea;
                    // The half sizes put the origin near the middle of the video area, and the
                    // allowed X range is [-halfX, areaWidth - Width - halfX]. For example, a
                    // 101-wide area gives halfX = 50; with Width 20, PositionX may run from -50 to
                    // 31, since 20 + 50 + 31 = 101, while 32 throws.
                    var videoAreaHalfSize = new System.Windows.Point((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    if (value < -videoAreaHalfSize.X || Width + videoAreaHalfSize.X + value > videoArea.Width)
                    {
                        // The message shows the same limits times 100, floored; for the example
                        // above it reads -5000 and 3100.
                        throw new ArgumentException(
                            string.Format(
                                LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX,
                                -Math.Floor(videoAreaHalfSize.X * 100),
                                Math.Floor(((videoArea.Width - Width - videoAreaHalfSize.X) * 100))));
                    }
                }

                _positionX = value;
                this.RaisePropertyChanged(() => PositionX);
                // Position is rebuilt from PositionX and PositionY, so bindings to the point are
                // notified as well.
                this.RaisePropertyChanged(() => Position);
            }
        }

        public double PositionY
        {
            get
            {
                return _positionY;
            }
            set
            {
                if (Math.Abs(_positionY - value) < double.Epsilon)
                {
                    return;
                }

                if (IsEditMode)
                {
                    System.Windows.Size videoArea = VideoArea;
                    var videoAreaHalfSize = new System.Windows.Point((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // This is the same rule as PositionX on the vertical axis, using Height and
                    // the half height.
                    if (value < -videoAreaHalfSize.Y || Height + videoAreaHalfSize.Y + value > videoArea.Height)
                    {
                        throw new ArgumentException(
                            string.Format(
                                LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX,
                                -Math.Floor(videoAreaHalfSize.Y * 100),
                                Math.Floor((videoArea.Height - Height - videoAreaHalfSize.Y) * 100)));
                    }

                }

                _positionY = value;
                RaisePropertyChanged(() => PositionY);
                RaisePropertyChanged(() => Position);
            }
        }

        public System.Windows.Point Position
        {
            get
            {
                return new System.Windows.Point(PositionX, PositionY);
            }
            set
            {
                // X is applied and notified before Y is checked, so if Y throws, the object keeps
                // the new X with the old Y.
                PositionX = value.X;
                PositionY = value.Y;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                if (Math.Abs(_width - value) < double.Epsilon)
                {
                    return;
                }

                if (IsEditMode)
                {
                    // Zero passes this check; only negative widths are refused.
                    if (value < 0)
                    {
                        throw new ArgumentException(LocalizedStrings.PropertyDialogValueGreaterThanZero);
                    }

                    System.Windows.Size videoArea = VideoArea;
                    var videoAreaHalfSize = new System.Windows.Point((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // Only the right edge is tested, against the current PositionX. With an area
                    // of 101, halfX 50 and PositionX 10, widths above 41 throw and the message
                    // reads 0 to 4100. When moving and widening together, the order of the two
                    // assignments decides whether a step fails.
                    if (PositionX + value + videoAreaHalfSize.X > videoArea.Width)
                    {
                        throw new ArgumentException(
                            string.Format(
                                LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, 0, Math.Floor((videoArea.Width - PositionX - videoAreaHalfSize.X) * 100)));
                    }
                }

                _width = value;
                this.RaisePropertyChanged(() => Width);
                this.RaisePropertyChanged(() => Size);
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                if (Math.Abs(_height - value) < double.Epsilon)
                {
                    return;
                }

                if (IsEditMode)
                {
                    if (value < 0)
                    {
                        throw new ArgumentException(LocalizedStrings.PropertyDialogValueGreaterThanZero);
                    }

                    System.Windows.Size videoArea = VideoArea;
                    var videoAreaHalfSize = new System.Windows.Point((videoArea.Width - 1) * 0.5, (videoArea.Height - 1) * 0.5);
                    // This mirrors the Width check on the vertical axis, using the current
                    // PositionY.
                    if (PositionY + videoAreaHalfSize.Y + value > videoArea.Height)
                    {
                        throw new ArgumentException(
                            string.Format(
                                LocalizedStrings.PropertyDialogValueMustBeInRangeXtoX, 0, Math.Floor((videoArea.Height - PositionY - videoAreaHalfSize.Y) * 100)));
                    }
                }

                _height = value;
                this.RaisePropertyChanged(() => Height);
                this.RaisePropertyChanged(() => Size);
            }
        }

        public System.Windows.Size Size
        {
            get
            {
                return new System.Windows.Size(Width, Height);
            }
            set
            {
                // Width is applied before Height is checked, so a failing Height leaves the new
                // Width in place.
                Width = value.Width;
                Height = value.Height;
            }
        }

        public bool CloseButton
        {
            get
            {
                return _closeButton;
            }
            set
            {
                if (_closeButton == value)
                {
                    return;
                }
                _closeButton = value;
                this.RaisePropertyChanged(() => CloseButton);
            }
        }

        public int DisplayFrames
        {
            get
            {
                return _displayFrames;
            }
            set
            {
                if (_displayFrames == value)
                {
                    return;
                }

                // Any int is accepted here, including negatives.
                _displayFrames = value;
                this.RaisePropertyChanged(() => DisplayFrames);
            }
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content == value)
                {
                    return;
                }
                _content = value;
                this.RaisePropertyChanged(() => Content);
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                if (_url == value)
                {
                    return;
                }
                _url = value;
                this.RaisePropertyChanged(() => Url);
            }
        }

        /// <summary>
        /// LinkType, LinkValue and LinkTarget change without raising notifications, unlike the
        /// properties above.
        /// </summary>
        public ActiveContentLinkType LinkType { get; set; }

        public string LinkValue
        {
            get
            {
                // A stored null is replaced with an empty string on read, so this getter never
                // returns null.
                return _linkValue ?? (_linkValue = string.Empty);
            }
            set
            {
                _linkValue = value;
            }
        }

        public ActiveContentLinkTarget LinkTarget { get; set; }

        public override object Clone()
        {
            var clone = (ActiveContentImage)base.Clone();
            try
            {
                // A null or empty Url leaves UIContent as base.Clone set it.
                if(!string.IsNullOrEmpty(Url))
                {
                    // A new Image with its own BitmapImage gives the copy a separate element. The
                    // Uri constructor throws for relative or malformed strings, and that exception
                    // is logged below.
                    clone.UIContent = new Image { Source = new BitmapImage(new Uri(Url)) };
                }
            }
            catch (Exception errors)
            {
                // Failures are only logged, and the clone is still returned with whatever
                // UIContent base.Clone gave it.
                VideoEditorLog.WriteException(errors);
            }

            return clone;
        }
    }
}
