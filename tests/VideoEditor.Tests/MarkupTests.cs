using System.Linq;
using System.Windows;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Components.Markup.Types;
using Xunit;

/// <summary>
/// The markup's data under the drawing and the timeline (the Canvy and the commands over
/// MainWindowModel need WPF).
/// </summary>
public class MarkupTests
{
    [Fact]
    public void DrawnMarkupTakesTheIdOfTheHotspotMadeFromIt()
    {
        // As CreateMarkupCommand keeps a shape drawn at frame 40 on a 320x240 canvy.
        var data = new MarkupDataModel { FrameNumber = 40 };
        var section = data.CreateCurrentMarkup();
        var element = new MarkupElement { ID = section.ID, MarkupMap = section.MarkupMap };
        var vertices = new[] { new Point(80, 60), new Point(240, 60), new Point(240, 180), new Point(80, 180) };
        element.AddPoints(vertices, new Size(320, 240));
        section.AddMarkupElement(element);

        Assert.Equal(new Rect(80, 60, 160, 120), vertices.BoundingRectangle());
        Assert.Equal(new Rect(0.25, 0.25, 0.5, 0.5), element.BoundingRectangle);
        Assert.Same(section, data.GetSection(-1));

        // AddSingleActiveObjectCommand gives the timeline container the new hotspot's ID.
        section.MarkupTimeline.TimelineContainer.ID = 7;
        Assert.Same(section, data.GetSection(7));
        Assert.Equal(7, data.GetCompositeHotspot().MarkupElements.Single().ID);
    }

    [Fact]
    public void MarkupEditedAtAFrameGetsASectionOfItsOwn()
    {
        var data = new MarkupDataModel { FrameNumber = 15 };
        var timeline = new MarkupTimeline { ID = 2 };
        data.AddMarkupTimeline(timeline);
        timeline.AddMarkupSection(new MarkupSectionHotSpot { StartingFrame = 10, Duration = 20 });

        var edited = data.SplitSection(data.GetSection(2));

        Assert.Equal(new[] { 10, 15, 16 }, timeline.Sections.Select(s => s.StartingFrame));
        Assert.Equal(new[] { 15, 16, 30 }, timeline.Sections.Select(s => s.EndFrame));
        Assert.Same(edited, timeline.Sections[1]);
        Assert.Same(edited, data.SplitSection(edited));
    }
}
