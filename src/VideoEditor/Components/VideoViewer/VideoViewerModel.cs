/*
 * Keeps the video panel's zoom, displayed size, playback speed and enabled state in step with
 * events from the editor's event hub. A zoom preset or a typed scale passes through ZoomArea or
 * CheckArea into Scale. The Scale setter clamps the value with CheckScale, and OnScaleChanged then
 * recomputes RequiredWidth and RequiredHeight. Two pairs of fields separate what is shown from
 * what was asked for. _scale and _selectedZoom are displayed, while _scaleValue and
 * _selectedZoomValue hold the requested scale and the preset to reapply when ActualSize changes.
 * ZoomArea does nothing until MediaPlayerModel reports IsInitialized, and the sizing code returns
 * early when MediaElement.VideoFile is null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Input;
using VideoEditor.Components.Markup.Components;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Components.MediaPlayer;
using VideoEditor.Events;
using VideoEditor.Model;
using VideoEditor.Resources;
using VideoEditor.UI.PropertyDialogs;

namespace VideoEditor.Components.VideoViewer
{
	public sealed class VideoViewerModel : ViewModelBase
	{
		/// <summary>
		/// Smallest size, in pixels, the video may be shown at; CheckScale and MinimumVideoSize
		/// raise the scale until both minimums are met.
		/// </summary>
		private const double MinVideoWidth = 160;
		private const double MinVideoHeight = 100;

		private readonly EventHub _eventController;

		private Size _actualSize;
		private bool _isEnabled = true;
		/// <summary>
		/// These three flags are set by separate event handlers and combined only in UpdateState;
		/// each starts in the state that leaves the viewer enabled.
		/// </summary>
		private bool _isInteractionEnabled = true;
		private bool _isPropertyDialogVisible;
		private bool _isTracking;
		private MediaPlayerModel _mediaPlayerModel;
		private Point _mousePosition;
		private double _requiredHeight;
		private double _requiredWidth;
		/// <summary>
		/// Displayed scale in percent; CheckArea may shrink it to fit the panel and writes it
		/// directly.
		/// </summary>
		private int _scale;
		/// <summary>
		/// Requested scale, set only through the Scale setter; CheckArea reapplies it on each
		/// resize, so a scale cut down for a small panel comes back when the panel grows again.
		/// </summary>
		private int _scaleValue;
		/// <summary>
		/// Index into PlayerSpeed; playback starts at normal speed, X1.
		/// </summary>
		private int _selectedSpeed = (int) PlayerSpeed.X1;
		/// <summary>
		/// Item shown as selected in the zoom list; SetSelectedZoom can change it without
		/// rezooming.
		/// </summary>
		private KeyValue<ZoomLevel, string> _selectedZoom;
		/// <summary>
		/// Preset that ZoomArea should apply; null means the numeric scale rules. Only FitToWindow
		/// stays set after ZoomArea, so later panel resizes keep refitting.
		/// </summary>
		private KeyValue<ZoomLevel, string> _selectedZoomValue;
		private bool _showAutoTrackingPanel;

		/// <summary>
		/// must use for DesignTime
		/// </summary>
		public VideoViewerModel()
		{
		}

		public VideoViewerModel(MainWindowModel mainWindowModel)
		{
			_eventController = EventControllerFactory.GetController(this);

			_eventController.AddHandler(typeof(ProjectChangedHandler), HandleProjectChanged);
			_eventController.AddHandler(typeof(MarkupControlStatusHandler), HandleMarkupControlStatus);
			_eventController.AddHandler(typeof(MediaChangedHandler), HandleMediaChanged);
			_eventController.AddHandler(typeof(KeyEventHandler), HandleKeyEvent);
			_eventController.AddHandler(typeof(PropertyDialogVisibilityChangedHandler), HandlePropertyDialogVisibilityChanged);
			_eventController.AddHandler(typeof(MainWindowInteractionHandler), HandleMainWindowInteraction);
			_eventController.AddHandler(typeof(VideoAreaSizeHandler), HandleVideoAreaSize);
			MainWindowModel = mainWindowModel;

			MediaPlayerModel = new MediaPlayerModel();
			Commands = new VideoViewerCommands(this);

			// Order matters: index 0, FitToWindow, is the default that project and media changes
			// select.
			ZoomValues = new List<KeyValue<ZoomLevel, string>>
			{
				new KeyValue<ZoomLevel, string>(ZoomLevel.FitToWindow, LocalizedStrings.VideoPanelZoomValueFitToWindow),
				new KeyValue<ZoomLevel, string>(ZoomLevel.ShowAll, LocalizedStrings.VideoPanelZoomValueShowAll),
				new KeyValue<ZoomLevel, string>(ZoomLevel.Percents25, LocalizedStrings.VideoPanelZoomValuePercents25),
				new KeyValue<ZoomLevel, string>(ZoomLevel.Percents50, LocalizedStrings.VideoPanelZoomValuePercents50),
				new KeyValue<ZoomLevel, string>(ZoomLevel.Percents100, LocalizedStrings.VideoPanelZoomValuePercents100),
				new KeyValue<ZoomLevel, string>(ZoomLevel.Percents200, LocalizedStrings.VideoPanelZoomValuePercents200)
			};
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			private set
			{
				if (_isEnabled == value) return;
				_isEnabled = value;
				NotifyPropertyChanged(() => IsEnabled);
			}
		}

		public KeyValue<ZoomLevel, string> SelectedZoom
		{
			get { return _selectedZoom; }
			set
			{
				// Setting both fields marks the preset as pending, so ZoomArea applies it instead
				// of the numeric scale.
				_selectedZoom = value;
				_selectedZoomValue = value;
				NotifyPropertyChanged(() => SelectedZoom);

				ZoomArea();
			}
		}

		public MarkupControl MarkupControl { get; set; }

		public MediaPlayerView MediaPlayer { get; set; }

		public bool ShowAutoTrackingPanel
		{
			get { return _showAutoTrackingPanel; }
			set
			{
				if (_showAutoTrackingPanel == value) return;
				_showAutoTrackingPanel = value;
				NotifyPropertyChanged(() => ShowAutoTrackingPanel);
			}
		}

		public List<KeyValue<ZoomLevel, string>> ZoomValues { get; set; }

		public VideoViewerCommands Commands { get; private set; }

		public int Scale
		{
			get { return _scale; }
			set
			{
				if (Math.Abs(_scale - value) < double.Epsilon) return;
				// CheckScale may change the value, so Scale can read back differently from what
				// was assigned.
				_scale = CheckScale(value);
				_scaleValue = _scale;
				NotifyPropertyChanged(() => Scale);
				// A typed scale drops any preset; OnScaleChanged then reselects a percentage item
				// if the clamped scale equals 25, 50, 100 or 200.
				SetSelectedZoom(null);
				_selectedZoomValue = null;
				OnScaleChanged(Scale);
			}
		}

		public double RequiredWidth
		{
			get { return _requiredWidth; }
			private set
			{
				if (Math.Abs(_requiredWidth - value) < double.Epsilon) return;
				_requiredWidth = value;
				NotifyPropertyChanged(() => RequiredWidth);
			}
		}

		public double RequiredHeight
		{
			get { return _requiredHeight; }
			private set
			{
				if (Math.Abs(_requiredHeight - value) < double.Epsilon) return;
				_requiredHeight = value;
				NotifyPropertyChanged(() => RequiredHeight);
			}
		}

		public Size ActualSize
		{
			get { return _actualSize; }
			set
			{
				if (_actualSize == value) return;
				_actualSize = value;
				ZoomArea();
			}
		}

		public Point MousePosition
		{
			get { return _mousePosition; }
			set
			{
				if (_mousePosition == value) return;
				_mousePosition = value;
				NotifyPropertyChanged(() => MousePosition);
			}
		}

		public int SelectedSpeed
		{
			get { return _selectedSpeed; }
			set
			{
				// Indices outside the enum's range are ignored without a change notification. The
				// stored index is updated even when no MediaElement exists yet; only SpeedRatio is
				// skipped then.
				if (value < 0 || value > (int) PlayerSpeed.X8) return;
				_selectedSpeed = value;

				if (MediaPlayerModel.MediaElement != null)
				{
					double speed;

					switch ((PlayerSpeed) value)
					{
						case PlayerSpeed.X01:
							speed = 0.1;
							break;
						case PlayerSpeed.X02:
							speed = 0.2;
							break;
						case PlayerSpeed.X05:
							speed = 0.5;
							break;
						case PlayerSpeed.X1:
							speed = 1;
							break;
						case PlayerSpeed.X2:
							speed = 2;
							break;
						case PlayerSpeed.X4:
							speed = 4;
							break;
						case PlayerSpeed.X8:
							speed = 8;
							break;
						default:
							speed = 1;
							break;
					}

					MediaPlayerModel.MediaElement.SpeedRatio = speed;
				}

				NotifyPropertyChanged(() => SelectedSpeed);
			}
		}

		public MainWindowModel MainWindowModel { get; set; }

		public MediaPlayerModel MediaPlayerModel
		{
			get { return _mediaPlayerModel; }
			private set
			{
				if (value == _mediaPlayerModel) return;
				_mediaPlayerModel = value;
				NotifyPropertyChanged(() => MediaPlayerModel);
			}
		}

		public Size MinimumVideoSize
		{
			get
			{
				// Gives the aspect-correct size at which the width is 160, or the height is 100 if
				// that would be shorter. Since scale starts at 0, the width branch always runs.
				// Example: 1920x1080 gives width 160 and height 90; the height check then yields
				// scale 9.26 and about 177.8 x 100.
				VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;
				if (videoFile == null) return System.Windows.Size.Empty;

				var scale = 0.0;
				double width = videoFile.Size.Width*scale*0.01;
				double height = videoFile.Size.Height*scale*0.01;

				if (width < MinVideoWidth)
				{
					scale = MinVideoWidth/videoFile.Size.Width*100;
					width = MinVideoWidth;
					height = videoFile.Size.Height*scale*0.01;
				}
				if (height < MinVideoHeight)
				{
					scale = MinVideoHeight/videoFile.Size.Height*100;
					width = videoFile.Size.Width*scale*0.01;
					height = MinVideoHeight;
				}

				return new Size(width, height);
			}
		}

		public bool IsZoomSelected { get; set; }

		private void HandleVideoAreaSize(object sender, EventArgs eventArgs)
		{
			// Answers a query by writing into the event args how many times the minimum video size
			// fits into the panel on each axis, e.g. 800x450 over 177.8x100 gives 4.5 by 4.5.
			Size minimumVideoSize = MinimumVideoSize;
			((SizeEventArgs) eventArgs).Size = new Size(ActualSize.Width/minimumVideoSize.Width,
				ActualSize.Height/minimumVideoSize.Height);
		}

		private void HandleMainWindowInteraction(object sender, EventArgs eventArgs)
		{
			var info = ((InteractionEventArgs) eventArgs);

			_isInteractionEnabled = info.InteractionEnabled;
			UpdateState();
		}

		private void HandlePropertyDialogVisibilityChanged(object sender, EventArgs eventArgs)
		{
			_isPropertyDialogVisible = ((PropertyDialogVisibilityChangedArgs) eventArgs).IsVisible;
			UpdateState();
		}

		public KeyValue<ZoomLevel, string> SelectedZoomValue
		{
			get { return _selectedZoomValue; }
		}

		private void HandleKeyEvent(object sender, EventArgs eventArgs)
		{
			var args = (KeyEventArgs) eventArgs;
			switch (args.Key)
			{
				case Key.Space:
					// Only the first press starts playback, and only after the permission request
					// comes back Handled; the key event itself is not marked handled.
					if (args.IsDown && !args.IsRepeat && Commands.PlayVideoCommand.CanExecute(null))
					{
						var caller = new RequestPermissionArgs {Sender = this, EventType = typeof(KeyEventArgs)};
						_eventController.RaiseEvent(typeof(RequestPermissionHandler), this, caller);
						if (caller.Handled)
						{
							Commands.PlayVideoCommand.Execute(null);
						}
						break;
					}

					break;
				case Key.Left:
					// Ctrl+Left/Right step one frame and Ctrl+Home/End jump to the ends; each
					// marks the event handled only when its command ran.
					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && args.IsDown)
					{
						if (Commands.GotoPrevFrame.CanExecute(null))
						{
							Commands.GotoPrevFrame.Execute(null);
							args.Handled = true;
						}
					}
					break;
				case Key.Right:
					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && args.IsDown)
					{
						if (Commands.GotoNextFrame.CanExecute(null))
						{
							Commands.GotoNextFrame.Execute(null);
							args.Handled = true;
						}
					}
					break;
				case Key.Home:
					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && args.IsDown)
					{
						if (Commands.GotoFirstFrame.CanExecute(null))
						{
							Commands.GotoFirstFrame.Execute(null);
							args.Handled = true;
						}
					}
					break;
				case Key.End:
					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && args.IsDown)
					{
						if (Commands.GotoLastFrame.CanExecute(null))
						{
							Commands.GotoLastFrame.Execute(null);
							args.Handled = true;
						}
					}
					break;
			}
		}

		private void HandleMediaChanged(object sender, EventArgs eventArgs)
		{
			// New media always opens at Fit to window.
			SelectedZoom = ZoomValues[0];
			ZoomArea();
		}

		private void HandleMarkupControlStatus(object sender, EventArgs eventArgs)
		{
			var info = ((TrackingModeEventArgs) eventArgs);

			ShowAutoTrackingPanel = info.IsAutoTracking;
			// Either tracking mode disables the viewer, but only automatic tracking shows the
			// panel.
			_isTracking = info.IsAutoTracking || info.IsManualTracking;
			UpdateState();
		}

		private void UpdateState()
		{
			// Enabled only when no tracking runs, no property dialog is open and the main window
			// allows interaction.
			IsEnabled = !_isTracking && !_isPropertyDialogVisible && _isInteractionEnabled;
		}

		private void HandleProjectChanged(object sender, EventArgs eventArgs)
		{
			// Speed is reset only when a player model exists; zoom is reset to FitToWindow either
			// way.
			if (MediaPlayerModel != null)
				SelectedSpeed = (int) PlayerSpeed.X1;
			SelectedZoom = ZoomValues[0];
		}

		private int CheckScale(int requiredScale)
		{
			// Clamps a requested percentage. It first raises it so the video is at least 160 wide
			// and 100 high, then lowers it to fit the panel width and height, so the panel limits
			// win when they conflict. Without a video file the request is returned unchanged.
			// Example: 1280x720 at 10% is 128 wide, raised to 12.5% with height 90, then raised to
			// 13.89% (about 177.8 x 100), which fits an 800x450 panel and rounds to 14.
			VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;

			if (videoFile == null)
				return requiredScale;

			double scale = requiredScale;
			double width = videoFile.Size.Width*scale*0.01;
			double height = videoFile.Size.Height*scale*0.01;

			if (width < MinVideoWidth)
			{
				scale = (MinVideoWidth/videoFile.Size.Width)*100;
				width = MinVideoWidth;
				height = (videoFile.Size.Height*scale*0.01);
			}
			if (height < MinVideoHeight)
			{
				scale = (MinVideoHeight/videoFile.Size.Height)*100;
				width = videoFile.Size.Width*scale*0.01;
				height = MinVideoHeight;
			}
			if (width > ActualSize.Width)
			{
				// A 400 px panel and an 800 px video give 50%.
				scale = (ActualSize.Width*100)/videoFile.Size.Width;
				height = (videoFile.Size.Height*scale*0.01);
			}
			// If the height check applies, its scale replaces the one from the width check; since
			// it is smaller, the width also stays within the panel.
			if (height > ActualSize.Height)
			{
				scale = (ActualSize.Height*100)/videoFile.Size.Height;
			}

			return (int) Math.Round(scale);
		}

		private void OnScaleChanged(int scale)
		{
			VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;

			if (videoFile == null) return;

			// The required size is the video's native size times the percentage, e.g. 1280x720 at
			// 50 gives 640x360.
			RequiredWidth = videoFile.Size.Width*scale*0.01;
			RequiredHeight = videoFile.Size.Height*scale*0.01;

			// A Fit-to-window selection stays shown even when the fitted scale happens to equal a
			// preset percentage.
			if (_selectedZoom != null && _selectedZoom.Key == ZoomLevel.FitToWindow)
				return;

			if (scale == 200)
				SetSelectedZoom(ZoomLevel.Percents200);
			else if (scale == 100)
				SetSelectedZoom(ZoomLevel.Percents100);
			else if (scale == 50)
				SetSelectedZoom(ZoomLevel.Percents50);
			else if (scale == 25)
				SetSelectedZoom(ZoomLevel.Percents25);
			else SetSelectedZoom(null);
		}

		private void SetSelectedZoom(ZoomLevel? zoomLevel)
		{
			// Changes only the displayed selection, without running ZoomArea. A level missing from
			// ZoomValues gives null, and SingleOrDefault would throw if a key appeared twice.
			_selectedZoom =
				zoomLevel == null
					? null
					: ZoomValues.Where(p => p.Key == zoomLevel.Value).SingleOrDefault();

			NotifyPropertyChanged(() => SelectedZoom);
		}


		private void ZoomArea()
		{
			// Nothing happens before the player is initialized; without a pending preset, the
			// requested numeric scale is reapplied to the current panel instead.
			if (MediaPlayerModel == null || !MediaPlayerModel.IsInitialized)
				return;

			if (_selectedZoomValue == null)
			{
				CheckArea();
				return;
			}

			VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;
			if (videoFile == null)
				return;

			double width = videoFile.Size.Width;
			double height = videoFile.Size.Height;

			// A 0x0 video gives 0/0, which is NaN, so the ratio falls back to 1.
			double ratio = width/height;
			if (Double.IsNaN(ratio))
				ratio = 1;

			// Percents100 has no case: the native size passes straight to the panel clamp below.
			switch (_selectedZoomValue.Key)
			{
				case ZoomLevel.FitToWindow:
					width = ActualSize.Width;
					height = width/ratio;
					if (height > ActualSize.Height)
					{
						height = ActualSize.Height;
						width = height*ratio;
					}
					break;
				case ZoomLevel.ShowAll:
					var caller = new CropRectEventArgs();
					_eventController.RaiseEvent(typeof(RequestActiveObjectsAreaRectHandler), this, caller);
					// With no active objects, Show all behaves like Fit to window.
					if (caller.ActiveObjectsAreaRect.IsEmpty)
					{
						width = ActualSize.Width;
						height = width/ratio;
						if (height > ActualSize.Height)
						{
							height = ActualSize.Height;
							width = height*ratio;
						}
					}
					else
					{
						// Builds a box centred on the current video centre that contains the
						// objects' rectangle and is at least the current video size. The box is
						// fitted into the panel, and the video is scaled by the same factor.
						// Example: RequiredWidth 400, Left -50 and Right 300 give deviations 250
						// and 100, so the box is 500 wide; fitted to a 1000 wide panel, the video
						// becomes 400*1000/500 = 800 wide.
						double maxHorizontalDeviation =
							Math.Max(Math.Abs(caller.ActiveObjectsAreaRect.Left - RequiredWidth*0.5),
								Math.Abs(caller.ActiveObjectsAreaRect.Right - RequiredWidth*0.5))*2;

						double maxVerticalDeviation =
							Math.Max(Math.Abs(caller.ActiveObjectsAreaRect.Top - RequiredHeight*0.5),
								Math.Abs(caller.ActiveObjectsAreaRect.Bottom - RequiredHeight*0.5))*2;

						if (maxHorizontalDeviation < RequiredWidth)
							maxHorizontalDeviation = RequiredWidth;

						if (maxVerticalDeviation < RequiredHeight)
							maxVerticalDeviation = RequiredHeight;

						double maxRatio = maxHorizontalDeviation/maxVerticalDeviation;
						width = ActualSize.Width;
						height = width/maxRatio;
						if (height > ActualSize.Height)
						{
							height = ActualSize.Height;
							width = height*maxRatio;
						}

						width = RequiredWidth*width/maxHorizontalDeviation;
						// Height follows the video ratio, not the box ratio; the clamps below keep
						// it within the panel.
						height = width/ratio;
					}
					break;
				case ZoomLevel.Percents25:
					width *= 0.25;
					height *= 0.25;
					break;
				case ZoomLevel.Percents50:
					width *= 0.5;
					height *= 0.5;
					break;
				case ZoomLevel.Percents200:
					width *= 2;
					height *= 2;
					break;
			}

			// The final clamp keeps the aspect ratio, so even the 200% preset ends up no bigger
			// than the panel.
			if (width > ActualSize.Width)
			{
				width = ActualSize.Width;
				height = width/ratio;
			}

			if (height > ActualSize.Height)
			{
				height = ActualSize.Height;
				width = height*ratio;
			}

			var selected = _selectedZoomValue;
			// Setting Scale clears both selections and may reselect a percentage, so the preset is
			// saved first and restored afterwards.
			Scale = (int) Math.Round(width*100/(videoFile.Size.Width));
			// Only FitToWindow stays pending, so later ActualSize changes refit it; other presets
			// become a plain scale handled by CheckArea.
			_selectedZoomValue = (selected.Key == ZoomLevel.FitToWindow) ? selected : null;
			SetSelectedZoom(selected.Key);
			IsZoomSelected = true;
		}

		private void CheckArea()
		{
			VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;

			if (videoFile == null)
				return;

			// Reapplies the requested _scaleValue, shrunk to the panel with the aspect ratio kept,
			// and writes _scale directly so the request is not overwritten. Example: 100% of a
			// 1280 wide video in a 640 wide panel shows 50, while _scaleValue stays 100 for when
			// the panel grows.
			double width = videoFile.Size.Width*_scaleValue*0.01;
			double height = videoFile.Size.Height*_scaleValue*0.01;
			double ratio = width/height;

			if (width > ActualSize.Width)
			{
				width = ActualSize.Width;
				height = width/ratio;
			}

			if (height > ActualSize.Height)
			{
				height = ActualSize.Height;
				width = height*ratio;
			}

			// OnScaleChanged recomputes RequiredWidth and RequiredHeight for the shown scale; the
			// property notification is sent by hand because the setter is bypassed.
			int scale = (int) Math.Round(width*100/(videoFile.Size.Width));
			_scale = scale;
			OnScaleChanged(scale);

			NotifyPropertyChanged(() => Scale);
		}

		public void Zoom(bool zoomIn)
		{
			VideoFile videoFile = MediaPlayerModel.MediaElement.VideoFile;

			if (videoFile == null) return;

			// Zooming goes ahead only if the permission request comes back Handled.
			var caller = new RequestPermissionArgs {Sender = this, EventType = typeof(VideoZoomHandler)};
			_eventController.RaiseEvent(typeof(RequestPermissionHandler), this, caller);
			if (!caller.Handled)
				return;

			double width = RequiredWidth;
			// The current shown scale is derived from RequiredWidth, then moved to the next
			// multiple of 5: 37 goes to 40 when zooming in and 35 when zooming out, and 40 goes to
			// 45 or 35.
			double scale = Math.Round(width*100/(videoFile.Size.Width));
			double res = scale%5;
			if (zoomIn)
			{
				if (Math.Abs(res) > double.Epsilon)
					scale += 5 - res;
				else
					scale += 5;
			}
			else
			{
				if (Math.Abs(res) > double.Epsilon)
					scale -= res;
				else
					scale -= 5;
			}

			// The Scale setter still clamps the result through CheckScale.
			Scale = (int) Math.Round(scale);
		}
	}
}
