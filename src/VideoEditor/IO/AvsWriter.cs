/*
 * Saves a project model as a 4.1 avsx XML document. Write first checks that the target directory
 * exists. It then rebuilds the selected video's frame list from the markup timelines of hotspot
 * and on-time active objects (FillMarkup) and clamps every scenario command's frame range to its
 * video's length (CheckProject). Only after that does it serialise through Write410. Both
 * preparation steps change the project in place, so they take effect even when the format is not
 * supported and nothing is written. Write410 builds three sections (active objects, scenarios and
 * videos) under one root element and saves them to the path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using VideoEditor.Common;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Model;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model.ScenarioModel;

namespace VideoEditor.IO
{
    /// <summary>
    /// represents an AVS writer
    /// </summary>
    public class AvsWriter
    {
        /// <summary>
        /// attempts to write project into path given
        /// </summary>
        /// <param name="project"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Write(VideoEditor.Model.ProjectModel project, string path)
        {
            //fill markup frame collection
            string dirname = Path.GetDirectoryName(path);
            // A bare file name gives an empty directory name, and a missing directory is rejected
            // here before the project is modified, so no markup is rebuilt for a save that cannot
            // happen.
            if (string.IsNullOrEmpty(dirname) || !Directory.Exists(dirname))
            {
                return false;
            }
            // FillMarkup must run before Write410 because the videos section reads the frames it
            // rebuilds. Exceptions raised here or in CheckProject are outside the try below and
            // reach the caller instead of becoming false.
            FillMarkup(project);
            
            //check avs project for errors, trim commands ranges if necessary
            CheckProject(project);
            // save file in the correct avs format
            switch (project.AvsFormat)
            {
                // Only the 4.10 format has a writer; any other AvsFormat value returns false after
                // FillMarkup and CheckProject have already changed the project.
                case AvsFormat.Format410:
                    // Failures while building or saving the XML are logged and turned into a false
                    // result. These include a content object whose runtime type does not match its
                    // Kind or ContentType, a null string handed to XAttribute, or an I/O error
                    // from Save.
                    try
                    {
                        return Write410(project, path);
                    }
                    catch (Exception ex)
                    {
                        Log.VideoEditorLog.WriteException(ex);
                        return false;
                    }
                default:
                    return false;
            }
        }
        /// <summary>
        /// Clamps each command's FromFrame and ToFrame into the range 0 to DurationFrames-1 of the
        /// video each one refers to, changing the commands in place. For example, with a 100-frame
        /// video a FromFrame of -5 becomes 0 and a ToFrame of 120 becomes 99. The negative check
        /// runs before the upper check for each value.
        /// </summary>
        private static void CheckProject(VideoEditor.Model.ProjectModel project)
        {
            //check commands length is in valid frame ranges
            foreach (var scenario in project.Scenarios)
            {
                foreach (var cmd in scenario.Commands)
                {
                    if (cmd.FromFrame < 0)
                    {
                        cmd.FromFrame = 0;
                    }
                    if (cmd.ToFrame < 0)
                    {
                        cmd.ToFrame = 0;
                    }
                    if (cmd.FromFrame >= cmd.FromVideoFile.DurationFrames)
                    {
                        cmd.FromFrame = cmd.FromVideoFile.DurationFrames-1;
                    }
                    // A command with no target video stays in its source video, so its ToFrame is
                    // bounded by the source length; Write410 writes the same fallback as
                    // toVideoId.
                    var toVideoFile = cmd.ToVideoFile ?? cmd.FromVideoFile;
                    if (cmd.ToFrame >= toVideoFile.DurationFrames)
                    {
                        cmd.ToFrame = toVideoFile.DurationFrames-1;
                    }
                }
            }
        }
        /// <summary>
        /// attempts to write format 4.10
        /// </summary>
        /// <param name="project"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Write410(VideoEditor.Model.ProjectModel project, string path)
        {
            #region active objects section

            // Active objects are written in ascending ID order whatever their order in the
            // project, so repeated saves of the same project give the same element order.
            var activeObjects = new XElement("activeObjects");
            foreach (var activeObj in project.ActiveObjects.OrderBy(a => a.ID))
            {
                XElement elActiveObject = null; //active object element
                // Hotspot objects get a wrapping hotspot element with their content as a child.
                // On-time objects are written as the content element itself, carrying id and
                // title. Any other kind is left out of the file.
                switch (activeObj.Kind)
                {
                    case ActiveObjectKind.HotSpot:
                        {
                            // The cast relies on Kind matching the runtime type; a mismatch throws
                            // and Write returns false.
                            var ahs = (ActiveObjectHotSpot)activeObj;
                            XElement content = null;
                            // ContentType chooses the concrete class Content is cast to. An
                            // unhandled type leaves content null, and the hotspot is still
                            // written, only without a child element.
                            switch (ahs.ContentType)
                            {
                                case ActiveObjectType.Image:
                                    {
                                        var contentObj = (ActiveContentImage)ahs.Content;
                                        // The image carries its own zindex, the same value as on
                                        // the wrapping hotspot element, and the Content text
                                        // becomes the element's inner text.
                                        content = new XElement("image",
                                            new XAttribute("showType", contentObj.EnableBehavior.ToAvsx()),
                                            new XAttribute("x", contentObj.Position.X.ToAvsx()),
                                            new XAttribute("y", contentObj.Position.Y.ToAvsx()),
                                            new XAttribute("width", contentObj.Size.Width.ToAvsx()),
                                            new XAttribute("height", contentObj.Size.Height.ToAvsx()),
                                            new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                            new XAttribute("displayTime", contentObj.DisplayFrames),
                                            new XAttribute("zindex", ahs.ZIndex),
                                            new XAttribute("url", contentObj.Url),
                                            new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                case ActiveObjectType.Link:
                                    {
                                        var contentObj = (ActiveContentLink)ahs.Content;
                                        // A link hotspot writes only its target settings: no
                                        // position, size, display time, close button or zindex of
                                        // its own.
                                        content = new XElement("link",
                                            new XAttribute("linkValue", contentObj.LinkValue),
                                            new XAttribute("linkType", contentObj.LinkType.ToAvsx()),
                                            new XAttribute("urlTarget", contentObj.LinkTarget.ToAvsx())
                                        );
                                        break;
                                    }
                                case ActiveObjectType.Popup:
                                    {
                                        var contentObj = (ActiveContentPopup)ahs.Content;
                                        // startX and startY come from Anchor, which is separate
                                        // from the x and y Position of the popup box itself.
                                        content = new XElement("popup",
                                              new XAttribute("showType", contentObj.EnableBehavior.ToAvsx()),
                                              new XAttribute("type", contentObj.PopupType.ToAvsx()),
                                              new XAttribute("x", contentObj.Position.X.ToAvsx()),
                                              new XAttribute("y", contentObj.Position.Y.ToAvsx()),
                                              new XAttribute("width", contentObj.Size.Width.ToAvsx()),
                                              new XAttribute("height", contentObj.Size.Height.ToAvsx()),
                                              new XAttribute("startX", contentObj.Anchor.X.ToAvsx()),
                                              new XAttribute("startY", contentObj.Anchor.Y.ToAvsx()),
                                              new XAttribute("color", contentObj.Background.ToAvsx()),
                                              new XAttribute("textColor", contentObj.Foreground.ToAvsx()),
                                              new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                              new XAttribute("opacity", contentObj.Transparency.ToAvsx()),
                                              new XAttribute("displayTime", contentObj.DisplayFrames),
                                              new XAttribute("zindex", ahs.ZIndex),
                                              new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                case ActiveObjectType.Sidebar:
                                    {
                                        var contentObj = (ActiveContentSidebar)ahs.Content;
                                        // sideButton is written as the negation of
                                        // HideSidebarButton, so true in the file means the button
                                        // is shown.
                                        content = new XElement("sidebar",
                                            new XAttribute("showType", contentObj.EnableBehavior.ToAvsx()),
                                            new XAttribute("size", contentObj.Size.ToAvsx()),
                                            new XAttribute("location", contentObj.Location.ToAvsx()),
                                            new XAttribute("color", contentObj.Background.ToAvsx()),
                                            new XAttribute("textColor", contentObj.Foreground.ToAvsx()),
                                            new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                            new XAttribute("sideButton", (!contentObj.HideSidebarButton).ToAvsx()),
                                            new XAttribute("opacity", contentObj.Transparency.ToAvsx()),
                                            new XAttribute("displayTime", contentObj.DisplayFrames),
                                            new XAttribute("zindex", ahs.ZIndex),
                                            new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                default:
                                    {
                                        //invalid type
                                        break;
                                    }
                            }
                            // The wrapper is built after the switch so it exists even when content
                            // is null; its id, title, flags and marker fields belong to the
                            // object, not to the content.
                            elActiveObject = new XElement("hotspot",
                                new XAttribute("id", ahs.ID),
                                new XAttribute("title", ahs.Title),
                                new XAttribute("hiddenObject", ahs.IsHiddenObject.ToAvsx()),
                                new XAttribute("locked", ahs.IsBlocked.ToAvsx()),
                                new XAttribute("hideTooltip", ahs.HideTooltip.ToAvsx()),
                                new XAttribute("markerId", ahs.MarkerId),
                                new XAttribute("markerUrl", ahs.MarkerUrl),
                                new XAttribute("zindex", ahs.ZIndex));
                            if (content != null) elActiveObject.Add(content);
                            break;
                        }
                    case ActiveObjectKind.OnTime:
                        {
                            // As for hotspots, the cast relies on Kind matching the runtime type.
                            var aot = (ActiveObjectOnTime)activeObj;
                            XElement content = null;
                            switch (aot.ContentType)
                            {
                                case ActiveObjectType.Image:
                                    {
                                        var contentObj = (ActiveContentImage)aot.Content;
                                        // Unlike the hotspot image, the on-time image has no
                                        // position, showType or displayTime. It holds link
                                        // settings directly and carries the object's id and title
                                        // itself, as there is no wrapper.
                                        content = new XElement("image",
                                            new XAttribute("id", aot.ID),
                                            new XAttribute("title", aot.Title),
                                            new XAttribute("width", contentObj.Size.Width.ToAvsx()),
                                            new XAttribute("height", contentObj.Size.Height.ToAvsx()),
                                            new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                            new XAttribute("linkType", contentObj.LinkType.ToAvsx()),
                                            new XAttribute("linkValue", contentObj.LinkValue),
                                            new XAttribute("urlTarget", contentObj.LinkTarget.ToAvsx()),
                                            new XAttribute("zindex", aot.ZIndex),
                                            new XAttribute("url", contentObj.Url),
                                            new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                // There is no Link case in this switch, so an on-time object with
                                // Link content falls to the default like any unhandled type and is
                                // not written at all.
                                case ActiveObjectType.Popup:
                                    {
                                        var contentObj = (ActiveContentPopup)aot.Content;
                                        content = new XElement("popup",
                                              new XAttribute("id", aot.ID),
                                              new XAttribute("title", aot.Title),
                                              new XAttribute("type", contentObj.PopupType.ToAvsx()),
                                              new XAttribute("width", contentObj.Size.Width.ToAvsx()),
                                              new XAttribute("height", contentObj.Size.Height.ToAvsx()),
                                              new XAttribute("startX", contentObj.Anchor.X.ToAvsx()),
                                              new XAttribute("startY", contentObj.Anchor.Y.ToAvsx()),
                                              new XAttribute("color", contentObj.Background.ToAvsx()),
                                              new XAttribute("textColor", contentObj.Foreground.ToAvsx()),
                                              new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                              new XAttribute("opacity", contentObj.Transparency.ToAvsx()),
                                              new XAttribute("linkType", contentObj.LinkType.ToAvsx()),
                                              new XAttribute("linkValue", contentObj.LinkValue),
                                              new XAttribute("urlTarget", contentObj.LinkTarget.ToAvsx()),
                                              new XAttribute("zindex", aot.ZIndex),
                                              new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                case ActiveObjectType.Sidebar:
                                    {
                                        var contentObj = (ActiveContentSidebar)aot.Content;
                                        content = new XElement("sidebar",
                                            new XAttribute("id", aot.ID),
                                            new XAttribute("title", aot.Title),
                                            new XAttribute("size", contentObj.Size.ToAvsx()),
                                            new XAttribute("location", contentObj.Location.ToAvsx()),
                                            new XAttribute("color", contentObj.Background.ToAvsx()),
                                            new XAttribute("textColor", contentObj.Foreground.ToAvsx()),
                                            new XAttribute("closeButton", contentObj.CloseButton.ToAvsx()),
                                            new XAttribute("sideButton", (!contentObj.HideSidebarButton).ToAvsx()),
                                            new XAttribute("opacity", contentObj.Transparency.ToAvsx()),
                                            new XAttribute("linkType", contentObj.LinkType.ToAvsx()),
                                            new XAttribute("linkValue", contentObj.LinkValue),
                                            new XAttribute("urlTarget", contentObj.LinkTarget.ToAvsx()),
                                            new XAttribute("zindex", aot.ZIndex),
                                            new XText(contentObj.Content)
                                        );
                                        break;
                                    }
                                default:
                                    {
                                        //invalid type
                                        break;
                                    }
                            }
                            // The locked flag goes on the content element here, while hotspots put
                            // it on their wrapper. A null content means the on-time object is
                            // dropped from the file entirely.
                            if (content != null)
                            {
                                content.Add(new XAttribute("locked", aot.IsBlocked.ToAvsx()));
                                activeObjects.Add(content);
                            }
                            break;
                        }
                    default:
                        {
                            //unknown type? skip
                            break;
                        }
                }
                // Only the hotspot branch sets this; on-time objects were already added inside
                // their case, so they are not added twice.
                if (elActiveObject != null) activeObjects.Add(elActiveObject);
            }
            #endregion active objects section

            #region scenarios section
            // Scenarios keep the project's order; only the commands inside each scenario are
            // sorted.
            var scenarios = new XElement("scenarios");
            foreach (var scenario in project.Scenarios)
            {
                // Commands are sorted by FromFrame, which CheckProject has already clamped.
                // toVideoId repeats the source video ID when no target video is set, and targetId
                // holds the ID of the scenario the command points to.
                var eScenario = new XElement("s",
                                    new XAttribute("id", scenario.ID),
                                    new XAttribute("title", scenario.Title),
                                    new XAttribute("startVideoId", scenario.VideoFile.ID),
                                    new XAttribute("startFrame", scenario.Frame),
                                    scenario.Commands.OrderBy(cmd => cmd.FromFrame).Select(
                                    cmd => new XElement("cmd",
                                                        new XAttribute("type", cmd.Type.ToAvsx()),
                                                        new XAttribute("fromVideoId", cmd.FromVideoFile.ID),
                                                        new XAttribute("toVideoId", (cmd.ToVideoFile == null ? cmd.FromVideoFile.ID : cmd.ToVideoFile.ID)),
                                                        new XAttribute("fromFrame", cmd.FromFrame),
                                                        new XAttribute("toFrame", cmd.ToFrame),
                                                        new XAttribute("delay", cmd.Delay),
                                                        new XAttribute("targetId", cmd.Scenario.ID)
                                                        )));
                scenarios.Add(eScenario);
            }
            #endregion scenarios section

            #region video section
            // A video in the same directory as the output file is written by file name only.
            // Saving to C:\out\p.avsx, C:\out\a.mp4 becomes a.mp4, while D:\v\b.mp4 keeps its full
            // local path; directories differing only in letter case count as different. Frames are
            // written by Start, each with its hotspot markings (by ID, one points element per
            // markup element) and on-time items (by ID, with the rectangle's top-left).
            var videosEl = new XElement("videos",
                                        project.Videos.Select(v => new { v, url = (Path.GetDirectoryName(v.Uri.LocalPath) == Path.GetDirectoryName(path)) ? Path.GetFileName(v.Uri.LocalPath) : v.Uri.LocalPath })
                                               .OrderBy(a => a.v.ID).Select(a =>
                                            new XElement("v",
                                                  new XAttribute("id", a.v.ID),
                                                  new XAttribute("url", a.url),
                                                  new XAttribute("frames", a.v.DurationFrames),
                                                  new XAttribute("fps", a.v.FrameRate),
                                                  new XAttribute("width", a.v.Size.Width),
                                                  new XAttribute("height", a.v.Size.Height),
                                                  a.v.Frames.OrderBy(f => f.Start).Select(f =>
                                                      new XElement("f",
                                                          new XAttribute("index", f.Start),
                                                          new XAttribute("length", f.Duration),
                                                          f.Sections.OfType<MarkupSectionHotSpot>().OrderBy(marking => marking.ID).Select(
                                                              marking =>
                                                              new XElement("marking",
                                                                  new XAttribute("refId", marking.ID),
                                                                  marking.MarkupMap.MarkupElements.Select(
                                                                      element =>
                                                                      new XElement("points",
                                                                          element.Points.ToAvsx())))),
                                                      f.Sections.OfType<MarkupSectionOnTime>().Select(item => new { item, location = item.OnTimeElement.Rectangle.Location })
                                                      .OrderBy(e => e.item.ID).Select(i => new XElement("item",
                                                          new XAttribute("refId", i.item.ID),
                                                          new XAttribute("x", i.location.X.ToAvsx()),
                                                          new XAttribute("y", i.location.Y.ToAvsx()))
                                                      )
                                                  )))));
            #endregion video section

            // firstPlayVideoId comes from the selected video, so saving with none selected throws
            // here and Write returns false. A null Author, Description, MarkerId or MarkerUrl
            // fails the save the same way, because XAttribute rejects null values.
            var document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                new XElement("avsx",
                    new XAttribute("version", "4.1"),
                    new XAttribute("author", project.Author),
                    new XAttribute("description", project.Description),
                    new XAttribute("projectId", project.ID),
                    new XAttribute("firstPlayVideoId", project.Videos.SelectedItem.ID),
					new XAttribute("objectMarkerId",project.MarkerId),
					new XAttribute("objectMarkerUrl",project.MarkerUrl),
                    activeObjects,
                    scenarios,
                    videosEl));

            // The file at path is replaced if it already exists; true is returned only after the
            // save completes.
            document.Save(path);
            return true;
        }
        /// <summary>
        /// Rebuilds the selected video's frame list from scratch. Each frame is a span whose
        /// Sections list names the markup sections active over it. Every hotspot section and then
        /// every on-time section is merged in by splitting frames it partly covers, adding itself
        /// to frames it fully covers, and filling uncovered spans with new frames holding only that
        /// section. Only the selected video is changed; with none selected, nothing is done.
        /// </summary>
        private static void FillMarkup(VideoEditor.Model.ProjectModel project)
        {
            VideoFile selectedVideo = project.Videos.SelectedItem;
            if (selectedVideo == null) return;
			foreach (Model.Frame frame in selectedVideo.Frames)
			{
				// Each old frame's Sections is emptied as well as the frame list, so no earlier
				// markup state survives into the rebuild.
				frame.Sections.Clear();
			}
            selectedVideo.Frames.Clear();

            #region hotspot markups
            // Only hotspot objects with at least one section take part, and their timelines are
            // merged in project order.
            var allHotspotTimelines = (from a in project.ActiveObjects
                                       where a.Kind == ActiveObjectKind.HotSpot &&
                                       a.Markup.Timeline.Sections.Count > 0
                                       select a.Markup.Timeline
                                        ).ToList();
            // One scratch list serves every section of both passes and is cleared for each. New
            // frames join the video only after a section is finished, so the Where lookups for a
            // section never see frames that same section created.
            var newFrames = new List<VideoEditor.Model.Frame>();
            foreach (var timeline in allHotspotTimelines)
            {
                // The foreach casts every section to MarkupSectionHotSpot; a section of another
                // type throws, and the exception passes out of Write uncaught.
                foreach (MarkupSectionHotSpot section in timeline.Sections)
                {
                    newFrames.Clear();
                    // runningFrame marks the first frame of the section not yet covered. Each step
                    // below moves it forward, and any span it skips over is filled with a frame
                    // holding only this section.
                    int runningFrame = section.StartingFrame;
                    //find frame intersecting
                    var existingFrame = selectedVideo.Frames.Where(f => f.Start < section.StartingFrame && f.End > section.StartingFrame).FirstOrDefault();
                    // The straddling frame is split at the section start. For example, with a
                    // frame at 10 ending at 50 and a section starting at 30: the new frame starts
                    // at 30 with duration 20 and carries the old sections plus this one, and the
                    // old frame is cut to duration 20 (10 to 30). A section ending inside that
                    // frame ends the new frame there, and the rest of the old frame becomes a
                    // frame of its own with the old sections only.
                    if (existingFrame != null)
                    {
                        var newFrame = new VideoEditor.Model.Frame()
                        {
                            Start = runningFrame,
                            Duration = Math.Min(existingFrame.End, section.EndFrame) - runningFrame
                        };
                        newFrame.Sections.AddRange(existingFrame.Sections);
                        newFrame.Sections.Add(section);
                        if (existingFrame.End > section.EndFrame)
                        {
                            var restFrame = new VideoEditor.Model.Frame()
                            {
                                Start = section.EndFrame,
                                Duration = existingFrame.End - section.EndFrame
                            };
                            restFrame.Sections.AddRange(existingFrame.Sections);
                            newFrames.Add(restFrame);
                        }
                        // The old frame is shortened before the end lookup below, so it now ends
                        // at the section start. This prevents it from being found and split a
                        // second time as the frame straddling the section end.
                        existingFrame.Duration = section.StartingFrame - existingFrame.Start;
                        newFrames.Add(newFrame);
                        runningFrame = newFrame.End;
                    }
                    // Frames lying wholly inside the section are walked in start order. Each one
                    // gets this section, and any space before its start becomes a gap frame. With
                    // a section 0 to 50 and frames 10 to 20 and 30 to 40, gap frames 0 to 10 and
                    // 20 to 30 are made, runningFrame ends at 40, and the trailing step below adds
                    // 40 to 50.
                    var frameCollection = selectedVideo.Frames.Where(f => f.Start >= section.StartingFrame && f.End <= section.EndFrame).OrderBy(f => f.Start).ToList();
                    if (frameCollection.Count > 0)
                    {
                        //append frame
                        foreach (var frame in frameCollection)
                        {
                            if (frame.Start > runningFrame)
                            {
                                var newFrame = new VideoEditor.Model.Frame()
                                {
                                    Start = runningFrame,
                                    Duration = frame.Start - runningFrame
                                };
                                //add section to frame
                                newFrame.Sections.Add(section);
                                newFrames.Add(newFrame);
                            }
                            frame.Sections.Add(section);
                            runningFrame = frame.End;
                        }
                    }
                    {
                        //find existing frame intersecting
                        var existingEndFrame = selectedVideo.Frames.Where(f => f.Start < section.EndFrame && f.End > section.EndFrame).FirstOrDefault();
                        // This handles a frame that begins inside the section but runs past its
                        // end. With a section 20 to 60 and a single frame 40 to 80, a gap frame 20
                        // to 40 holds only the section. A new frame 40 to 60 gets the old frame's
                        // sections plus this one, and the old frame is moved to start at 60 with
                        // duration 20.
                        if (existingEndFrame != null)
                        {
                            // A gap before the cut frame gets a frame holding only this section,
                            // as the gaps above do.
                            if (existingEndFrame.Start > runningFrame)
                            {
                                var gapFrame = new VideoEditor.Model.Frame()
                                {
                                    Start = runningFrame,
                                    Duration = existingEndFrame.Start - runningFrame
                                };
                                gapFrame.Sections.Add(section);
                                newFrames.Add(gapFrame);
                                runningFrame = existingEndFrame.Start;
                            }
                            // The duration is computed from the old End before Start is moved, so
                            // the frame keeps its original end and now begins at the section end.
                            existingEndFrame.Duration = existingEndFrame.End - section.EndFrame;
                            existingEndFrame.Start = section.EndFrame;
                            // The covered part takes the old frame's section references, copied
                            // into a fresh list, plus this section, and runs from runningFrame to
                            // the section end.
                            var newFrame = new VideoEditor.Model.Frame()
                            {
                                Start = runningFrame,
                                Duration = section.EndFrame - runningFrame
                            };
                            newFrame.Sections.AddRange(existingEndFrame.Sections);
                            newFrame.Sections.Add(section);
                            newFrames.Add(newFrame);
                            runningFrame = newFrame.End;
                        }
                        // Whatever part of the section is still uncovered becomes one frame
                        // holding only this section. When no frame overlaps the section at all,
                        // that frame spans the whole section.
                        if (runningFrame < section.EndFrame)
                        {
                            var newFrame = new VideoEditor.Model.Frame()
                            {
                                Start = runningFrame,
                                Duration = section.EndFrame - runningFrame
                            };
                            newFrame.Sections.Add(section);
                            newFrames.Add(newFrame);
                        }
                    }
                    // New frames are appended unsorted; the sort after this pass puts them in
                    // order.
                    foreach (var newFrame in newFrames)
                    {
                        selectedVideo.Frames.Add(newFrame);
                    }
                }
            }
            //sort frames
            {
                // Frames are sorted by Start once, before the on-time pass. The on-time pass then
                // appends its frames without a further sort, and Write410 orders frames by Start
                // when it writes them.
                var sortedFrames = selectedVideo.Frames.OrderBy(f => f.Start).ToList();
                selectedVideo.Frames.Clear();
                selectedVideo.Frames.AddRange(sortedFrames);
            }
            #endregion hotspot markups
            #region onTime markups
            // On-time sections are merged the same way into the frames left by the hotspot pass,
            // so one frame can carry both kinds of section.
            var allOnTimeTimelines = (from a in project.ActiveObjects
                                      where a.Kind == ActiveObjectKind.OnTime && a.Markup.Timeline.Sections.Count > 0
                                      select a.Markup.Timeline
                               ).ToList();
            foreach (var timeline in allOnTimeTimelines)
            {
                foreach (var item in timeline.Sections)
                {
                    // The cast relies on every section of an on-time timeline being a
                    // MarkupSectionOnTime; any other type throws, and the exception passes out of
                    // Write uncaught.
                    var section = (MarkupSectionOnTime)item;
                    newFrames.Clear();
                    // Here the inner frames are collected before the straddling frame is
                    // shortened. That frame starts before the section, so it is not in this list
                    // either way.
                    var existingFrameCollection = selectedVideo.Frames.Where(f => f.Start >= section.StartingFrame && f.End <= section.EndFrame).OrderBy(f => f.Start).ToList();
                    int runningFrame = section.StartingFrame;
                    //find existing frame intersecting start
                    var existingFrame = selectedVideo.Frames.Where(f => f.Start < section.StartingFrame && f.End > section.StartingFrame).FirstOrDefault();
                    if (existingFrame != null)
                    {
                        // As in the hotspot pass, a section ending inside the frame ends the new
                        // frame there, and the rest keeps the old sections only.
                        var newFrame = new VideoEditor.Model.Frame()
                        {
                            Start = runningFrame,
                            Duration = Math.Min(existingFrame.End, section.EndFrame) - runningFrame
                        };
                        newFrame.Sections.AddRange(existingFrame.Sections);
                        newFrame.Sections.Add(section);
                        if (existingFrame.End > section.EndFrame)
                        {
                            var restFrame = new VideoEditor.Model.Frame()
                            {
                                Start = section.EndFrame,
                                Duration = existingFrame.End - section.EndFrame
                            };
                            restFrame.Sections.AddRange(existingFrame.Sections);
                            newFrames.Add(restFrame);
                        }
                        // Shortened before the end lookup, as in the hotspot pass, so this frame
                        // cannot be split again as the end-straddling frame.
                        existingFrame.Duration = section.StartingFrame - existingFrame.Start;
                        newFrames.Add(newFrame);
                        runningFrame = newFrame.End;
                    }
                    // The same gap filling as the hotspot pass: every inner frame gains this
                    // section, and the spans between them get frames holding only this section.
                    foreach (var frame in existingFrameCollection)
                    {
                        //iterate frames intersecting section
                        if (frame.Start > runningFrame)
                        {
                            //gap: append frame
                            var newFrame = new VideoEditor.Model.Frame()
                            {
                                Start = runningFrame,
                                Duration = frame.Start - runningFrame
                            };
                            //add section to frame
                            newFrame.Sections.Add(section);
                            newFrames.Add(newFrame);
                        }
                        frame.Sections.Add(section);
                        runningFrame = frame.End;
                    }
                    //find existing frame intersecting end
                    var existingEndFrame = selectedVideo.Frames.Where(f => f.Start < section.EndFrame && f.End > section.EndFrame).FirstOrDefault();
                    if (existingEndFrame != null)
                    {
                        // A gap before the cut frame holds only this section, as in the hotspot
                        // pass.
                        if (existingEndFrame.Start > runningFrame)
                        {
                            var gapFrame = new VideoEditor.Model.Frame()
                            {
                                Start = runningFrame,
                                Duration = existingEndFrame.Start - runningFrame
                            };
                            gapFrame.Sections.Add(section);
                            newFrames.Add(gapFrame);
                            runningFrame = existingEndFrame.Start;
                        }
                        // As in the hotspot pass, the duration is taken from the old End before
                        // Start moves to the section end.
                        existingEndFrame.Duration = existingEndFrame.End - section.EndFrame;
                        existingEndFrame.Start = section.EndFrame;
                        var newFrame = new VideoEditor.Model.Frame()
                        {
                            Start = runningFrame,
                            Duration = section.EndFrame - runningFrame
                        };
                        newFrame.Sections.AddRange(existingEndFrame.Sections);
                        newFrame.Sections.Add(section);
                        newFrames.Add(newFrame);
                        runningFrame = newFrame.End;
                    }
                    // The trailing remainder, or the whole section when nothing overlapped it,
                    // gets a frame of its own.
                    if (runningFrame < section.EndFrame)
                    {
                        var newFrame = new VideoEditor.Model.Frame()
                        {
                            Start = runningFrame,
                            Duration = section.EndFrame - runningFrame
                        };
                        newFrame.Sections.Add(section);
                        newFrames.Add(newFrame);
                    }

                    // These frames stay at the end of the list in creation order, since no sort
                    // follows this pass.
                    foreach (var newFrame in newFrames)
                    {
                        selectedVideo.Frames.Add(newFrame);
                    }
                }
            }
           #endregion onTime markups
        }
    }
}
