using System;
using System.Linq;
using System.Windows;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Components.MarkupTimelineObject;
using VideoEditor.Model.ActiveObjectModel;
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

    [Fact]
    public void TimelineKeepsTheBoundsFromBeforeTheDrag()
    {
        var hotspot = new ActiveObjectHotSpot(3);
        hotspot.Markup = new TimelineContainer { ID = 3, ActiveObject = hotspot, Timeline = new MarkupTimeline { ID = 3 } };
        hotspot.Markup.Timeline.AddMarkupSection(new MarkupSectionHotSpot { StartingFrame = 20, Duration = 5 });
        hotspot.Markup.Timeline.AddMarkupSection(new MarkupSectionHotSpot { StartingFrame = 10, Duration = 10 });
        hotspot.Markup.Timeline.AddMarkupSection(new MarkupSectionHotSpot { StartingFrame = 40, Duration = 10 });
        var model = new MarkupTimelineObjectModel(new MarkupTimelineModel(null), hotspot);

        // Adjoining sections make one bar.
        Assert.Equal(new[] { 10, 40 }, model.Sections.Select(c => c.StartingFrame));
        Assert.Equal(new[] { 25, 50 }, model.Sections.Select(c => c.EndFrame));

        model.Sections[0].StartingFrame = 12;
        model.Sections[0].StartingFrame = 14;
        Assert.Equal(10, model.EditedContainer.StartingFrame);
        Assert.Equal(15, model.EditedContainer.Duration);

        var segment = new TimelineSegment { Model = new MarkupTimelineObjectModel(null, hotspot) };
        int moves = 0;
        segment.StartingFrameChanged += (s, e) => moves++;
        segment.StartingFrame = 5;
        Assert.Equal(0, segment.Model.EditedContainer.StartingFrame);
        Assert.Equal(1, moves);
        Assert.Throws<ArgumentException>(() => segment.StartingFrame = -1);
    }
}
