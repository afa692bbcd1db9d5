/*
 * Reads a project XML file and fills a ProjectModel with its active objects, its videos with
 * per-frame markup, its scenarios and its root attributes. Read checks that the file exists and
 * dispatches on the project's AvsFormat, and only Format410 is handled. Read410 loads the XML and
 * then walks the sections in a fixed order: active objects, videos, scenarios, root attributes.
 * The order matters because video markup looks up objects already added to project.ActiveObjects,
 * and scenarios look up videos already added to project.Videos. Markup sections read under each
 * video frame are attached both to that frame and to the timeline of the matching active object. A
 * load or root-check failure returns false, while errors raised later in parsing propagate as
 * exceptions.
 */
namespace VideoEditor.IO
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Linq;

    using VideoEditor.Common;
    using VideoEditor.Model;
    using VideoEditor.Model.ActiveObjectModel;
    using VideoEditor.Model.ScenarioModel;

    using Extensions = VideoEditor.Common.Extensions;

    /// <summary>
    ///     Project AVSX file reader.
    /// </summary>
    public static class AvsReader
    {
        #region Public methods

        /// <summary>
        /// Read AVS(X) file and fill project members.
        /// </summary>
        /// <param name="project">
        /// </param>
        /// <param name="path">
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool Read(ProjectModel project, string path)
        {
            // A null or empty path, or one that is not an existing file, returns false before the
            // project is touched. File.Exists resolves a relative path against the process's
            // current directory.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            // The format comes from the project, not from the file, so the caller must set
            // AvsFormat before calling. This is also the first dereference of project, so a null
            // project throws here.
            var format = project.AvsFormat;

            if (format == AvsFormat.Format410)
            {
                return Read410(project, path);
            }

            // Any AvsFormat other than Format410 returns false without opening the file.
            return false;
        }

        /// <summary>
        /// Read AVSX file 4.10 format and fill project members.
        /// </summary>
        /// <param name="project">
        /// </param>
        /// <param name="path">
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool Read410(ProjectModel project, string path)
        {
            // Load XML
            XDocument docXml;
            // Only loading and the root check run inside this try. Any failure there, including
            // the FormatException thrown below, becomes false and leaves the project untouched.
            // Everything after the try runs outside it, so a missing required attribute or a bad
            // value later on throws to the caller, and whatever was already added to the project
            // stays there.
            try
            {
                // DTD processing is set to Ignore and no resolver is supplied, so a DOCTYPE in the
                // file is skipped and no external DTDs or entities are fetched while loading.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(path, settings))
                {
                    // The whole file is read into memory, and the using block closes the reader
                    // and its file handle before any parsing of the content begins.
                    docXml = XDocument.Load(reader);
                }

                // A root element without attributes counts as an invalid file. The FormatException
                // exists only to reach the catch below.
                if (docXml.Root == null || !docXml.Root.HasAttributes)
                {
                    throw new FormatException("Invalid avsx file format.");
                }
            }
            catch
            {
                // The bare catch also turns I/O errors, such as a file that was removed or locked
                // after Read's existence check, and malformed XML into false.
                return false;
            }

            // Objects are collected here first, rather than added straight to the project, so they
            // can be added sorted by ZIndex afterwards.
            var listActiveObjects = new ItemsList<ActiveObject>();
            
            // Every child element of every activeObjects element is one object. The element name
            // picks the kind: hotspot makes a hotspot, and every other name is tried as an on-time
            // object.
            foreach (var e in docXml.Descendants("activeObjects").Elements())
            {
                // The int conversion on XAttribute throws when id is missing, and throws
                // FormatException when it is not an integer.
                var id = (int)e.Attribute("id");
                // An id of zero or below skips the element before any other attribute is read, so
                // such entries may lack the other attributes.
                if (id <= 0)
                {
                    continue;
                }

                ActiveObject obj = null;

                // ActiveObject
                switch (e.Name.ToString())
                {
                    case "hotspot":
                        // These bool and int attributes are required, because the explicit
                        // conversions throw on a missing attribute. The string ones simply yield
                        // null.
                        var objHotSpot = new ActiveObjectHotSpot(id)
                            {
                                Title = (string)e.Attribute("title"),
                                IsHiddenObject = (bool)e.Attribute("hiddenObject"),
                                IsBlocked = (bool)e.Attribute("locked"), 
                                HideTooltip = (bool)e.Attribute("hideTooltip"),
                                MarkerId = (int)e.Attribute("markerId"),
                                MarkerUrl = (string)e.Attribute("markerUrl"),
                                ZIndex = (int)e.Attribute("zindex")
                            };

                        // Hotspot content
                        var objHotSpotContent = e.Elements().FirstOrDefault();
                        // Only the first child element describes a hotspot's content. A hotspot
                        // with no child, or whose first child has an unknown name, keeps the
                        // ContentType and Content its constructor gave it and is still kept.
                        if (objHotSpotContent != null)
                        {
                            // Each case sets ContentType first and then casts Content to the
                            // matching content class and fills it.
                            switch (objHotSpotContent.Name.ToString())
                            {
                                case "image":
                                    objHotSpot.ContentType = ActiveObjectType.Image;
                                    // The cast expects Content to hold an ActiveContentImage once
                                    // ContentType is set, and throws InvalidCastException if it
                                    // does not. Every content kind in this method follows this
                                    // pattern.
                                    var objImage = (ActiveContentImage)objHotSpot.Content;

                                    ActiveContentEnableBehavior showTypeImage;
                                    // If showType is missing or matches no member name or number,
                                    // TryParse fails and leaves the enum's zero value. A bad value
                                    // therefore raises no error. Matching is case-sensitive.
                                    Enum.TryParse((string)objHotSpotContent.Attribute("showType"), out showTypeImage);
                                        
                                    objImage.EnableBehavior = showTypeImage;
                                    objImage.Size = new Size(
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("width")),
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("height")));
                                    objImage.Position = new Point(
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("x")),
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("y")));
                                    objImage.CloseButton = (bool)objHotSpotContent.Attribute("closeButton");
                                    objImage.DisplayFrames = (int)objHotSpotContent.Attribute("displayTime");
                                    objImage.Url = (string)objHotSpotContent.Attribute("url");
                                    // Casting an element to string gives its concatenated text
                                    // content, so the element's text body becomes Content. An
                                    // element with no text gives an empty string.
                                    objImage.Content = (string)objHotSpotContent;
                                    break;
                                // A link hotspot has no size, position or show type; only the link
                                // value, link type and target are read.
                                case "link":
                                    objHotSpot.ContentType = ActiveObjectType.Link;
                                    var objLink = (ActiveContentLink)objHotSpot.Content;
                                        
                                    // linkValue is optional and is left null when missing.
                                    objLink.LinkValue = (string)objHotSpotContent.Attribute("linkValue");
                                    ActiveContentLinkType linkTypeLink;
                                    Enum.TryParse((string)objHotSpotContent.Attribute("linkType"), out linkTypeLink);
                                    objLink.LinkType = linkTypeLink;
                                    // A missing or unknown urlTarget is mapped to Blank by
                                    // ToLinkTarget.
                                    objLink.LinkTarget = ToLinkTarget((string)objHotSpotContent.Attribute("urlTarget"));
                                    break;
                                case "popup":
                                    objHotSpot.ContentType = ActiveObjectType.Popup;
                                    var objPopup = (ActiveContentPopup)objHotSpot.Content;

                                    ActiveContentEnableBehavior showTypePopup;
                                    Enum.TryParse((string)objHotSpotContent.Attribute("showType"), out showTypePopup);
                                        
                                    objPopup.EnableBehavior = showTypePopup;
                                    ActiveContentPopupType popupType;
                                    Enum.TryParse((string)objHotSpotContent.Attribute("type"), out popupType);
                                    objPopup.PopupType = popupType;
                                    objPopup.Size = new Size(
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("width")),
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("height")));
                                    objPopup.Position = new Point(
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("x")),
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("y")));
                                    // startX and startY give the popup's anchor point, which is
                                    // stored separately from its x/y position.
                                    objPopup.Anchor = new Point(
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("startX")),
                                        Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("startY")));

                                    // A missing or empty color attribute leaves the popup's
                                    // current Background unchanged. A value that is present goes
                                    // through WPF's ColorConverter and the boxed result is unboxed
                                    // to Color.
                                    var colorStrBase = (string)objHotSpotContent.Attribute("color");
                                    if (!string.IsNullOrEmpty(colorStrBase))
                                    {
                                        var backgroundColor = ColorConverter.ConvertFromString(colorStrBase);
                                        if (backgroundColor != null)
                                        {
                                            objPopup.Background = (Color)backgroundColor;
                                        }
                                    }

                                    // The text color follows the same rule: Foreground is set only
                                    // when textColor has a value.
                                    var colorText = (string)objHotSpotContent.Attribute("textColor");
                                    if (!string.IsNullOrEmpty(colorText))
                                    {
                                        var foregroundColor = ColorConverter.ConvertFromString(colorText);
                                        if (foregroundColor != null)
                                        {
                                            objPopup.Foreground = (Color)foregroundColor;
                                        }
                                    }

                                    objPopup.CloseButton = (bool)objHotSpotContent.Attribute("closeButton");
                                    objPopup.DisplayFrames = (int)objHotSpotContent.Attribute("displayTime");
                                    objPopup.Transparency = Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("opacity"));
                                    objPopup.Content = (string)objHotSpotContent;
                                    break;
                                // Sidebar content has a single size plus a location edge, instead
                                // of a width, height and position.
                                case "sidebar":
                                    objHotSpot.ContentType = ActiveObjectType.Sidebar;
                                    var objSidebar = (ActiveContentSidebar)objHotSpot.Content;

                                    ActiveContentEnableBehavior showTypeSidebar;
                                    Enum.TryParse((string)objHotSpotContent.Attribute("showType"), out showTypeSidebar);
                                    objSidebar.EnableBehavior = showTypeSidebar;
                                    
                                    // The item markup code below treats this single number as a
                                    // fraction of a frame whose full width and height are 1.
                                    objSidebar.Size = Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("size"));
                                    ActiveContentSidebarLocation location;
                                    Enum.TryParse((string)objHotSpotContent.Attribute("location"), out location);
                                    objSidebar.Location = location;

                                    var colorStrSidebar = (string)objHotSpotContent.Attribute("color");
                                    if (!string.IsNullOrEmpty(colorStrSidebar))
                                    {
                                        var backgroundColor = ColorConverter.ConvertFromString(colorStrSidebar);
                                        if (backgroundColor != null)
                                        {
                                            objSidebar.Background = (Color)backgroundColor;
                                        }
                                    }

                                    var colorTextSidebar = (string)objHotSpotContent.Attribute("textColor");
                                    if (!string.IsNullOrEmpty(colorTextSidebar))
                                    {
                                        var foregroundColor = ColorConverter.ConvertFromString(colorTextSidebar);
                                        if (foregroundColor != null)
                                        {
                                            objSidebar.Foreground = (Color)foregroundColor;
                                        }
                                    }

                                    objSidebar.CloseButton = (bool)objHotSpotContent.Attribute("closeButton");
                                    // The file stores whether the side button is shown, while the
                                    // model stores whether it is hidden, so the value is negated:
                                    // sideButton="true" gives HideSidebarButton false. A missing
                                    // sideButton throws.
                                    objSidebar.HideSidebarButton = !((bool)objHotSpotContent.Attribute("sideButton"));
                                    objSidebar.DisplayFrames = (int)objHotSpotContent.Attribute("displayTime");
                                    objSidebar.Transparency = Extensions.FromAvsxToDouble((string)objHotSpotContent.Attribute("opacity"));
                                    objSidebar.Content = (string)objHotSpotContent;

                                    break;                  
                            }
                        }

                        obj = objHotSpot;
                        break;

                    // ActiveObjectOnTime
                    default:
                        // On-time objects keep their content attributes on the object element
                        // itself, not on a child element as hotspots do. title is optional.
                        var objOnTime = new ActiveObjectOnTime(id)
                            {
                                Title = (string)e.Attribute("title")
                            };
                        
                        // The element name is switched on again here to pick the on-time content
                        // kind.
                        switch (e.Name.ToString())
                        {
                            // Unlike the hotspot image, no position, show type or display time is
                            // read. The image's position comes from the x and y of each item
                            // section in the video markup.
                            case "image":
                                objOnTime.ContentType = ActiveObjectType.Image;
                                var objOnTimeImage = (ActiveContentImage)objOnTime.Content;
                                objOnTimeImage.Size = new Size(
                                    Extensions.FromAvsxToDouble((string)e.Attribute("width")),
                                    Extensions.FromAvsxToDouble((string)e.Attribute("height")));
                                
                                ActiveContentLinkType linkTypeImage;
                                Enum.TryParse((string)e.Attribute("linkType"), out linkTypeImage);
                                
                                objOnTimeImage.LinkType = linkTypeImage;
                                objOnTimeImage.LinkTarget = ToLinkTarget((string)e.Attribute("urlTarget"));
                                objOnTimeImage.CloseButton = (bool)e.Attribute("closeButton");
                                objOnTimeImage.LinkValue = (string)e.Attribute("linkValue");
                                objOnTimeImage.Url = (string)e.Attribute("url");
                                // The element's own text content becomes the image's Content.
                                objOnTimeImage.Content = (string)e;
                                break;
                            case "popup":
                                objOnTime.ContentType = ActiveObjectType.Popup;
                                var objOnTimePopup = (ActiveContentPopup)objOnTime.Content;
                                // No x/y position is read for an on-time popup. Each item section
                                // in the video markup supplies the point where its rectangle
                                // starts.
                                objOnTimePopup.Size = new Size(
                                    Extensions.FromAvsxToDouble((string)e.Attribute("width")),
                                    Extensions.FromAvsxToDouble((string)e.Attribute("height")));
                                objOnTimePopup.Anchor = new Point(
                                    Extensions.FromAvsxToDouble((string)e.Attribute("startX")),
                                    Extensions.FromAvsxToDouble((string)e.Attribute("startY")));

                                // Colors are applied only when the attribute is present and
                                // non-empty, as for hotspot popups.
                                var colorStrBase = (string)e.Attribute("color");
                                if (!string.IsNullOrEmpty(colorStrBase))
                                {
                                    var backgroundColor = ColorConverter.ConvertFromString(colorStrBase);
                                    if (backgroundColor != null)
                                    {
                                        objOnTimePopup.Background = (Color)backgroundColor;
                                    }
                                }

                                var colorText = (string)e.Attribute("textColor");
                                if (!string.IsNullOrEmpty(colorText))
                                {
                                    var foregroundColor = ColorConverter.ConvertFromString(colorText);
                                    if (foregroundColor != null)
                                    {
                                        objOnTimePopup.Foreground = (Color)foregroundColor;
                                    }
                                }

                                objOnTimePopup.CloseButton = (bool)e.Attribute("closeButton");
                                objOnTimePopup.Transparency = Extensions.FromAvsxToDouble((string)e.Attribute("opacity"));
                                objOnTimePopup.LinkValue = (string)e.Attribute("linkValue");
                                objOnTimePopup.Content = (string)e;
                                ActiveContentLinkType linkTypePopup;
                                Enum.TryParse((string)e.Attribute("linkType"), out linkTypePopup);
                                objOnTimePopup.LinkType = linkTypePopup;
                                objOnTimePopup.LinkTarget = ToLinkTarget((string)e.Attribute("urlTarget"));
                                ActiveContentPopupType onTimePopupType;
                                Enum.TryParse((string)e.Attribute("type"), out onTimePopupType);
                                objOnTimePopup.PopupType = onTimePopupType;
                                break;
                            case "sidebar":
                                objOnTime.ContentType = ActiveObjectType.Sidebar;
                                var objOnTimeSidebar = (ActiveContentSidebar)objOnTime.Content;
                                // As with hotspot sidebars, this one number is later used as the
                                // covered fraction of the frame.
                                objOnTimeSidebar.Size = Extensions.FromAvsxToDouble((string)e.Attribute("size"));

                                var colorStrSidebar = (string)e.Attribute("color");
                                if (!string.IsNullOrEmpty(colorStrSidebar))
                                {
                                    var backgroundColor = ColorConverter.ConvertFromString(colorStrSidebar);
                                    if (backgroundColor != null)
                                    {
                                        objOnTimeSidebar.Background = (Color)backgroundColor;
                                    }
                                }

                                var colorTextSidebar = (string)e.Attribute("textColor");
                                if (!string.IsNullOrEmpty(colorTextSidebar))
                                {
                                    var foregroundColor = ColorConverter.ConvertFromString(colorTextSidebar);
                                    if (foregroundColor != null)
                                    {
                                        objOnTimeSidebar.Foreground = (Color)foregroundColor;
                                    }
                                }

                                objOnTimeSidebar.CloseButton = (bool)e.Attribute("closeButton");
                                // sideButton is negated into HideSidebarButton here as well, and
                                // it is required.
                                objOnTimeSidebar.HideSidebarButton = !((bool)e.Attribute("sideButton"));
                                objOnTimeSidebar.Transparency = Extensions.FromAvsxToDouble((string)e.Attribute("opacity"));
                                objOnTimeSidebar.LinkValue = (string)e.Attribute("linkValue");
                                objOnTimeSidebar.Content = (string)e;
                                ActiveContentSidebarLocation sideBarLocation;
                                Enum.TryParse((string)e.Attribute("location"), out sideBarLocation);
                                objOnTimeSidebar.Location = sideBarLocation;
                                ActiveContentLinkType linkTypeSidebar;
                                Enum.TryParse((string)e.Attribute("linkType"), out linkTypeSidebar);
                                objOnTimeSidebar.LinkType = linkTypeSidebar;
                                objOnTimeSidebar.LinkTarget = ToLinkTarget((string)e.Attribute("urlTarget"));
                                break;
                        }

                        // Only image, popup and sidebar names set a content type. Any other name
                        // leaves None and the object is dropped, so locked and zindex are read, and
                        // required, only for kept objects.
                        if (objOnTime.ContentType != ActiveObjectType.None) 
                        {
                            obj = objOnTime;
                            objOnTime.IsBlocked = (bool)e.Attribute("locked");
                            objOnTime.ZIndex = (int)e.Attribute("zindex");
                        }
                        break;
                }


                // obj is null only for on-time elements with an unrecognized name, because the
                // hotspot branch always sets it. IsBlocked is copied into the container at this
                // point, so it must already have been read, which is why the on-time branch sets
                // IsBlocked before breaking.
                if (obj != null)
                {
                    // File.Markup
                    obj.Markup = new Components.Markup.Types.TimelineContainer
                    {
                        ActiveObject = obj,
                        ID = obj.ID,
                        IsBlocked = obj.IsBlocked,
                        Timeline = new Components.Markup.Types.MarkupTimeline { ID = obj.ID },
                    };

                    // Each kept object enters the list with an empty MarkupTimeline that shares
                    // its ID. The video markup below adds sections to that timeline by matching
                    // IDs.
                    listActiveObjects.Add(obj);
                }
            }

            // Add ordered by Zindex: first background, last foreground
            foreach (var activeObject in listActiveObjects.OrderBy(a => a.ZIndex))
            {
                // OrderBy is a stable sort, so objects with equal ZIndex keep their file order.
                // For example, zindex values 3, 1, 3 are added as 1, then the first 3, then the
                // second 3. Objects are appended after any the project already holds.
                project.ActiveObjects.Add(activeObject);
            }


            // Files
            foreach (var e in docXml.Descendants("videos").Elements())
            {
                // Every child element of a videos element is treated as a video file, whatever its
                // name. id is required, and entries with an id of zero or below are skipped.
                var id = (int)e.Attribute("id");
                if (id <= 0)
                {
                    continue;
                }

                // VideoFile
                var url = (string)e.Attribute("url");
                // A url that is not an existing file as given is taken as relative to the project
                // file's folder: for a project at C:\p\a.avsx, url clip.mp4 becomes C:\p\clip.mp4.
                // A rooted url is kept as is even if it does not exist, because Path.Combine
                // returns its second argument when that argument is rooted. A missing url makes
                // Path.Combine throw.
                if (!File.Exists(url))
                {
                    url = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, url);
                }

                // new Uri needs an absolute path here, so a url that is still relative after
                // combining throws UriFormatException. This happens, for example, when the project
                // path had no folder part. fps is read as a double and frames as an int, and both
                // are required.
                var video = new VideoFile(id)
                    {
                        Uri = new Uri(url), 
                        FrameRate = (double)e.Attribute("fps"),
                        DurationFrames = (int)e.Attribute("frames"),
                    };

                // Frames
                foreach (var eFrame in e.Elements())
                {
                    // Every child of a video element is a frame. index is its first frame and
                    // length its frame count, and both are copied onto each section read inside
                    // it.
                    var frame = new Frame
                    {
                        Start = (int)eFrame.Attribute("index"),
                        Duration = (int)eFrame.Attribute("length")
                    };

                    // MarkupSections
                    foreach (var eSection in eFrame.Elements())
                    {
                        // This stays null for section names other than marking and item, so such
                        // children are ignored.
                        Components.Markup.Types.MarkupSection markSection = null;

                        switch (eSection.Name.ToString())
                        {
                            // MarkupSectionHotSpot
                            case "marking":
                            {
                                // refId links the section to the active object with that ID. No
                                // matching object is required: the section is still added to the
                                // frame but joins no timeline.
                                var hSection = new Components.Markup.Types.MarkupSectionHotSpot { ID = (int)eSection.Attribute("refId") };
                                foreach (var elPoints in eSection.Elements())
                                {
                                    // Only points children carry geometry; any other child of a
                                    // marking is skipped.
                                    if (elPoints.Name != "points")
                                    {
                                        continue;
                                    }

                                    var element = new Components.Markup.Types.MarkupElement
                                    {
                                        ID = hSection.ID
                                    };

                                    // This lookup runs against project.ActiveObjects, which was
                                    // filled before any video was read. The element takes its
                                    // hotspot's ZIndex, and keeps its default ZIndex when the ID
                                    // belongs to no hotspot, for example to an on-time object.
                                    var hs = project.ActiveObjects.Where(a => a.ID == hSection.ID).OfType<ActiveObjectHotSpot>().FirstOrDefault();
                                    if (hs != null)
                                    {
                                        element.ZIndex = hs.ZIndex;
                                    }

                                    // The text content of the points element is parsed by
                                    // FromAvsxToPoints, and the resulting points are added to the
                                    // element in order.
                                    var points = Extensions.FromAvsxToPoints((string)elPoints);
                                    element.AddPoints(points.ToArray());

                                    // Each points child gets its own map holding that one element.
                                    // The element and the map refer to each other, and the map is
                                    // then set on the section.
                                    var map = new Components.Markup.Types.MarkupMap
                                    {
                                        ID = hSection.ID,
                                        MarkupSection = hSection
                                    };
                                    element.MarkupMap = map;
                                    map.AddMarkupElement(element);
                                    hSection.SetMarkupMap(map);
                                }

                                markSection = hSection;
                                break;
                            }

                            // MarkupSectionOnTime
                            case "item":
                                // refId is required on item sections.
                                var refid = (int)eSection.Attribute("refId");
                                
                                // Single needs exactly one active object with this ID; none or
                                // several throw InvalidOperationException. The cast throws
                                // InvalidCastException when the ID belongs to a hotspot, so item
                                // sections must refer to on-time objects.
                                var ao = (ActiveObjectOnTime)project.ActiveObjects.Single(a => a.ID == refid);

                                if (ao == null)
                                {
                                    throw new ArgumentException(string.Format("Reader: object with ID = {0} not found.", refid));
                                }

                                // x and y are the top-left corner of popup and image rectangles.
                                // Sidebars ignore them.
                                var point = new Point(
                                    Extensions.FromAvsxToDouble((string)eSection.Attribute("x")),
                                    Extensions.FromAvsxToDouble((string)eSection.Attribute("y")));

                                // The all-zero Rect remains for content types not handled below,
                                // and for a sidebar whose Location matches none of the four edges.
                                Rect rect = new Rect();
                                switch (ao.ContentType)
                                {
                                    case ActiveObjectType.Popup:
                                        // Popup and image rectangles start at the item's point and
                                        // take the Size read earlier with the active object.
                                        rect = new Rect(point, ((ActiveContentPopup)ao.Content).Size);
                                        break;
                                    case ActiveObjectType.Sidebar:
                                        var contentSidebar = (ActiveContentSidebar)ao.Content;
                                        // Sidebar rectangles use units in which 1 is the full
                                        // frame width or height, and Size is the fraction covered
                                        // from the chosen edge. A Right sidebar of Size 0.25 gives
                                        // Rect(0.75, 0, 0.25, 1), and a Bottom one of Size 0.2
                                        // gives Rect(0, 0.8, 1, 0.2).
                                        switch (contentSidebar.Location)
                                        {
                                            case ActiveContentSidebarLocation.Left:
                                                rect = new Rect(0, 0, contentSidebar.Size, 1);
                                                break;
                                            case ActiveContentSidebarLocation.Top:
                                                rect = new Rect(0, 0, 1, contentSidebar.Size);
                                                break;
                                            case ActiveContentSidebarLocation.Right:
                                                rect = new Rect(1 - contentSidebar.Size, 0, contentSidebar.Size, 1);
                                                break;
                                            case ActiveContentSidebarLocation.Bottom:
                                                rect = new Rect(0, 1 - contentSidebar.Size, 1, contentSidebar.Size);
                                                break;
                                        }

                                        break;
                                    case ActiveObjectType.Image:
                                        rect = new Rect(point, ((ActiveContentImage)ao.Content).Size);
                                        break;
                                }
                                
                                // The section's ID is the refId, so the timeline lookup below
                                // finds this same object.
                                var sectionOnTime = new Components.Markup.Types.MarkupSectionOnTime
                                {
                                    ID = refid,
                                    OnTimeElement = new Components.Markup.Types.OnTimeElement
                                    {
                                        ActiveObject = ao, Rectangle = rect
                                    }
                                };

                                markSection = sectionOnTime;
                                break;
                        }

                        if (markSection != null)
                        {
                            // Start and duration come from the enclosing frame, so every section
                            // in one frame shares them.
                            markSection.StartingFrame = frame.Start;
                            markSection.Duration = frame.Duration;

                            // Add the section to the timeline
                            var ato = project.ActiveObjects.Where(a => a.ID == markSection.ID).FirstOrDefault();
                            // A section whose ID matches no object stays on the frame but is left
                            // without a MarkupTimeline.
                            if (ato != null)
                            {
                                // The section records its timeline and the timeline lists the
                                // section, so each can reach the other.
                                markSection.MarkupTimeline = ato.Markup.Timeline;
                                ato.Markup.Timeline.Sections.Add(markSection);
                            }

                            frame.Sections.Add(markSection);
                        }
                    }

                    // Add frame if exists
                    if (frame.Sections.Count > 0)
                    {
                        video.Frames.Add(frame);
                    }
                }

                // The video is added even when none of its frames produced a section. In that case
                // its Frames list gets nothing from this file.
                project.Videos.Add(video);
            }

            // Scenarios
            foreach (var e in docXml.Descendants("scenarios").Elements())
            {
                // Scenarios follow the same id rule: the id is required, and values of zero or
                // below skip the element.
                var id = (int)e.Attribute("id");
                if (id <= 0)
                {
                    continue;
                }

                // startFrame is required. startVideoId is read inside the lambda once per video
                // compared, so VideoFile is null when no video has that ID. When the project has
                // no videos, the attribute is never read at all.
                var scenario = new Scenario(id)
                {
                    Title = (string)e.Attribute("title"), 
                    Frame = (int)e.Attribute("startFrame"),
                    VideoFile =
                        project.Videos.Where(v => v.ID == (int)e.Attribute("startVideoId")).FirstOrDefault()
                }; 

                // Commands
                foreach (var eComm in e.Elements())
                {
                    ScenarioCommandType sct;
                    // Every child of a scenario is a command. A missing or unrecognized type
                    // leaves the zero value of ScenarioCommandType.
                    Enum.TryParse((string)eComm.Attribute("type"), out sct);
                    // The from and to videos are looked up among the videos read above and are
                    // null when the ID matches none. fromFrame, toFrame and delay are required
                    // ints.
                    var command = new ScenarioCommand(scenario)
                                      {
                                          Type =
                                              sct, 
                                          FromVideoFile =
                                              project.Videos.Where(
                                                  v => v.ID == (int)eComm.Attribute("fromVideoId")).FirstOrDefault(), 
                                          ToVideoFile =
                                              project.Videos.Where(
                                                  v => v.ID == (int)eComm.Attribute("toVideoId")).FirstOrDefault(),
                                          FromFrame = (int)eComm.Attribute("fromFrame"),
                                          ToFrame = (int)eComm.Attribute("toFrame"),
                                          Delay = (int)eComm.Attribute("delay")
                                      };
                    // The command receives its scenario through the constructor and is also added
                    // to that scenario's Commands list here.
                    scenario.Commands.Add(command);
                }

                project.Scenarios.Add(scenario);
            }
            
            // avsx's root params
            var root = docXml.Descendants("avsx").FirstOrDefault();
            // Descendants on the document includes the root element itself, so this finds the root
            // when it is named avsx. If no avsx element exists, the project's author, description,
            // ID and marker fields keep their previous values.
            if (root != null)
            {
                // Info
                project.Author = (string)root.Attribute("author"); // root tag avsx
                // author, description and projectId are optional and become null when missing,
                // overwriting any earlier values.
                project.Description = (string)root.Attribute("description");

                // Id
                project.ID = (string)root.Attribute("projectId");

                // ObjectMarkerId
                project.MarkerId = (int)root.Attribute("objectMarkerId");
                // objectMarkerId is required. A missing one throws only after all objects, videos
                // and scenarios have already been added to the project.
                project.MarkerUrl = (string)root.Attribute("objectMarkerUrl");
            }

            // Reaching this line means every section was read without an exception.
            return true;
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Converts a link target string from the file to a link target value.
        /// </summary>
        /// <param name="val">
        /// </param>
        /// <returns>
        /// The <see cref="ActiveContentLinkTarget"/>.
        /// </returns>
        private static ActiveContentLinkTarget ToLinkTarget(string val)
        {
            // A missing or empty urlTarget falls back to Blank.
            if (string.IsNullOrEmpty(val))
            {
                return ActiveContentLinkTarget.Blank;
            }

            // Matching is exact and case-sensitive, so "_SELF" does not match "_self".
            switch (val)
            {
                case "_blank":
                    return ActiveContentLinkTarget.Blank;
                case "_self":
                    return ActiveContentLinkTarget.Self;
                case "_none":
                    return ActiveContentLinkTarget.None;
            }

            // Any unrecognized value also yields Blank, so this conversion never fails.
            return ActiveContentLinkTarget.Blank;
        }
        #endregion
    }
}
