using System.Linq;
using VideoEditor.UI.Controls;
using Xunit;

public class PropertyDialogTests
{
    /// <summary>
    /// The marker window's list: the default entry (the preset the settings name) first, then the
    /// presets; a preset with no URI stays empty.
    /// </summary>
    [Fact]
    public void MarkerListStartsWithTheDefaultPreset()
    {
        var presets = MarkerFinder.GetDefaultMarkers();
        var markers = MarkerFinder.GetMarkers(2);

        Assert.Equal(presets.Select(m => m.MarkerUri), markers.Skip(1).Select(m => m.MarkerUri));
        Assert.Equal(presets[2].MarkerUri, markers[0].MarkerUri);
        Assert.Equal(presets[0].MarkerUri, MarkerFinder.GetMarkers(-1)[0].MarkerUri);
        Assert.Equal(string.Empty, presets[9].MarkerUri);
    }
}
