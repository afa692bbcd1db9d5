/*
 * Keeps the shapes on a Canvy drawing surface in step with two kinds of video markup: hotspot
 * outlines from a MarkupMap and timed overlays from an OnTimeMap. Assigning either map, or turning
 * ShowAttachedObjects on, starts an update pass. The pass first removes shapes whose IDs have left
 * the map, then creates, moves or rebuilds shapes for the elements that remain. Stored positions
 * and sizes are fractions of the surface: they are multiplied by Canvy.ActualWidth and
 * ActualHeight when drawn, and divided by them when a user drags or resizes a shape. Each shape is
 * tied by ID to a MarkupItem in the shared item container, and the update and trash passes skip
 * IDs in Forbidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VideoEditor.Components.Markup.Drawing;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.Markup.Components.Model;
using VideoEditor.Model.ActiveObjectModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// ViewModel and Canvy must be assigned before either map is set, because the setters and
    /// update passes read them without null checks. DataModel must be set before a timed overlay is
    /// moved or resized.
    /// </summary>
    public sealed class MarkupLayout
    {
        /// <summary>
        /// Holds the editing shape built for each hotspot item's attached content, keyed by item
        /// ID. An entry is removed before UpdateHotspotAttachedObjects runs for that ID, because
        /// that method uses Dictionary.Add, which throws on an existing key.
        /// </summary>
        private readonly Dictionary<int, CanvyFigure> _attachedObjects;
        /// <summary>
        /// Holds the figure on the canvas for each timed section, keyed by section ID. It is the
        /// earlier state that ClearOnTimeTrash and UpdateOnTimeMarkup compare against, and
        /// CreateOnTime's Add needs the ID to be absent.
        /// </summary>
        private readonly Dictionary<int, CanvyFigure> _createdOnTime;
        /// <summary>
        /// The click handler each timed overlay's content holds, keyed by section ID, so that a
        /// rebuild takes the previous one off before adding its own.
        /// </summary>
        private readonly Dictionary<int, MouseButtonEventHandler> _onTimeContentHandlers;
        /// <summary>
        /// Holds the hotspot state from the last pass: the element as last drawn, its outline on
        /// the canvas, and its container item. The item is null when there is no active object or
        /// no item was found. UpdateHotspotMarkup looks entries up with SingleOrDefault, which
        /// throws if two entries share an ID, so each ID must appear at most once.
        /// </summary>
        private readonly List<Tuple<MarkupElement, CanvyPoly, MarkupItem>> _prevFrameElements;
        private MarkupMap _hotspotMarkup;
        private OnTimeMap _onTimeMarkup;
        /// <summary>
        /// Decides whether hotspot items get shapes for their attached content; the constructor
        /// sets it to true.
        /// </summary>
        private bool _showAttachedObjects;

        /// <summary>
        /// The collections start empty; ViewModel, Canvy and DataModel stay null until they are
        /// assigned.
        /// </summary>
        public MarkupLayout()
        {
            _createdOnTime = new Dictionary<int, CanvyFigure>();
            _onTimeContentHandlers = new Dictionary<int, MouseButtonEventHandler>();
            _prevFrameElements = new List<Tuple<MarkupElement, CanvyPoly, MarkupItem>>();
            _attachedObjects = new Dictionary<int, CanvyFigure>();

            // Starts empty, so no ID is excluded until a caller fills the list.
            Forbidden = new List<int>();
            _showAttachedObjects = true;
        }

        public MarkupControlViewModel ViewModel { get; set; }
        /// <summary>
        /// Turning this on reruns the hotspot pass when a map is set, which recreates the attached
        /// shapes. Turning it off only takes the attached shapes off the canvas and leaves the
        /// outlines in place.
        /// </summary>
        public bool ShowAttachedObjects
        {
            get { return _showAttachedObjects; }
            set
            {
                // The same-value guard stops a repeated assignment from redoing a full pass.
                if (_showAttachedObjects == value) return;

                _showAttachedObjects = value;
                if (_showAttachedObjects)
                {
                    if (_hotspotMarkup != null)
                        UpdateHotspotMarkup();
                }
                else
                {
                    ClearHotspotAttachedObjects();
                }
            }
        }
        /// <summary>
        /// Shortcut to the shared item container; ViewModel and its MarkupMapViewModel must both be
        /// non-null.
        /// </summary>
        private MarkupItemContainer Container { get { return ViewModel.MarkupMapViewModel.MarkupItemContainer; } }


        /// <summary>
        /// A new map first takes the previous map's attached shapes off the canvas. A null map also
        /// removes every outline. A non-null map is drawn at once unless manual or auto tracking is
        /// on; while tracking, the old outlines stay until the next pass.
        /// </summary>
        public MarkupMap HotspotMarkup
        {
            get { return _hotspotMarkup; }
            set
            {
                if (_hotspotMarkup == value) return;

                _hotspotMarkup = value;
                ClearHotspotAttachedObjects();
                if (_hotspotMarkup == null)
                {
                    ClearHotspotMarkup();
                    return;
                }
                if (!ViewModel.IsManualTracking && !ViewModel.IsAutoTracking)
                    UpdateHotspotMarkup();
            }
        }
        /// <summary>
        /// Unlike HotspotMarkup, only manual tracking defers the redraw here, so auto tracking
        /// still redraws timed overlays. A null map removes the on-time shapes.
        /// </summary>
        public OnTimeMap OnTimeMarkup
        {
            get { return _onTimeMarkup; }
            set
            {
                if (_onTimeMarkup == value) return;

                _onTimeMarkup = value;

                if (_onTimeMarkup == null)
                {
                    ClearOnTimeMarkup();
                    return;
                }
                if (!ViewModel.IsManualTracking)
                    UpdateOnTimeMarkup();
            }
        }
        public Canvy Canvy { get; set; }
        public MarkupDataModel DataModel { get; set; }
        /// <summary>
        /// The update and trash passes skip IDs in this list, so those passes never create, rebuild
        /// or remove their shapes. ClearHotspotMarkup and ClearHotspotAttachedObjects do not check
        /// this list.
        /// </summary>
        public List<int> Forbidden { get; set; }



        /// <summary>
        /// Empties the on-time registry and takes off the canvas the shape of each IsOnTime
        /// container item that is not forbidden. The items stay in the container. Items is copied
        /// to an array first, so the loop does not enumerate the live collection.
        /// </summary>
        private void ClearOnTimeMarkup()
        {
            _createdOnTime.Clear();
            MarkupItem[] container = Container.Items.ToArray();
            foreach (MarkupItem item in container)
            {
                if (Forbidden.Contains(item.ID) || !item.IsOnTime)
                    continue;
                item.Shape.RemoveFromCanvy(Canvy);
            }
        }

        /// <summary>
        /// Takes each recorded item's attached shape off the canvas and skips entries with no item
        /// or no attached content. The AttachedContent references stay set on the items; the next
        /// hotspot pass clears them before it builds new shapes.
        /// </summary>
        private void ClearHotspotAttachedObjects()
        {
            Tuple<MarkupElement, CanvyPoly, MarkupItem>[] prevElements = _prevFrameElements.ToArray();
            foreach (Tuple<MarkupElement, CanvyPoly, MarkupItem> prev in prevElements)
            {
                if (prev.Item3 == null || prev.Item3.AttachedContent == null)
                    continue;
                prev.Item3.AttachedContent.RemoveFromCanvy(Canvy);
            }
        }
        /// <summary>
        /// Removes every recorded outline and empties _prevFrameElements. The loop runs over a copy
        /// because entries are removed from the list inside it.
        /// </summary>
        private void ClearHotspotMarkup()
        {
            Tuple<MarkupElement, CanvyPoly, MarkupItem>[] prevElements = _prevFrameElements.ToArray();
            foreach (Tuple<MarkupElement, CanvyPoly, MarkupItem> prev in prevElements)
            {
                prev.Item2.RemoveFromCanvy(Canvy);
                _prevFrameElements.Remove(prev);
            }              
        }


        /// <summary>
        /// Writes each element vertex, scaled from fractions to pixels, onto the matching polygon
        /// point. The caller has already checked that both have the same point count, so indexing
        /// poly.Points by i stays in range. IsCreating is set during the writes and cleared before
        /// the single UpdateGeometry call.
        /// </summary>
        private void EnsureHotspotVertexPositions(MarkupElement markupElement, CanvyPoly poly)
        {
            poly.IsCreating = true;
            for (int i = 0; i < markupElement.Points.Count; i++)
            {
                Point p = markupElement.Points[i];
                poly.Points[i].Coordinates = new Point(p.X * Canvy.ActualWidth, p.Y * Canvy.ActualHeight);
            }
            poly.IsCreating = false;
            poly.UpdateGeometry();
        }
        /// <summary>
        /// Drops outlines whose IDs are absent from the current map. Example: the last pass drew
        /// IDs 1, 2 and 3, and the map now holds 2, 3 and 4, so removedIds is {1}. ID 1's outline
        /// leaves the canvas and the list unless 1 is forbidden, in which case its entry stays. ID
        /// 4 is created later by UpdateHotspotMarkup.
        /// </summary>
        private void ClearHotspotTrash()
        {
            int[] prevElementIds = _prevFrameElements.Select(p => p.Item1.ID).ToArray();
            int[] currentIds = _hotspotMarkup.MarkupElements.Select(p => p.ID).ToArray();
            int[] removedIds = prevElementIds.Where(p => !currentIds.Contains(p)).ToArray();
            // ToArray takes a snapshot, so the loop can remove entries from _prevFrameElements.
            var elements = _prevFrameElements.Where(prevFrameElement => removedIds.Contains(prevFrameElement.Item1.ID)).ToArray();
            foreach (Tuple<MarkupElement, CanvyPoly, MarkupItem> element in elements)
            {
                if (Forbidden.Contains(element.Item1.ID))
                    continue;
                element.Item2.RemoveFromCanvy(Canvy);
                _prevFrameElements.Remove(element);
            }
        }
        /// <summary>
        /// Brings the hotspot outlines up to date with the current map; _hotspotMarkup must be
        /// non-null, and both callers check this. Forbidden elements and elements with ID -1 are
        /// skipped.
        /// </summary>
        private void UpdateHotspotMarkup()
        {
            ClearHotspotTrash();

            foreach (MarkupElement element in _hotspotMarkup.MarkupElements)
            {
                if (Forbidden.Contains(element.ID))
                    continue;
                if (element.ID == -1)
                    continue;
                Tuple<MarkupElement, CanvyPoly, MarkupItem> prev = _prevFrameElements.SingleOrDefault(p => p.Item1.ID == element.ID);
                // An element with no earlier outline gets a new one.
                if (prev == null)
                {
                    CreateHotspot(element);
                    continue;
                }
                Rect prevRect = prev.Item1.BoundingRectangle;
                Rect currentRect = element.BoundingRectangle;
                bool pointsCountEquals = element.Points.Count == prev.Item2.Points.Count;
                // Same vertex count and same size mean the shape has only moved, so the existing
                // polygon is shifted instead of rebuilt. Width and height must each be within 1E-4
                // of a surface fraction. Example: a previous rectangle at X 0.10 and a current one
                // at X 0.12, on an 800-pixel-wide surface, give offsetX 16.
                if (pointsCountEquals && Math.Abs(prevRect.Width - currentRect.Width) < 1E-4 && Math.Abs(prevRect.Height - currentRect.Height) < 1E-4)
                {
                    var offsetX = (currentRect.X - prevRect.X) * Canvy.ActualWidth;
                    var offsetY = (currentRect.Y - prevRect.Y) * Canvy.ActualHeight;

                    CanvyPoly poly = prev.Item2;
                    poly.Move(new Point(offsetX, offsetY), true);
                    // Move shifts the polygon by the bounding-box offset.
                    // EnsureHotspotVertexPositions then sets every vertex exactly, so changes
                    // inside the box are also applied.
                    EnsureHotspotVertexPositions(element, poly);
                    _prevFrameElements.Remove(prev);

                    // The entry is replaced with a clone of the element that keeps the same
                    // MarkupMap. The clone becomes the earlier state for the next comparison.
                    var elementToUpdate = (MarkupElement)element.Clone();
                    elementToUpdate.MarkupMap = element.MarkupMap;

                    // Requires the chain from section to timeline to container to be non-null.
                    // As in CreateHotspot, a container without an active object leaves the
                    // outline unlocked and without an item.
                    MarkupSectionHotSpot section = element.MarkupMap.MarkupSection;
                    var timeline = section.MarkupTimeline;
                    var timelinecontainer = timeline.TimelineContainer;
                    var activeObject = timelinecontainer.ActiveObject;
                    // The lock follows the active object on every pass. With no active object the
                    // outline is unlocked and the entry records a null item.
                    poly.IsLocked = activeObject != null && activeObject.IsLocked;
                    MarkupItem mitem = activeObject != null ? Container[element.ID] : null;
                    if (mitem != null)
                    {
                        // The old attached shape is removed and its ID dropped from
                        // _attachedObjects before the rebuild, because the rebuild adds the ID
                        // with Dictionary.Add.
                        if (ShowAttachedObjects)
                        {
                            if (mitem.AttachedContent != null)
                            {
                                mitem.AttachedContent.RemoveFromCanvy(Canvy);
                                mitem.AttachedContentShown = false;
                                mitem.AttachedContent = null;
                            }
                            if (_attachedObjects.ContainsKey(mitem.ID))
                            {
                                _attachedObjects.Remove(mitem.ID);
                            }
                            UpdateHotspotAttachedObjects(mitem);
                        }
                        // A locked item is hidden. An unlocked item is shown again only when it is
                        // hidden and selected, the video is not playing and no tracking is
                        // running.
                        if (poly.IsLocked)
                        {
                            mitem.HideItem();
                        }
                        else
                        if (mitem.IsHidden && mitem.IsSelected && !ViewModel.MediaElement.IsPlaying && !ViewModel.IsAutoTracking && !ViewModel.IsManualTracking)
                        {
                            mitem.ShowItem();
                        }
                    }
                    // The stored item may be null; ClearHotspotAttachedObjects skips such entries.
                    _prevFrameElements.Add(new Tuple<MarkupElement, CanvyPoly, MarkupItem>(elementToUpdate, poly, mitem));
                    continue;
                }
                // The point count or size changed, so CreateHotspot replaces the old outline with
                // a new one.
                prev.Item2.RemoveFromCanvy(Canvy);
                _prevFrameElements.Remove(prev);
                CreateHotspot(element);
                
                MarkupItem item = Container[element.ID];
                // When the selected item's editable shape has a different vertex count from the
                // element, its shape is swapped for a new closed polygon built from the element's
                // points. The vertices sit at ZIndex 2, above the fill at 1. The item is shown
                // again only when no tracking is running.
                if (item != null && Container.SelectedItem != null && item.ID == Container.SelectedItem.ID && item.Shape.Points.Count != element.Points.Count)
                {
                    item.HideItem();
                    CanvyPoly poly = new CanvyPoly
                    {
                        ZIndex = 1,
                        Fill = Canvy.Brushes.Fill1,
                        Stroke = Canvy.Brushes.Stroke
                    };
                    foreach (Point p in element.Points)
                        poly.AddPoint(new CanvyPoint
                        {
                            Fill = poly.Fill,
                            Stroke = poly.Stroke,
                            ZIndex = 2,
                            Coordinates = new Point(p.X * Canvy.ActualWidth, p.Y * Canvy.ActualHeight)
                        }, false);
                    poly.UpdateGeometry();
                    poly.ClosePoly();
                    item.Shape = poly;
                    if (!ViewModel.IsAutoTracking && !ViewModel.IsManualTracking)
                        item.ShowItem();
                }

                continue;
            }
        }
        /// <summary>
        /// Builds an outline polygon for an element, with transparent edges and no events, and
        /// records it in _prevFrameElements. The element's MarkupMap, section, timeline and
        /// timeline container must all be non-null. When an active object exists, the matching
        /// container item gets its attached content rebuilt if ShowAttachedObjects is on. The
        /// item's own shape is then styled by the lock: a locked shape has no events, ZIndex 0, and
        /// transparent stroke and points.
        /// </summary>
        private void CreateHotspot(MarkupElement element)
        {
            MarkupSectionHotSpot section = element.MarkupMap.MarkupSection;
            var timeline = section.MarkupTimeline;
            var timelinecontainer = timeline.TimelineContainer;
            var activeObject = timelinecontainer.ActiveObject;

            var poly = new CanvyPoly
            {
                Fill = Canvy.Brushes.Fill1,
                Stroke = CanvyBrushes.Transparent,
                EnableEvents = false,
                ZIndex = 0,
            };
            foreach (var point in element.Points)
            {
                CanvyPoint canvypoint = new CanvyPoint()
                {
                    Coordinates = new Point(point.X * Canvy.ActualWidth, point.Y * Canvy.ActualHeight),
                    Fill = CanvyBrushes.Transparent,
                    Stroke = CanvyBrushes.Transparent,
                    EnableEvents = false,
                    ZIndex = 0
                };
                poly.AddPoint(canvypoint, false);
            }
            poly.UpdateGeometry();
            poly.ClosePoly();
            {
                MarkupItem mitem = null;
                // Without an active object the outline is drawn unlocked and recorded with a null
                // item.
                if (activeObject != null)
                {
                    bool isLocked = activeObject.IsLocked;
                    mitem = Container[element.ID];
                    if (mitem != null)
                    {
                        if (ShowAttachedObjects)
                        {
                            if (mitem.AttachedContent != null)
                            {
                                mitem.AttachedContent.RemoveFromCanvy(Canvy);
                                mitem.AttachedContentShown = false;
                                mitem.AttachedContent = null;
                            }
                            if (_attachedObjects.ContainsKey(mitem.ID))
                            {
                                _attachedObjects.Remove(mitem.ID);
                            }
                            UpdateHotspotAttachedObjects(mitem);
                        }
                        // Only a visible item is changed, and it is hidden when locked; a hidden
                        // item stays hidden either way.
                        if (mitem.Visibility == Visibility.Visible)
                            mitem.Visibility = isLocked ? Visibility.Hidden : Visibility.Visible;
                        CanvyShapeBase smitem = mitem.Shape;
                        if (smitem != null)
                        {
                            smitem.EnableEvents = !isLocked;
                            smitem.ZIndex = isLocked ? 0 : 1;
                            smitem.Stroke = isLocked ? CanvyBrushes.Transparent : Canvy.Brushes.Stroke;
                            foreach (CanvyPoint point in smitem.Points)
                            {
                                point.EnableEvents = !isLocked;
                                point.ZIndex = isLocked ? 0 : 1;
                                point.Fill = isLocked ? CanvyBrushes.Transparent : Canvy.Brushes.Stroke;
                                point.Stroke = isLocked ? CanvyBrushes.Transparent : Canvy.Brushes.Stroke;
                            }
                        }
                    }


                    poly.IsLocked = activeObject.IsLocked;
                }
                // The outline goes onto the canvas even when no item was found; its entry then
                // carries a null item.
                Canvy.CreateShape(poly);
                _prevFrameElements.Add(new Tuple<MarkupElement, CanvyPoly, MarkupItem>(element, poly, mitem));
            }
        }
        /// <summary>
        /// Builds the editing shape for an item's attached content by content type: a rectangle for
        /// a popup, an edge-anchored sidebar for a sidebar, and a rectangle holding the content's
        /// UI element for an image. Other types add nothing. item.ActiveObject must be non-null. In
        /// each handled case the shape is stored on the item and in _attachedObjects, but it is
        /// added to the canvas only when the item is selected and its content is not already shown.
        /// </summary>
        private void UpdateHotspotAttachedObjects(MarkupItem item)
        {
            var activeObject = item.ActiveObject;

            switch (activeObject.ContentType)
            {
                case ActiveObjectType.Popup:
                    {
                        var content = (ActiveContentPopup)activeObject.Content;
                        var rectangle = new CanvyRectangle
                        {
                            Coordinates = new Point(content.PositionX * Canvy.ActualWidth, content.PositionY * Canvy.ActualHeight),
                            RWidth = content.Width * Canvy.ActualWidth,
                            RHeight = content.Height * Canvy.ActualHeight,
                            Fill = new SolidColorBrush(content.Background),
                            ZIndex = 1
                        };
                        // Handle points use the rectangle's stroke brush for both fill and stroke;
                        // their ZIndex of 2 puts them above the rectangle's 1.
                        foreach (CanvyPoint point in rectangle.Points)
                        {
                            point.ZIndex = 2;
                            point.Fill = rectangle.Stroke;
                            point.Stroke = rectangle.Stroke;
                        }

                        if (item.IsSelected && !item.AttachedContentShown)
                        {
                            rectangle.AddToCanvy(Canvy);
                            item.AttachedContentShown = true;
                        }

                        item.AttachedContent = rectangle;
                        // Add throws if the ID is already present, so callers remove it first.
                        _attachedObjects.Add(item.ID, rectangle);
                        // Dragging writes the new position and size back to the popup content as
                        // surface fractions. Example: a rectangle at X 200 on an 800-pixel-wide
                        // surface stores PositionX 0.25.
                        rectangle.ShapeMoved += (sender, e) =>
                        {
                            content.PositionX = rectangle.Coordinates.X / Canvy.ActualWidth;
                            content.PositionY = rectangle.Coordinates.Y / Canvy.ActualHeight;
                            content.Width = rectangle.RWidth / Canvy.ActualWidth;
                            content.Height = rectangle.RHeight / Canvy.ActualHeight;
                            item.CheckButtonsVisibility(false);
                        };
                        // Resizing stores the same four values as moving does.
                        rectangle.ShapeResized += (sender, e) =>
                        {
                            content.PositionX = rectangle.Coordinates.X / Canvy.ActualWidth;
                            content.PositionY = rectangle.Coordinates.Y / Canvy.ActualHeight;
                            content.Width = rectangle.RWidth / Canvy.ActualWidth;
                            content.Height = rectangle.RHeight / Canvy.ActualHeight;
                            item.CheckButtonsVisibility(false);
                        };
                    }
                    break;
                case ActiveObjectType.Sidebar:
                    {
                        var content = (ActiveContentSidebar)activeObject.Content;
                        var sidebar = new CanvySidebar
                        {
                            Fill = new SolidColorBrush(content.Background),
                            ZIndex = 1,
                            MaxSize = Canvy.RenderSize
                        };
                        // The coordinate places the sidebar's inner edge Size of a surface
                        // dimension in from its side, centred along that side. Example: Right with
                        // Size 0.2 on a 1000 by 600 surface gives the point (800, 300).
                        switch (content.Location)
                        {
                            case ActiveContentSidebarLocation.Left:
                                sidebar.Layout = CanvyLayout.Left;
                                sidebar.Coordinates = new Point(content.Size * Canvy.ActualWidth, Canvy.ActualHeight / 2);
                                break;
                            case ActiveContentSidebarLocation.Top:
                                sidebar.Layout = CanvyLayout.Top;
                                sidebar.Coordinates = new Point(Canvy.ActualWidth / 2, content.Size * Canvy.ActualHeight);
                                break;
                            case ActiveContentSidebarLocation.Right:
                                sidebar.Layout = CanvyLayout.Right;
                                sidebar.Coordinates = new Point(Canvy.ActualWidth - content.Size * Canvy.ActualWidth, Canvy.ActualHeight / 2);
                                break;
                            case ActiveContentSidebarLocation.Bottom:
                                sidebar.Layout = CanvyLayout.Bottom;
                                sidebar.Coordinates = new Point(Canvy.ActualWidth / 2, Canvy.ActualHeight - content.Size * Canvy.ActualHeight);
                                break;
                        }

                        foreach (CanvyPoint point in sidebar.Points)
                        {
                            point.ZIndex = 2;
                            point.Fill = sidebar.Stroke;
                            point.Stroke = sidebar.Stroke;
                        }

                        if (item.IsSelected && !item.AttachedContentShown)
                        {
                            sidebar.AddToCanvy(Canvy);
                            item.AttachedContentShown = true;
                        }

                        item.AttachedContent = sidebar;
                        _attachedObjects.Add(item.ID, sidebar);
                        // Moving or resizing stores back only the thickness, as a surface
                        // fraction: the bounding width for left and right sidebars, the height for
                        // top and bottom ones.
                        sidebar.ShapeMoved += (sender, e) =>
                        {
                            switch (content.Location)
                            {
                                case ActiveContentSidebarLocation.Right:
                                case ActiveContentSidebarLocation.Left:
                                    content.Size = sidebar.BoundingRectangle.Width / Canvy.ActualWidth;
                                    break;
                                case ActiveContentSidebarLocation.Top:
                                case ActiveContentSidebarLocation.Bottom:
                                    content.Size = sidebar.BoundingRectangle.Height / Canvy.ActualHeight;
                                    break;
                            }
                            item.CheckButtonsVisibility(false);
                        };
                        sidebar.ShapeResized += (sender, e) =>
                        {
                            switch (content.Location)
                            {
                                case ActiveContentSidebarLocation.Right:
                                case ActiveContentSidebarLocation.Left:
                                    content.Size = sidebar.BoundingRectangle.Width / Canvy.ActualWidth;
                                    break;
                                case ActiveContentSidebarLocation.Top:
                                case ActiveContentSidebarLocation.Bottom:
                                    content.Size = sidebar.BoundingRectangle.Height / Canvy.ActualHeight;
                                    break;
                            }
                            item.CheckButtonsVisibility(false);
                        };
                    }
                    break;
                case ActiveObjectType.Image:
                    {
                        var content = (ActiveContentImage)activeObject.Content;
                        var rectangle = new CanvyRectangle
                        {
                            Coordinates = new Point(content.PositionX * Canvy.ActualWidth, content.PositionY * Canvy.ActualHeight),
                            RWidth = content.Width * Canvy.ActualWidth,
                            RHeight = content.Height * Canvy.ActualHeight,
                            Fill = Canvy.Brushes.Fill2,
                            ZIndex = 1
                        };
                        // Stretch true makes the image fill the rectangle, while false keeps its
                        // aspect ratio (Uniform). Content that is not an Image is placed
                        // unchanged.
                        var img = content.UIContent as Image;
                        if (img != null) img.Stretch = content.Stretch ? Stretch.Fill : Stretch.Uniform;
                        rectangle.SetContent(content.UIContent);
                        foreach (CanvyPoint point in rectangle.Points)
                        {
                            point.ZIndex = 2;
                            point.Fill = rectangle.Stroke;
                            point.Stroke = rectangle.Stroke;
                        }

                        if (item.IsSelected && !item.AttachedContentShown)
                        {
                            rectangle.AddToCanvy(Canvy);
                            item.AttachedContentShown = true;
                        }

                        item.AttachedContent = rectangle;
                        _attachedObjects.Add(item.ID, rectangle);
                        rectangle.ShapeMoved += (sender, e) =>
                        {
                            content.PositionX = rectangle.Coordinates.X / Canvy.ActualWidth;
                            content.PositionY = rectangle.Coordinates.Y / Canvy.ActualHeight;
                            content.Width = rectangle.RWidth / Canvy.ActualWidth;
                            content.Height = rectangle.RHeight / Canvy.ActualHeight;
                            item.CheckButtonsVisibility(false);
                        };
                        rectangle.ShapeResized += (sender, e) =>
                        {
                            content.PositionX = rectangle.Coordinates.X / Canvy.ActualWidth;
                            content.PositionY = rectangle.Coordinates.Y / Canvy.ActualHeight;
                            content.Width = rectangle.RWidth / Canvy.ActualWidth;
                            content.Height = rectangle.RHeight / Canvy.ActualHeight;
                            item.CheckButtonsVisibility(false);
                        };
                    }

                    break;
            }
        }


        /// <summary>
        /// Works like ClearHotspotTrash for timed figures. Each figure whose section ID has left
        /// the map is removed from the canvas and the registry, and its container item is set
        /// Hidden but kept in the container. Forbidden IDs keep their figures.
        /// </summary>
        private void ClearOnTimeTrash()
        {
            int[] createdIds = _createdOnTime.Keys.ToArray();
            int[] currentIds = _onTimeMarkup.Elements.Select(p => p.ID).ToArray();
            int[] removedIds = createdIds.Where(p => !currentIds.Contains(p)).ToArray();
            var elements = _createdOnTime.Where(p => removedIds.Contains(p.Key)).ToArray();
            foreach (KeyValuePair<int, CanvyFigure> element in elements)
            {
                if (Forbidden.Contains(element.Key))
                    continue;
                element.Value.RemoveFromCanvy(Canvy);
                MarkupItem mitem = Container[element.Key];
                if (mitem != null) mitem.Visibility = Visibility.Hidden;
                _createdOnTime.Remove(element.Key);
            }
        }
        /// <summary>
        /// Rebuilds the figure of each non-forbidden timed section and reapplies visibility and
        /// selection to its item; _onTimeMarkup must be non-null. Sections that already have a
        /// figure are rebuilt, and sections without one are created.
        /// </summary>
        private void UpdateOnTimeMarkup()
        {
            ClearOnTimeTrash();

            foreach (MarkupSectionOnTime section in _onTimeMarkup.Elements)
            {
                if (Forbidden.Contains(section.ID))
                    continue;
                // Read before the rebuild: CreateOnTime removes the old item from the container,
                // which clears the container's selection when that item was selected.
                MarkupItem selectedItem = Container.SelectedItem;
                if (_createdOnTime.ContainsKey(section.ID))
                {
                    var onTimeElement = _createdOnTime[section.ID];
                    // Sidebars skip the size and offset comparison and are removed and recreated
                    // directly.
                    if (onTimeElement is CanvySidebar)
                    {
                        onTimeElement.RemoveFromCanvy(Canvy);
                        _createdOnTime.Remove(section.ID);
                        CreateOnTime(section);
                    }
                    else
                    {
                        Rect prevRect = section.OnTimeElement.Rectangle;
                        Rect currentRect = onTimeElement.BoundingRectangle;
                        currentRect = new Rect(currentRect.X / Canvy.ActualWidth, prevRect.Y / Canvy.ActualHeight, prevRect.Width / Canvy.ActualWidth, prevRect.Height / Canvy.ActualHeight);
                        if (Math.Abs(prevRect.Width - currentRect.Width) < 1E-4 && Math.Abs(prevRect.Height - currentRect.Height) < 1E-4)
                        {
                            var curLocation = onTimeElement.Coordinates;
                            var prelocation = section.OnTimeElement.Rectangle.Location;
                            prelocation = new Point(prelocation.X * Canvy.ActualWidth, prelocation.Y * Canvy.ActualHeight);
                            var prevOffsetX = prelocation.X - curLocation.X;
                            var prevOffsetY = prelocation.Y - curLocation.Y;
                            if (Math.Abs(prevOffsetX) > 0.00001 || Math.Abs(prevOffsetY) > 0.00001)
                            {
                                onTimeElement.Move(new Point(prevOffsetX, prevOffsetY), false);
                            }
                        }
                        // Whatever the comparison decided, the figure leaves the canvas and the
                        // registry before CreateOnTime runs, because its Dictionary.Add needs the
                        // ID to be absent.
                        onTimeElement.RemoveFromCanvy(Canvy);
                        _createdOnTime.Remove(section.ID);
                        CreateOnTime(section);
                    }
                }
                else
                {
                    CreateOnTime(section);
                }

                // After the rebuild the container holds the new item for this ID, and its anchor
                // is re-centred on the shape.
                MarkupItem mitem = Container[section.ID];
                if (mitem != null)
                {
                    var center = mitem.Shape.Center;
                    mitem.Anchor = new Thickness(center.X, center.Y, 0, 0);
                    // Visibility is settled in order: the item is shown first, hidden again while
                    // any tracking runs, and set Hidden while an on-time item's video plays.
                    if (mitem.IsHidden)
                        mitem.ShowItem();
                    if (ViewModel.IsManualTracking || ViewModel.IsAutoTracking)
                        mitem.HideItem();
                    if (mitem.IsOnTime && ViewModel.MediaElement.IsPlaying)
                        mitem.Visibility = Visibility.Hidden;

                    // Restores the selection captured before the rebuild onto the new item.
                    if (selectedItem != null && mitem.ID == selectedItem.ID)
                    {
                        ViewModel.SelectedMarkupItem = mitem;
                    }


                }
            }
        }
        /// <summary>
        /// Creates the canvas figure and the MarkupItem for one timed section, replacing any
        /// container item with the same ID. Position and size come from element.Rectangle as
        /// surface fractions, except that a sidebar is placed from its Location and Size.
        /// element.ActiveObject must be non-null, and the ID must be absent from _createdOnTime.
        /// </summary>
        private void CreateOnTime(MarkupSectionOnTime section)
        {
            OnTimeElement element = section.OnTimeElement;
            Rect rect = element.Rectangle;

            var activeObject = element.ActiveObject;
            var isLocked = activeObject.IsLocked;
            var color = element.Background;

            CanvyFigure figure;
            
            if (activeObject.ContentType == ActiveObjectType.Sidebar)
            {
                var activeSidebar = (ActiveContentSidebar)activeObject.Content;
                var sidebar = new CanvySidebar
                {
                    Fill = new SolidColorBrush(color),
                    Stroke = Canvy.Brushes.Stroke,
                    EnableEvents = !isLocked,
                    ZIndex = isLocked ? 0 : 1,
                    MaxSize = Canvy.RenderSize
                };
                figure = sidebar;
                // Placement uses the same formulas as the attached sidebar in
                // UpdateHotspotAttachedObjects.
                switch (activeSidebar.Location)
                {
                    case ActiveContentSidebarLocation.Left:
                        sidebar.Layout = CanvyLayout.Left;
                        sidebar.Coordinates = new Point(activeSidebar.Size * Canvy.ActualWidth, Canvy.ActualHeight / 2);
                        break;
                    case ActiveContentSidebarLocation.Top:
                        sidebar.Layout = CanvyLayout.Top;
                        sidebar.Coordinates = new Point(Canvy.ActualWidth / 2, activeSidebar.Size * Canvy.ActualHeight);
                        break;
                    case ActiveContentSidebarLocation.Right:
                        sidebar.Layout = CanvyLayout.Right;
                        sidebar.Coordinates = new Point(Canvy.ActualWidth - activeSidebar.Size * Canvy.ActualWidth, Canvy.ActualHeight / 2);
                        break;
                    case ActiveContentSidebarLocation.Bottom:
                        sidebar.Layout = CanvyLayout.Bottom;
                        sidebar.Coordinates = new Point(Canvy.ActualWidth / 2, Canvy.ActualHeight - activeSidebar.Size * Canvy.ActualHeight);
                        break;
                }
            }
            else
            {
                // Example: a Rectangle of (0.1, 0.2, 0.5, 0.25) on an 800 by 600 surface gives a
                // figure at (80, 120) that is 400 wide and 150 high.
                var canvyRectangle = new CanvyRectangle
                {
                    Fill = new SolidColorBrush(color),
                    Stroke = Canvy.Brushes.Stroke,
                    EnableEvents = !isLocked,
                    ZIndex = isLocked ? 0 : 1,
                    Coordinates = new Point(rect.Location.X * Canvy.ActualWidth, rect.Location.Y * Canvy.ActualHeight),
                    RWidth = rect.Width * Canvy.ActualWidth,
                    RHeight = rect.Height * Canvy.ActualHeight
                };
                figure = canvyRectangle;
            }

            // True when the selected item's active object has this section's active object ID.
            // Only then, and only if unlocked, does the new item start visible.
            var isSelectedForEditing = ViewModel.SelectedMarkupItem != null && ViewModel.SelectedMarkupItem.ActiveObject != null
                && activeObject.ID == ViewModel.SelectedMarkupItem.ActiveObject.ID;
            var figureCenterPoint = figure.Center;
            var item = new MarkupItem
            {
                ActiveObject = activeObject,
                HasActiveObject = true,
                Shape = figure,
                MarkupControlViewModel = ViewModel,
                Anchor = new Thickness(figureCenterPoint.X, figureCenterPoint.Y, 0, 0),
                Visibility = isSelectedForEditing && !isLocked ? Visibility.Visible : Visibility.Hidden,
                IsOnTime = true,
                MarkupSection = section,
                ID = section.ID,
            };
            
            

            // An existing item with this ID has its shape and attached content taken off the
            // canvas and is then removed, so the container keeps one item per ID.
            MarkupItem contitem = Container[item.ID];
            if (contitem != null)
            {
                if (contitem.Shape != null)
                {
                    contitem.Shape.RemoveFromCanvy(Canvy);
                }
                if (contitem.AttachedContent != null)
                {
                    contitem.AttachedContent.RemoveFromCanvy(Canvy);
                }
                Container.Remove(contitem.ID);
            }
            Container.Add(item);

            var contentElement = element.Content;
            // Clicking the overlay content selects the new item. The handler of the previous
            // build is taken off first, so the content holds one such handler.
            if (contentElement != null)
            {
                MouseButtonEventHandler previous;
                if (_onTimeContentHandlers.TryGetValue(item.ID, out previous))
                    contentElement.PreviewMouseDown -= previous;
                MouseButtonEventHandler handler =
                    (e, a) =>
                    {
                        ViewModel.SelectedMarkupItem = item;
                    };
                _onTimeContentHandlers[item.ID] = handler;
                contentElement.PreviewMouseDown += handler;
            }

            // Handle points use the figure's stroke brush. Locked figures get inert points at
            // ZIndex 0; unlocked figures get points at 2, above the figure's 1.
            foreach (CanvyPoint point in figure.Points)
            {
                point.Fill = figure.Stroke;
                point.Stroke = figure.Stroke;
                point.EnableEvents = !isLocked;
                point.ZIndex = isLocked ? 0 : 2;
            }

            // Only image content is placed inside the figure; other types show just the coloured
            // shape.
            if (activeObject.ContentType == ActiveObjectType.Image)
                figure.SetContent(element.Content);

            // The figure's lock follows the active object, in line with the event and ZIndex
            // settings above.
            figure.IsLocked = isLocked;
            Canvy.CreateShape(figure);
            _createdOnTime.Add(item.ID, figure);

            // Dragging or resizing writes the new rectangle back to the section through
            // UpdateOnTimeTimeline, using the ID captured here.
            figure.ShapeMoved += (sender, e) =>
            {
                UpdateOnTimeTimeline(item.ID, figure);
            };
            figure.ShapeResized += (sender, e) =>
            {
                UpdateOnTimeTimeline(item.ID, figure);
            };
        }
        /// <summary>
        /// Stores a figure's pixel bounds on its section as surface fractions, then copies that
        /// element's background to every timed section in the same timeline. It returns without
        /// changes when DataModel has no timelines or the ID is not a timed section. Example:
        /// bounds of (200, 150, 400, 300) on an 800 by 600 surface store (0.25, 0.25, 0.5, 0.5).
        /// </summary>
        private void UpdateOnTimeTimeline(int id, CanvyFigure figure)
        {
            if (DataModel.Timelines == null)
                return;
            var section = DataModel.GetSection(id) as MarkupSectionOnTime;
            if (section == null)
                return;
            var element = section.OnTimeElement;
            Rect rect = figure.BoundingRectangle;

            element.Rectangle = new Rect(rect.X / Canvy.ActualWidth, rect.Y / Canvy.ActualHeight, rect.Width / Canvy.ActualWidth, rect.Height / Canvy.ActualHeight);
            Types.MarkupTimeline timeline = section.MarkupTimeline;
            // Sections in the timeline that are not timed sections are skipped.
            foreach (MarkupSection current in timeline.Sections)
            {
                var onTimeSection = current as MarkupSectionOnTime;
                if (onTimeSection == null)
                    continue;
                onTimeSection.OnTimeElement.Background = element.Background;
            }
        }
    }
}
