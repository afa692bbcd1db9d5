using System;
using System.Collections.ObjectModel;
using VideoEditor.Resources;

namespace VideoEditor.UI.Controls
{
    /// <summary>
    /// One of the preset hotspot markers. A preset whose art the program does not hold is shown
    /// by a blank placeholder; a preset with no URI stays empty.
    /// </summary>
    public sealed class MarkerFinder
    {
        /// <summary>
        /// A transparent GIF that stands in for missing marker art.
        /// </summary>
        public const string PlaceholderUri = "pack://application:,,,/VideoEditor;component/VideoEditor/Resources/Markers/blank.gif";

        public MarkerFinder(string markerUri)
        {
            Uri uri;
            MarkerUri = string.IsNullOrEmpty(markerUri) || Uri.TryCreate(markerUri, UriKind.Absolute, out uri) ? markerUri : PlaceholderUri;
        }

        public string MarkerUri { get; private set; }

        /// <summary>
        /// The preset markers in the order of their ids.
        /// </summary>
        public static ObservableCollection<MarkerFinder> GetDefaultMarkers()
        {
            var markers = new ObservableCollection<MarkerFinder>();
            foreach (var uri in TordeniaMarkers.GetMarkerUri())
                markers.Add(new MarkerFinder(uri));
            return markers;
        }

        public static ObservableCollection<MarkerFinder> GetMarkers()
        {
            return GetMarkers(0);
        }

        /// <summary>
        /// The list a marker is picked from: first the default entry, which shows the preset at
        /// defaultIndex (the first one where that is out of range), then the presets.
        /// </summary>
        public static ObservableCollection<MarkerFinder> GetMarkers(int defaultIndex)
        {
            var markers = GetDefaultMarkers();
            if (defaultIndex < 0 || defaultIndex >= markers.Count)
                defaultIndex = 0;
            markers.Insert(0, new MarkerFinder(markers[defaultIndex].MarkerUri));
            return markers;
        }
    }
}
