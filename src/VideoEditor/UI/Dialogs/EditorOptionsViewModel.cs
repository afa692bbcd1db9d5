/*
 * Holds the editor settings behind an options dialog as properties that raise change
 * notifications. The constructor fills them from XmlSettingsProgram, and they are filled again
 * from a MainWindowModel whenever one is assigned. Most setters ignore a value equal to the
 * current one and otherwise call OnPropertyChanged; some also normalize or reject input. The
 * marker preview flows from SelectedMarker or a custom path into MarkerImageUri. That property
 * builds an AnimatedGif, and the gif's frame events become MarkerImageSource through View's
 * dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VideoEditor.Components.Markup.Components.ViewModel;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.UI.Controls;

namespace VideoEditor.UI.Dialogs
{
  public sealed class EditorOptionsViewModel : ViewModelBase
  {
    /// <summary>
    /// Used only to reach a dispatcher in GifFrameChanged, so it must be assigned before the gif
    /// raises its first FrameChanged.
    /// </summary>
    public Window View;
    private bool _allowEditOutsideCanvy;
    private Color _borderColor;
    private bool _canChangePortalAddress;
    private bool _checkForUpdates;
    private string _defaultVideoPortal;
    private EditorOptionsCommands _editorOptionsCommands;
    /// <summary>
    /// Non-null exactly while _markerImageUri is non-null; the MarkerImageUri setter replaces it on
    /// every change of uri.
    /// </summary>
    private AnimatedGif _gif;
    private Color _hotspotBackground;
    private MainWindowModel _mainWindowModel;
    private BitmapSource _markerImageSource;
    private Uri _markerImageUri;
    private string _markerPath;
    private SolidColorBrush _markerPathBackground;
    private string _newProjectLocation;
    private Color _onTimeBackground;
    private ObservableCollection<MarkerFinder> _presetMarkers;
    /// <summary>
    /// Records the last non-null uri handed to a gif; GifBadUri assigns it back to MarkerImageUri.
    /// </summary>
    private Uri _prevMarkerImageUri;
    private MarkerFinder _selectedMarker;
    private bool _showAttachedObjects;
    private bool _showOpenSampleDialog;
    private bool _showWelcomeScreen;
    private bool _startPreviewFromCursor;
    private Color _trackingColor;
    private double _trackingSensitivity;
    private EnumUpdateFrequency _updateFrequency;
    private SolidColorBrush _urlLabelColor;
    private bool _useCustomMarker;
    /// <summary>
    /// Tracking sensitivity is parsed with this fixed decimal separator rather than the current
    /// culture's, so the stored text reads the same on every machine.
    /// </summary>
    private readonly NumberFormatInfo _nfi = new NumberFormatInfo()
    {
      NumberDecimalSeparator = ReservedStatics.blo("\u0011")
    };

    /// <summary>
    /// LoadSettings does not touch PresetMarkers, but the MainWindowModel setter indexes into it,
    /// so both must have run before a main window model is assigned.
    /// </summary>
    public EditorOptionsViewModel()
    {
      this.LoadSettings();
      this.PresetMarkers = MarkerFinder.GetDefaultMarkers();
    }

    public bool CanChangePortalAddress
    {
      get => this._canChangePortalAddress;
      set
      {
        if (this._canChangePortalAddress == value)
          return;
        this._canChangePortalAddress = value;
        this.OnPropertyChanged(() => this.CanChangePortalAddress);
      }
    }

    public bool ShowAttachedObjects
    {
      get => this._showAttachedObjects;
      set
      {
        if (this._showAttachedObjects == value)
          return;
        this._showAttachedObjects = value;
        this.OnPropertyChanged(() => this.ShowAttachedObjects);
      }
    }

    public bool AllowEditOutsideCanvy
    {
      get => this._allowEditOutsideCanvy;
      set
      {
        if (this._allowEditOutsideCanvy == value)
          return;
        this._allowEditOutsideCanvy = value;
        this.OnPropertyChanged(() => this.AllowEditOutsideCanvy);
      }
    }

    public bool ShowOpenSampleDialog
    {
      get => this._showOpenSampleDialog;
      set
      {
        if (this._showOpenSampleDialog == value)
          return;
        this._showOpenSampleDialog = value;
        this.OnPropertyChanged(() => this.ShowOpenSampleDialog);
      }
    }

    public bool ShowWelcomeScreen
    {
      get => this._showWelcomeScreen;
      set
      {
        if (this._showWelcomeScreen == value)
          return;
        this._showWelcomeScreen = value;
        this.OnPropertyChanged(() => this.ShowWelcomeScreen);
      }
    }

    public bool StartPreviewFromCursor
    {
      get => this._startPreviewFromCursor;
      set
      {
        if (this._startPreviewFromCursor == value)
          return;
        this._startPreviewFromCursor = value;
        this.OnPropertyChanged(() => this.StartPreviewFromCursor);
      }
    }

    public SolidColorBrush MarkerPathBackground
    {
      get => this._markerPathBackground;
      set
      {
        if (this._markerPathBackground == value)
          return;
        this._markerPathBackground = value;
        this.OnPropertyChanged(() => this.MarkerPathBackground);
      }
    }

    public bool UseCustomMarker
    {
      get => this._useCustomMarker;
      set
      {
        if (this._useCustomMarker == value)
          return;
        this._useCustomMarker = value;
        // Turning custom markers on gives a white path box with a black label. Turning them off
        // greys both out. LoadSettings starts with a grey box and a black label, which matches
        // neither branch.
        if (this._useCustomMarker)
        {
          this.MarkerPathBackground = new SolidColorBrush(Colors.White);
          this.UrlLabelColor = new SolidColorBrush(Colors.Black);
        }
        else
        {
          this.MarkerPathBackground = new SolidColorBrush(Colors.Gray);
          this.UrlLabelColor = new SolidColorBrush(Colors.Gray);
        }
        this.OnPropertyChanged(() => this.UseCustomMarker);
      }
    }

    public MarkerFinder SelectedMarker
    {
      get => this._selectedMarker;
      set
      {
        if (this._selectedMarker == value)
          return;
        this._selectedMarker = value;
        // A preset with an empty MarkerUri becomes selected but leaves the previous marker image
        // in place.
        if (!string.IsNullOrEmpty(this._selectedMarker.MarkerUri))
          this.MarkerImageUri = new Uri(this._selectedMarker.MarkerUri);
        this.OnPropertyChanged(() => this.SelectedMarker);
      }
    }

    public ObservableCollection<MarkerFinder> PresetMarkers
    {
      get => this._presetMarkers;
      set
      {
        if (this._presetMarkers == value)
          return;
        this._presetMarkers = value;
        this.OnPropertyChanged(() => this.PresetMarkers);
      }
    }

    public Uri MarkerImageUri
    {
      get => this._markerImageUri;
      set
      {
        if (this._markerImageUri == value)
          return;
        // The old gif is unsubscribed and its Source cleared before the field is dropped, so a
        // stale gif cannot raise BadUri or FrameChanged into this instance.
        if (this._markerImageUri != null)
        {
          this._gif.BadUri -= new EventHandler(this.GifBadUri);
          this._gif.FrameChanged -= new EventHandler(this.GifFrameChanged);
          this._gif.Source = null;
          this._gif = null;
        }
        this._markerImageUri = value;
        // Assigning null leaves no gif and no preview updates until a new uri arrives.
        if (this._markerImageUri != null)
        {
          this._gif = new AnimatedGif();
          this._gif.BadUri += new EventHandler(this.GifBadUri);
          this._gif.FrameChanged += new EventHandler(this.GifFrameChanged);
          this._gif.Source = this._markerImageUri;
          this._prevMarkerImageUri = this._markerImageUri;
        }
        this.OnPropertyChanged(() => this.MarkerImageUri);
      }
    }

    public BitmapSource MarkerImageSource
    {
      get => this._markerImageSource;
      set
      {
        if (this._markerImageSource == value)
          return;
        this._markerImageSource = value;
        this.OnPropertyChanged(() => this.MarkerImageSource);
      }
    }

    /// <summary>
    /// Has no equality check, so every assignment reloads the folder, update frequency, colours,
    /// sensitivity and marker choice from the given model.
    /// </summary>
    public MainWindowModel MainWindowModel
    {
      get => this._mainWindowModel;
      set
      {
        this._mainWindowModel = value;
        // NewProjectLocation ignores a missing or non-existent folder, so the previous location
        // survives in that case.
        this.NewProjectLocation = this._mainWindowModel.LastProjectFolder;
        this.UpdateFrequency = this.MainWindowModel.LauncherFrequency;
        MarkupControlViewModel markupControlViewModel = this._mainWindowModel.MarkupControlViewModel;
        // Without a markup view model, the colours and sensitivity keep the values LoadSettings
        // read.
        if (markupControlViewModel != null)
        {
          CanvyBrushes brushes = markupControlViewModel.Canvy.Brushes;
          this.BorderColor = brushes.Stroke.Color;
          this.TrackingColor = brushes.SelectionFill.Color;
          this.HotspotBackground = brushes.Fill1.Color;
          this.OnTimeBackground = brushes.Fill2.Color;
          // Stores the reciprocal scaled by ten: a view-model sensitivity of 0.5 shows as 20, and
          // 0.15 shows as about 66.7.
          this.TrackingSensitivity = 10.0 / markupControlViewModel.TrackingSensitivity;
        }
        object valueParameter1 = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("oMPUZ\\K"), ReservedStatics.blo("{ZY^JSKr^MTZMv["));
        int markerIndex;
        // The stored index is treated as one-based. A stored 3 selects PresetMarkers[2], while 0,
        // 1, a missing value or unparsable text all select the first preset.
        if (!int.TryParse(valueParameter1 as string, out markerIndex))
          markerIndex = 0;
        if (markerIndex > 0)
          --markerIndex;
        object valueParameter2 = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("oMPUZ\\K"), ReservedStatics.blo("|JLKPRr^MTZMjMS"));
        this.MarkerPath = valueParameter2 as string;
        object valueParameter3 = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("oMPUZ\\K"), ReservedStatics.blo("jLZ|JLKPRr^MTZM"));
        int useCustomMarker;
        if (!int.TryParse(valueParameter3 as string, out useCustomMarker))
          useCustomMarker = 0;
        this.UseCustomMarker = useCustomMarker == 1;
        // Custom mode with no saved path cannot show anything, so it falls back to the preset and
        // switches custom mode off again.
        if (this.UseCustomMarker)
        {
          if (string.IsNullOrEmpty(this.MarkerPath))
          {
            this.UseCustomMarker = false;
            this.SelectedMarker = this.PresetMarkers[markerIndex];
            this.MarkerImageUri = new Uri(this.SelectedMarker.MarkerUri);
            // Returns early so the custom branch below does not also run for this case.
            return;
          }
          this.MarkerImageUri = new Uri(this.MarkerPath);
        }
        else
        {
          this.SelectedMarker = this.PresetMarkers[markerIndex];
          this.MarkerImageUri = new Uri(this.SelectedMarker.MarkerUri);
        }
      }
    }

    public double TrackingSensitivity
    {
      get => this._trackingSensitivity;
      set
      {
        // A difference below double.Epsilon only happens for identical values, so this acts as an
        // exact equality check.
        if (Math.Abs(this._trackingSensitivity - value) < double.Epsilon)
          return;
        this._trackingSensitivity = value;
        this.OnPropertyChanged(() => this.TrackingSensitivity);
      }
    }

    public string MarkerPath
    {
      get => this._markerPath;
      set
      {
        if (this._markerPath == value)
          return;
        // Null and empty both become string.Empty, and every occurrence of one fixed character is
        // removed from other input.
        this._markerPath = string.IsNullOrEmpty(value) ? string.Empty : value.Replace(ReservedStatics.blo("\u001F"), string.Empty);
        this.OnPropertyChanged(() => this.MarkerPath);
      }
    }

    public EnumUpdateFrequency UpdateFrequency
    {
      get => this._updateFrequency;
      set
      {
        if (this._updateFrequency == value)
          return;
        this._updateFrequency = value;
        this.OnPropertyChanged(() => this.UpdateFrequency);
      }
    }

    /// <summary>
    /// Created on first access and reused afterwards, so the commands stay bound to this one
    /// instance.
    /// </summary>
    public EditorOptionsCommands EditorOptionsCommands => this._editorOptionsCommands ?? (this._editorOptionsCommands = new EditorOptionsCommands(this));

    public Color BorderColor
    {
      get => this._borderColor;
      set
      {
        if (this._borderColor == value)
          return;
        this._borderColor = value;
        this.OnPropertyChanged(() => this.BorderColor);
      }
    }

    public Color HotspotBackground
    {
      get => this._hotspotBackground;
      set
      {
        if (this._hotspotBackground == value)
          return;
        this._hotspotBackground = value;
        this.OnPropertyChanged(() => this.HotspotBackground);
      }
    }

    public Color OnTimeBackground
    {
      get => this._onTimeBackground;
      set
      {
        if (this._onTimeBackground == value)
          return;
        this._onTimeBackground = value;
        this.OnPropertyChanged(() => this.OnTimeBackground);
      }
    }

    public Color TrackingColor
    {
      get => this._trackingColor;
      set
      {
        if (this._trackingColor == value)
          return;
        this._trackingColor = value;
        this.OnPropertyChanged(() => this.TrackingColor);
      }
    }

    public string NewProjectLocation
    {
      get => this._newProjectLocation;
      set
      {
        // Empty text and paths that are not existing directories are silently ignored rather than
        // stored.
        if (this._newProjectLocation == value || string.IsNullOrEmpty(value) || !Directory.Exists(value))
          return;
        this._newProjectLocation = value;
        this.OnPropertyChanged(() => this.NewProjectLocation);
      }
    }

    public bool CheckForUpdates
    {
      get => this._checkForUpdates;
      set
      {
        if (this._checkForUpdates == value)
          return;
        this._checkForUpdates = value;
        this.OnPropertyChanged(() => this.CheckForUpdates);
      }
    }

    public string DefaultVideoPortal
    {
      get => this._defaultVideoPortal;
      set
      {
        if (this._defaultVideoPortal == value)
          return;
        // Removes every occurrence of the same fixed character that MarkerPath strips.
        this._defaultVideoPortal = value.Replace(ReservedStatics.blo("\u001F"), string.Empty);
        this.OnPropertyChanged(() => this.DefaultVideoPortal);
      }
    }

    public SolidColorBrush UrlLabelColor
    {
      get => this._urlLabelColor;
      set
      {
        if (this._urlLabelColor == value)
          return;
        this._urlLabelColor = value;
        this.OnPropertyChanged(() => this.UrlLabelColor);
      }
    }

    /// <summary>
    /// Each setting first gets a hard-coded default, and a stored value replaces it only when it is
    /// present and parses. Missing or malformed entries therefore never fail here.
    /// </summary>
    private void LoadSettings()
    {
      // A non-empty stored portal address replaces this built-in default.
      this.DefaultVideoPortal = ReservedStatics.blo("WKKO\u0005\u0010\u0010HHH\u0011\\SV\\T]ZMMF\u0011KI");
      if (XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("lZMIV\\Z"), ReservedStatics.blo("oPMK^S~[[MZLL")) is string str && !string.IsNullOrEmpty(str))
        this.DefaultVideoPortal = str;
      // The boolean options default to true. bool.TryParse accepts only text such as "True" or
      // "false", so any other stored text keeps true.
      this.ShowOpenSampleDialog = true;
      object valueParameter1 = XmlSettingsProgram.GetValueParameter("", ReservedStatics.blo("lWPHpOZQl^ROSZ{V^SPX"));
      bool showOpenSampleDialog;
      if (valueParameter1 != null && bool.TryParse((string) valueParameter1, out showOpenSampleDialog))
        this.ShowOpenSampleDialog = showOpenSampleDialog;
      this.ShowWelcomeScreen = true;
      object valueParameter2 = XmlSettingsProgram.GetValueParameter("", ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ"));
      bool showWelcomeScreen;
      if (valueParameter2 != null && bool.TryParse((string) valueParameter2, out showWelcomeScreen))
        this.ShowWelcomeScreen = showWelcomeScreen;
      this.StartPreviewFromCursor = true;
      object valueParameter3 = XmlSettingsProgram.GetValueParameter("", ReservedStatics.blo("lK^MKoMZIVZHyMPR|JMLPM"));
      bool startPreviewFromCursor;
      if (valueParameter3 != null && bool.TryParse((string) valueParameter3, out startPreviewFromCursor))
        this.StartPreviewFromCursor = startPreviewFromCursor;
      this.AllowEditOutsideCanvy = true;
      object valueParameter4 = XmlSettingsProgram.GetValueParameter("", ReservedStatics.blo("~SSPHz[VKpJKLV[Z|^QIF"));
      bool allowEditOutsideCanvy;
      if (valueParameter4 != null && bool.TryParse((string) valueParameter4, out allowEditOutsideCanvy))
        this.AllowEditOutsideCanvy = allowEditOutsideCanvy;
      this.ShowAttachedObjects = true;
      object valueParameter5 = XmlSettingsProgram.GetValueParameter("", ReservedStatics.blo("lWPH~KK^\\WZ[p]UZ\\KL"));
      bool showAttachedObjects;
      if (valueParameter5 != null && bool.TryParse((string) valueParameter5, out showAttachedObjects))
        this.ShowAttachedObjects = showAttachedObjects;
      // From here on the backing fields are written directly, so no change notifications are
      // raised while defaults load and UseCustomMarker's brush switching is bypassed.
      this._markerPathBackground = new SolidColorBrush(Colors.Gray);
      this._urlLabelColor = new SolidColorBrush(Colors.Black);
      this._borderColor = Colors.Black;
      if (XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("|PSPML"), ReservedStatics.blo("}PM[ZM|PSPM")) is string borderColorText && ColorConverter.ConvertFromString(borderColorText) is Color borderColor)
        this._borderColor = borderColor;
      // Hotspot and on-time backgrounds default to black with alpha 100 of 255. Tracking defaults
      // to yellow with the same alpha.
      this._hotspotBackground = Color.FromArgb(100, 0, 0, 0);
      if (XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("|PSPML"), ReservedStatics.blo("}PM[ZM|PSPM")) is string hotspotColorText && ColorConverter.ConvertFromString(hotspotColorText) is Color hotspotColor)
        this._hotspotBackground = hotspotColor;
      this._onTimeBackground = Color.FromArgb(100, 0, 0, 0);
      if (XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("|PSPML"), ReservedStatics.blo("}PM[ZM|PSPM")) is string onTimeColorText && ColorConverter.ConvertFromString(onTimeColorText) is Color onTimeColor)
        this._onTimeBackground = onTimeColor;
      this._trackingColor = Color.FromArgb(100, byte.MaxValue, byte.MaxValue, 0);
      if (XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("|PSPML"), ReservedStatics.blo("kM^\\TVQX|PSPM")) is string trackingColorText && ColorConverter.ConvertFromString(trackingColorText) is Color trackingColor)
        this._trackingColor = trackingColor;
      // A missing entry leaves the field at its default of 0. Text that does not parse makes
      // TryParse write 0, which is then replaced by 66.7.
      object valueParameter6 = XmlSettingsProgram.GetValueParameter(ReservedStatics.blo("~JKPkM^\\TVQX"), ReservedStatics.blo("kM^\\TVQX"));
      if (valueParameter6 == null || double.TryParse(valueParameter6 as string, NumberStyles.Any, this._nfi, out this._trackingSensitivity))
        return;
      this._trackingSensitivity = 66.7;
    }

    /// <summary>
    /// Fires when the gif cannot load its source and puts the remembered uri back into
    /// MarkerImageUri.
    /// </summary>
    private void GifBadUri(object sender, EventArgs e) => this.MarkerImageUri = this._prevMarkerImageUri;

    /// <summary>
    /// Posts the conversion onto View's dispatcher so MarkerImageSource is set on the window's
    /// thread. The posted action reads _gif when it runs, which can be a newer gif than the one
    /// that raised the event.
    /// </summary>
    private void GifFrameChanged(object sender, EventArgs e) => this.View.Dispatcher.BeginInvoke(new Action(() =>
    {
      // A frame without a bitmap leaves the previous preview in place.
      if (this._gif.Bitmap == null)
        return;
      this.MarkerImageSource = AnimatedGif.ConvertToBitmapSource(this._gif.Bitmap);
    }));
  }
}
