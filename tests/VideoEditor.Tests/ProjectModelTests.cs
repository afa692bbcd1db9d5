/*
 * Tests ProjectModel's saving and loading of .avsx files, each test in a fresh temp folder that
 * Dispose deletes with its contents. NewProject builds a project with one 100-frame video at 25
 * frames per second, tied to the first scenario, and AddSection gives an active object a timeline
 * container with at most one section. The round-trip test needs WPF and is skipped elsewhere
 * through WpfFact. The others check how saving splits timelines into frames and clamps scenario
 * command frames, how a missing folder or another format is refused, and how CheckProject
 * completes a new project.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using VideoEditor.Components.Markup.Types;
using VideoEditor.IO;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model.ScenarioModel;
using Xunit;

public class ProjectModelTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public ProjectModelTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The reader and writer name WPF's Color, which loads only where WPF does (not under Mono).
    /// </summary>
    [WpfFact]
    public void SaveThenLoadGivesBackTheProject()
    {
        var project = NewProject();
        var video = project.Videos[0];
        // The cast on the next line relies on ContentType choosing the type of Content, here an
        // ActiveContentLink.
        var hotspot = new ActiveObjectHotSpot(1) { Title = "Hotspot 1", ZIndex = 1, ContentType = ActiveObjectType.Link };
        var link = (ActiveContentLink)hotspot.Content;
        link.LinkValue = "http://example.org";
        link.LinkTarget = ActiveContentLinkTarget.Self;
        // StartingFrame 10 with Duration 10 gives EndFrame 20, which is checked again after
        // loading.
        var marking = new MarkupSectionHotSpot { ID = 1, StartingFrame = 10, Duration = 10 };
        marking.SetMarkupMap(new MarkupMap());
        var element = new MarkupElement { ID = 1 };
        element.AddPoints(new[] { new Point(0.1, 0.1), new Point(0.5, 0.1), new Point(0.3, 0.4) });
        marking.AddMarkupElement(element);
        AddSection(hotspot, marking);
        var sidebar = new ActiveObjectHotSpot(3) { ContentType = ActiveObjectType.Sidebar };
        ((ActiveContentSidebar)sidebar.Content).Location = ActiveContentSidebarLocation.Left;
        AddSection(sidebar, null);
        var popup = new ActiveObjectOnTime(2) { Title = "Popup 2", ZIndex = 2, ContentType = ActiveObjectType.Popup };
        var content = (ActiveContentPopup)popup.Content;
        content.Size = new Size(0.3, 0.2);
        content.Transparency = 0.5;
        content.PopupType = ActiveContentPopupType.Thought;
        AddSection(popup, new MarkupSectionOnTime { ID = 2, StartingFrame = 30, Duration = 10,
            OnTimeElement = new OnTimeElement { ActiveObject = popup, Rectangle = new Rect(0.25, 0.5, 0.3, 0.2) } });
        project.ActiveObjects.Add(hotspot);
        project.ActiveObjects.Add(sidebar);
        project.ActiveObjects.Add(popup);
        project.Scenarios[0].Commands.Add(new ScenarioCommand(project.Scenarios[0]) { Type = ScenarioCommandType.Jump, FromVideoFile = video, FromFrame = 45, ToFrame = 60 });
        string path = Path.Combine(_dir, "project.avsx");

        Assert.True(project.Save(path, true));
        var loaded = new ProjectModel();
        Assert.True(loaded.Load(path));

        Assert.Equal(project.ID, loaded.ID);
        var loadedVideo = Assert.Single(loaded.Videos);
        // Compares local paths, so the Uri only has to point to the same file after loading.
        Assert.Equal(video.Uri.LocalPath, loadedVideo.Uri.LocalPath);
        Assert.Equal(100, loadedVideo.DurationFrames);
        var loadedHotspot = (ActiveObjectHotSpot)loaded.ActiveObjects.Single(a => a.ID == 1);
        Assert.Equal("Hotspot 1", loadedHotspot.Title);
        Assert.Equal(ActiveContentLinkTarget.Self, ((ActiveContentLink)loadedHotspot.Content).LinkTarget);
        var loadedMarking = (MarkupSectionHotSpot)Assert.Single(loadedHotspot.Markup.Timeline.Sections);
        Assert.Equal(new[] { 10, 20 }, new[] { loadedMarking.StartingFrame, loadedMarking.EndFrame });
        Assert.Equal(element.Points, Assert.Single(loadedMarking.MarkupElements).Points);
        Assert.Equal(ActiveContentSidebarLocation.Left, ((ActiveContentSidebar)loaded.ActiveObjects.Single(a => a.ID == 3).Content).Location);
        var loadedPopup = Assert.Single(loaded.ActiveObjects.OfType<ActiveObjectOnTime>());
        Assert.Equal(2, loadedPopup.ZIndex);
        var loadedContent = (ActiveContentPopup)loadedPopup.Content;
        Assert.Equal(content.Transparency, loadedContent.Transparency);
        Assert.Equal(ActiveContentPopupType.Thought, loadedContent.PopupType);
        var loadedItem = (MarkupSectionOnTime)Assert.Single(loadedPopup.Markup.Timeline.Sections);
        Assert.Equal(new Rect(0.25, 0.5, 0.3, 0.2), loadedItem.OnTimeElement.Rectangle);
        var command = Assert.Single(Assert.Single(loaded.Scenarios).Commands);
        Assert.Equal(new[] { 45, 60 }, new[] { command.FromFrame, command.ToFrame });
        // Loading links the command to the very VideoFile in loaded.Videos.
        Assert.Same(loadedVideo, command.FromVideoFile);
        // A freshly loaded project does not count as changed.
        Assert.False(loaded.IsChanged);
    }

    [Fact]
    public void SaveSplitsTimelinesIntoFramesAndClampsScenarioCommands()
    {
        var project = NewProject();
        var hotspot = new ActiveObjectHotSpot(1);
        // Hotspot section 10 to 30 and on-time section 20 to 40 overlap from 20 to 30.
        AddSection(hotspot, new MarkupSectionHotSpot { ID = 1, StartingFrame = 10, Duration = 20 });
        var onTime = new ActiveObjectOnTime(2);
        AddSection(onTime, new MarkupSectionOnTime { ID = 2, StartingFrame = 20, Duration = 20 });
        project.ActiveObjects.Add(hotspot);
        project.ActiveObjects.Add(onTime);
        var command = new ScenarioCommand(project.Scenarios[0]) { FromVideoFile = project.Videos[0], FromFrame = 150, ToFrame = -5 };
        project.Scenarios[0].Commands.Add(command);

        // A missing folder stops the save before the project is touched.
        Assert.False(project.Save(Path.Combine(_dir, "missing", "project.avsx"), true));
        Assert.Empty(project.Videos[0].Frames);
        Assert.Equal(150, command.FromFrame);

        project.Save(Path.Combine(_dir, "project.avsx"), true);

        var frames = project.Videos[0].Frames.OrderBy(f => f.Start).ToList();
        // Frame starts 10, 20, 30 plus the last frame's end 40: frames 10-20 (hotspot), 20-30
        // (both) and 30-40 (on-time), hence the section counts 1, 2, 1.
        Assert.Equal(new[] { 10, 20, 30, 40 }, frames.Select(f => f.Start).Concat(new[] { frames.Last().End }));
        Assert.Equal(new[] { 1, 2, 1 }, frames.Select(f => f.Sections.Count));
        // FromFrame 150 lies past the 100-frame video and becomes 99, its last frame; ToFrame -5
        // becomes 0.
        Assert.Equal(new[] { 99, 0 }, new[] { command.FromFrame, command.ToFrame });
    }

    [Fact]
    public void WriteEndsEachSectionsFramesAtItsBounds()
    {
        // A section inside a longer frame, then one that ends inside a frame starting after it.
        Assert.Equal("10-20:1 20-30:1,2 30-50:1", WrittenFrames(new ActiveObjectHotSpot(1), 10, 50, new ActiveObjectHotSpot(2), 20, 30));
        // Sections 40-60 and 10-50 give boundaries 10, 40, 50, 60: 10-40 holds only section 2,
        // 40-50 both, 50-60 only section 1.
        Assert.Equal("10-40:2 40-50:1,2 50-60:1", WrittenFrames(new ActiveObjectHotSpot(1), 40, 60, new ActiveObjectHotSpot(2), 10, 50));
        // The on-time pass splits the hotspot frames the same way.
        Assert.Equal("10-20:1 20-30:1,2 30-50:1", WrittenFrames(new ActiveObjectHotSpot(1), 10, 50, new ActiveObjectOnTime(2), 20, 30));
        Assert.Equal("10-40:2 40-50:1,2 50-60:1", WrittenFrames(new ActiveObjectHotSpot(1), 40, 60, new ActiveObjectOnTime(2), 10, 50));
    }

    [Fact]
    public void LoadRefusesMissingFilesAndOtherFormats()
    {
        string path = Path.Combine(_dir, "project.avsx");
        // The file's version does not match the Format404 the project is set to, so its load must
        // fail even though the file parses.
        File.WriteAllText(path, "<avsx version=\"4.1\" projectId=\"x\" objectMarkerId=\"0\"><scenarios><s id=\"1\" title=\"s\" startFrame=\"0\" /></scenarios></avsx>");
        var project = new ProjectModel { AvsFormat = AvsFormat.Format404 };

        Assert.False(project.Load(Path.Combine(_dir, "missing.avsx")));
        Assert.False(project.Load(path));
        // A refused load leaves the new project's LocalFile, ID and scenarios untouched.
        Assert.Null(project.LocalFile);
        Assert.Null(project.ID);
        Assert.Empty(project.Scenarios);
    }

    [Fact]
    public void CheckProjectCompletesANewProjectWithoutMarkingItChanged()
    {
        var project = new ProjectModel();
        project.CheckProject();
        string id = project.ID;
        // A second call keeps the ID the first call gave.
        project.CheckProject();

        Assert.False(string.IsNullOrEmpty(id));
        Assert.Equal(id, project.ID);
        Assert.Same(Assert.Single(project.Scenarios), project.Scenarios.SelectedItem);
        Assert.False(project.IsChanged);
        // Only a change made after CheckProject sets IsChanged.
        project.Videos.Add(new VideoFile(project.VideoFileId));
        Assert.True(project.IsChanged);
    }

    private ProjectModel NewProject()
    {
        var project = new ProjectModel();
        project.CheckProject();
        // With 100 frames the last frame is 99, the bound that saving clamps scenario commands to.
        var video = new VideoFile(1) { Uri = new Uri(Path.Combine(_dir, "clip.flv")), FrameRate = 25, DurationFrames = 100 };
        project.Videos.Add(video);
        project.Videos.SelectedItem = video;
        project.Scenarios[0].VideoFile = video;
        return project;
    }

    /// <summary>
    /// Writes a project with the two objects, each with one section from its start to its end,
    /// and gives its frames as "start-end:section IDs".
    /// </summary>
    private string WrittenFrames(ActiveObject first, int firstStart, int firstEnd, ActiveObject second, int secondStart, int secondEnd)
    {
        var project = NewProject();
        // Each tuple gives one object with its section bounds; deconstruction names its three
        // parts.
        foreach (var (activeObject, start, end) in new[] { (first, firstStart, firstEnd), (second, secondStart, secondEnd) })
        {
            // The section's type follows the object's type, so the hotspot pass and the on-time
            // pass both take part.
            MarkupSection section = activeObject is ActiveObjectHotSpot ? new MarkupSectionHotSpot() : new MarkupSectionOnTime();
            section.ID = activeObject.ID;
            section.StartingFrame = start;
            // Duration is end minus start, so the section runs from start to end; for 10 and 50
            // that is 40 frames.
            section.Duration = end - start;
            AddSection(activeObject, section);
            project.ActiveObjects.Add(activeObject);
        }

        // The frames are split before the document is built (which names WPF's Color).
        AvsWriter.Write(project, Path.Combine(_dir, "project.avsx"));
        // Frames and section IDs are sorted so the text does not depend on the order the writer
        // made them in.
        return string.Join(" ", project.Videos[0].Frames.OrderBy(f => f.Start)
            .Select(f => f.Start + "-" + f.End + ":" + string.Join(",", f.Sections.Select(s => s.ID).OrderBy(id => id))));
    }

    private static void AddSection(ActiveObject activeObject, MarkupSection section)
    {
        // Each call replaces the object's Markup, so an object holds one section at most; the
        // container and timeline take the object's ID.
        activeObject.Markup = new TimelineContainer { ID = activeObject.ID, ActiveObject = activeObject, Timeline = new MarkupTimeline { ID = activeObject.ID } };
        if (section != null)
        {
            activeObject.Markup.Timeline.Sections.Add(section);
        }
    }
}

/// <summary>
/// A fact that runs only where WPF's PresentationCore loads.
/// </summary>
public sealed class WpfFactAttribute : FactAttribute
{
    public WpfFactAttribute()
    {
        // Type.GetType gives null when the type cannot be found, so Skip is set and xUnit reports
        // the test as skipped instead of failing.
        if (Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
        {
            Skip = "PresentationCore (WPF) does not load here";
        }
    }
}
