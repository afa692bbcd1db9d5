/*
 * View model for a dialog that picks a marker image, either a preset by index or a custom path,
 * for the project or for the selected hotspot. Set IsHotspotMarker and SelectMarkerWindow first,
 * then assign MainWindowModel, which seeds the choice from the model and stored settings.
 * SelectedIndex, UseCustomMarker and MarkerPath each call UpdateSource, which resolves the choice
 * into SelectedMarkerUri. That value becomes MarkerImageUri, whose AnimatedGif frames are turned
 * into MarkerImageSource on the window's dispatcher. The save commands copy the choice back to the
 * project or hotspot and close the window.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Media.Imaging;
using VideoEditor.Log;
using VideoEditor.Model;
using VideoEditor.UI.Controls;
using VideoEditor.UI.Service;

#endregion

namespace VideoEditor.UI.Dialogs
{
    public sealed class SelectMarkerViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// This is the gif loaded from MarkerImageUri. It is null exactly when MarkerImageUri is
        /// null, and it is replaced each time that Uri changes.
        /// </summary>
        private AnimatedGif _gif;
        private bool _isHotspotMarker;
        private MainWindowModel _mainWindowModel;
        private BitmapSource _markerImageSource;
        private Uri _markerImageUri;
        private string _markerPath;
        private ObservableCollection<MarkerFinder> _presetMarkers;
        private Uri _prevMarkerImageUri;
        private int _selectedIndex;
        private string _selectedMarkerUri;
        private bool _useCustomMarker;
        private string _windowTitle;

        #endregion


        #region Default constructor

        /// <summary>
        /// This gives UpdateSource a collection before MainWindowModel is assigned; assigning
        /// MainWindowModel replaces it.
        /// </summary>
        public SelectMarkerViewModel()
        {
            PresetMarkers = MarkerFinder.GetMarkers();
        }

        #endregion


        #region Properties

        /// <summary>
        /// GifFrameChanged and CloseCommand use this window's Dispatcher and Close, so it must be
        /// set before any frame arrives or any close runs.
        /// </summary>
        public SelectMarkerWindow SelectMarkerWindow { get; set; }

        public ObservableCollection<MarkerFinder> PresetMarkers
        {
            get { return _presetMarkers; }
            set
            {
                if (_presetMarkers == value) return;
                _presetMarkers = value;
                OnPropertyChanged(() => PresetMarkers);
            }
        }

        /// <summary>
        /// The MainWindowModel setter branches on this value, so it must be set before
        /// MainWindowModel. It raises PropertyChanged even when the value is unchanged.
        /// </summary>
        public bool IsHotspotMarker
        {
            get { return _isHotspotMarker; }
            set
            {
                _isHotspotMarker = value;
                OnPropertyChanged(() => IsHotspotMarker);
            }
        }


        public MainWindowModel MainWindowModel
        {
            get { return _mainWindowModel; }
            set
            {
                // Assigning the same instance again does not re-seed the dialog. Assigning null
                // stores it and returns without raising PropertyChanged.
                if (_mainWindowModel == value) return;
                _mainWindowModel = value;
                if (_mainWindowModel == null)
                    return;

                var useCustomMarker = false;
                string presetMarkerUrl = string.Empty;
                int defaultIndex = 0;

                if (!IsHotspotMarker)
                {
                    WindowTitle = Resources.LocalizedStrings.SetMarkerWindowProjectTitle;

                    // The stored setting is parsed as a one-based number. A missing or non-numeric
                    // value gives 1, and GetMarkers receives index - 1, so a stored "3" passes 2.
                    object item = XmlSettingsProgram.GetValueParameter(ReservedStatics.Decode("oMPUZ\\K"), ReservedStatics.Decode("{ZY^JSKr^MTZMv["));
                    int index;
                    if (!int.TryParse(item as string, out index))
                        index = 1;
                    PresetMarkers = MarkerFinder.GetMarkers(index - 1);

                    ProjectModel project = _mainWindowModel.Project;
                    if (project != null)
                    {
                        useCustomMarker = project.UseCustomMarker;
                        presetMarkerUrl = project.MarkerUrl;
                        defaultIndex = project.MarkerId;
                    }
                }
                else
                {
                    WindowTitle = Resources.LocalizedStrings.HotspotMarkerName;
                    // Here the project's MarkerId wins, and the same stored setting is read only
                    // when MarkerId is 0. For example, MarkerId 4 gives GetMarkers(3).
                    int index = _mainWindowModel.Project.MarkerId;
                    if (index == 0)
                    {
                        object item = XmlSettingsProgram.GetValueParameter(ReservedStatics.Decode("oMPUZ\\K"), ReservedStatics.Decode("{ZY^JSKr^MTZMv["));
                        if (!int.TryParse(item as string, out index))
                            index = 1;
                    }
                    PresetMarkers = MarkerFinder.GetMarkers(index - 1);
                    // Only an ActiveObjectHotSpot supplies values. For any other active object the
                    // defaults stay: not custom, index 0 and an empty path.
                    var selectedActiveItem = _mainWindowModel.PropertyDialogModel.ActiveObject as VideoEditor.Model.ActiveObjectModel.ActiveObjectHotSpot;
                    if (selectedActiveItem != null)
                    {
                        useCustomMarker = selectedActiveItem.UseCustomMarker;
                        presetMarkerUrl = selectedActiveItem.MarkerUrl;
                        defaultIndex = selectedActiveItem.MarkerId;
                    }
                }

                if (string.IsNullOrEmpty(presetMarkerUrl))
                    presetMarkerUrl = string.Empty;
                // Each of these setters runs UpdateSource only when its value changes. The
                // explicit UpdateSource below covers the case where none of them changed, such as
                // reopening with the same values.
                UseCustomMarker = useCustomMarker;
                SelectedIndex = defaultIndex;
                MarkerPath = presetMarkerUrl;
                UpdateSource();
                OnPropertyChanged(() => MainWindowModel);
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value) return;
                _selectedIndex = value;
                UpdateSource();
                OnPropertyChanged(() => SelectedIndex);
            }
        }

        public string WindowTitle
        {
            get { return _windowTitle; }
            private set
            {
                if (_windowTitle == value) return;
                _windowTitle = value;
                OnPropertyChanged(() => WindowTitle);
            }
        }

        public bool UseCustomMarker
        {
            get { return _useCustomMarker; }
            set
            {
                if (_useCustomMarker == value) return;
                _useCustomMarker = value;
                UpdateSource();
                OnPropertyChanged(() => UseCustomMarker);
            }
        }

        public string SelectedMarkerUri
        {
            get { return _selectedMarkerUri; }
            set
            {
                if (_selectedMarkerUri == value) return;
                // The old value is kept so it can be restored when new Uri throws, for example on
                // a relative or malformed path; in that case PropertyChanged is not raised. A null
                // or empty value is stored without touching MarkerImageUri or raising
                // PropertyChanged.
                string prevMarkerUri = _selectedMarkerUri;
                _selectedMarkerUri = value;

                if (!string.IsNullOrEmpty(_selectedMarkerUri))
                {
                    try
                    {
                        MarkerImageUri = new Uri(_selectedMarkerUri);
                        OnPropertyChanged(() => SelectedMarkerUri);
                    }
                    catch (Exception)
                    {
                        _selectedMarkerUri = prevMarkerUri;
                    }
                }
            }
        }

        public BitmapSource MarkerImageSource
        {
            get { return _markerImageSource; }
            set
            {
                if (_markerImageSource == value) return;
                _markerImageSource = value;
                OnPropertyChanged(() => MarkerImageSource);
            }
        }

        public string MarkerPath
        {
            get { return _markerPath; }
            set
            {
                if (_markerPath == value) return;
                // Removes every occurrence of the string that ReservedStatics.Decode returns. The
                // early-return check compares the raw value, not this stripped result.
                _markerPath = string.IsNullOrEmpty(value) ? string.Empty : value.Replace(ReservedStatics.Decode("\u001F"), string.Empty);
                UpdateSource();
                OnPropertyChanged(() => MarkerPath);
            }
        }

        /// <summary>
        /// Clearing MarkerImageUri first releases the current gif, so the path is loaded again even
        /// when it equals the current Uri. If new Uri rejects the path, the error is logged and no
        /// image is shown.
        /// </summary>
        public RelayCommand PreviewMarker
        {
            get
            {
                return new RelayCommand(parameter =>
                {
                    MarkerImageUri = null;
                    try
                    {
                        MarkerImageUri = new Uri(MarkerPath);
                    }
                    catch (Exception ex)
                    {
                        VideoEditorLog.WriteException(ex);
                    }
                });
            }
        }

        public Uri MarkerImageUri
        {
            get { return _markerImageUri; }
            set
            {
                // Uri's == compares by value, so an equal Uri built from the same string does not
                // reload the gif.
                if (_markerImageUri == value)
                    return;

                // The old gif's handlers are detached before it is dropped, so a late BadUri from
                // it cannot reset the Uri.
                if (_markerImageUri != null)
                {
                    _gif.BadUri -= GifBadUri;
                    _gif.FrameChanged -= GifFrameChanged;
                    _gif.Source = null;
                    _gif = null;   
                }
                _markerImageUri = value;
                if (_markerImageUri != null)
                {
                    _gif = new AnimatedGif();
                    _gif.BadUri += GifBadUri;
                    _gif.FrameChanged += GifFrameChanged;
                    _gif.Source = _markerImageUri;
                    // Remembers the Uri once its gif is loaded (a bad one has already been put back
                    // by GifBadUri), so GifBadUri can go back to the last good Uri.
                    _prevMarkerImageUri = _markerImageUri;
                }
                OnPropertyChanged(() => MarkerImageUri);
            }
        }

        #endregion

        /// <summary>
        /// Setting MarkerImageUri to null releases the gif and its handlers before the window
        /// closes. Both save commands reuse this command through Execute.
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand(parameter =>
                {
                    MarkerImageUri = null;
                    SelectMarkerWindow.Close();
                });
            }
        }

        public RelayCommand SaveAndCloseProjectCommand
        {
            get
            {
                return new RelayCommand(parameter =>
                {
                    // Without a project nothing is saved and the window stays open.
                    ProjectModel project = MainWindowModel.Project;
                    if (project == null)
                        return;
                    project.MarkerId = SelectedIndex;
                    project.UseCustomMarker = UseCustomMarker;
                    project.MarkerUrl = MarkerPath;
                    CloseCommand.Execute(parameter);
                });
            }
        }


        public RelayCommand SaveAndCloseHotspotCommand
        {
            get
            {
                return new RelayCommand(parameter =>
                {
                    var selectedActiveItem = MainWindowModel.PropertyDialogModel.ActiveObject as VideoEditor.Model.ActiveObjectModel.ActiveObjectHotSpot;
                    // If the active object is not a hotspot, nothing is saved and the window stays
                    // open.
                    if (selectedActiveItem == null)
                        return;

                    selectedActiveItem.MarkerId = SelectedIndex;
                    selectedActiveItem.UseCustomMarker = UseCustomMarker;
                    selectedActiveItem.MarkerUrl = MarkerPath;
                    CloseCommand.Execute(parameter);
                });
            }
        }




        /// <summary>
        /// Resolution order is: the custom MarkerPath when UseCustomMarker is set; otherwise the
        /// preset at SelectedIndex if it lies in 1..Count-1; otherwise the fallback below for index
        /// 0. A negative index or one at or above Count leaves SelectedMarkerUri unchanged; with 5
        /// presets, index 7 does nothing.
        /// </summary>
        private void UpdateSource()
        {
            if (UseCustomMarker)
            {
                SelectedMarkerUri = MarkerPath;
                return;
            }

            if (SelectedIndex < PresetMarkers.Count && SelectedIndex > 0)
            {
                SelectedMarkerUri = PresetMarkers[SelectedIndex].MarkerUri;
                return;
            }

            if (SelectedIndex == 0)
            {
                var markerUri = string.Empty;
                // For a hotspot, index 0 defers to the project's marker: its custom URL, or else
                // the preset at the project's MarkerId, so MarkerId 2 gives PresetMarkers[2].
                if (IsHotspotMarker && MainWindowModel.Project.UseCustomMarker)
                {
                    markerUri = MainWindowModel.Project.MarkerUrl;
                }
                else if (IsHotspotMarker && MainWindowModel.Project.MarkerId > 0)
                {
                    markerUri = PresetMarkers[MainWindowModel.Project.MarkerId].MarkerUri;
                }
                else
                {
                    var foundCustomHotSpotType = false;
                    // A stored value that parses to 1 selects the stored custom URI string.
                    // Anything else, whether missing, non-numeric or another number, falls through
                    // to the stored preset index.
                    object customItem = XmlSettingsProgram.GetValueParameter(ReservedStatics.Decode("oMPUZ\\K"), ReservedStatics.Decode("jLZ|JLKPRr^MTZM"));
                    if (customItem != null)
                    {
                        int type;
                        if (!int.TryParse(customItem as string, out type))
                            type = 0;

                        foundCustomHotSpotType = type == 1;
                    }

                    if (foundCustomHotSpotType)
                    {
                        object item = XmlSettingsProgram.GetValueParameter(ReservedStatics.Decode("oMPUZ\\K"), ReservedStatics.Decode("|JLKPRr^MTZMjMS"));
                        if (item != null)
                        {
                            markerUri = (string)item;
                        }
                    }
                    else
                    {
                        // Here the stored number indexes PresetMarkers as it is, whereas the
                        // MainWindowModel setter passes index - 1 to GetMarkers. A missing or
                        // unparsable value gives index 0.
                        object item = XmlSettingsProgram.GetValueParameter(ReservedStatics.Decode("oMPUZ\\K"), ReservedStatics.Decode("{ZY^JSKr^MTZMv["));
                        int index = 0;
                        if (item != null)
                            int.TryParse(item as string, out index);

                        // An out-of-range index leaves markerUri empty. SelectedMarkerUri then
                        // stores the empty string but keeps the image that is currently shown.
                        if (index < PresetMarkers.Count && index >= 0)
                        {
                            markerUri = PresetMarkers[index].MarkerUri;
                        }
                    }
                }

                SelectedMarkerUri = markerUri;
            }
        }



        /// <summary>
        /// Setting MarkerImageUri back to the previous Uri re-enters its setter, which releases the
        /// failing gif and loads that Uri instead. If the previous Uri is null, the image is simply
        /// cleared.
        /// </summary>
        private void GifBadUri(object sender, EventArgs e)
        {
            MarkerImageUri = _prevMarkerImageUri;
        }
        /// <summary>
        /// FrameChanged is marshalled onto the window's dispatcher before the bitmap is converted,
        /// because the BitmapSource is bound to the UI. The queued action reads the gif that raised
        /// the event; a gif released in the meantime has no bitmap, so nothing is shown.
        /// </summary>
        private void GifFrameChanged(object sender, EventArgs e)
        {
            var gif = (AnimatedGif)sender;
            SelectMarkerWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (gif.Bitmap == null)
                    return;
                MarkerImageSource = AnimatedGif.ConvertToBitmapSource(gif.Bitmap);
            }));
        }
    }
}
