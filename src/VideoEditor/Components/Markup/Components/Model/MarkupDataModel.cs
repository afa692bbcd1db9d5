/*
 * Holds a collection of timeline containers, each wrapping a markup timeline of sections, along
 * with a current frame number that most queries measure against. The composite methods flatten
 * every timeline's on-time or hotspot sections, keep those that cover the current frame, and merge
 * them into one result. SplitSection cuts a section at the current frame into an optional leading
 * piece, a one-frame middle piece and an optional trailing piece. It then stretches each section's
 * duration up to the next section's start. Dispose disposes each container and drops the
 * collection, after which the composite queries return null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using VideoEditor.Components.Markup.Types;


namespace VideoEditor.Components.Markup.Components.Model
{
    [Serializable]
    public sealed class MarkupDataModel : IDisposable
    {
        /// <summary>
        /// This is the reference frame for GetSection, SplitSection, CreateCurrentMarkup and both
        /// composite queries.
        /// </summary>
        private int _frameNumber;
        private MarkupToolType _markupToolType;
        private ObservableCollection<TimelineContainer> _timelineContainers;


        public MarkupDataModel()
        {
            _timelineContainers = new ObservableCollection<TimelineContainer>();
        }

        public ObservableCollection<TimelineContainer> Timelines
        {
            get { return _timelineContainers; }
        }

        /// <summary>
        /// XmlIgnore keeps the disposed flag out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public bool IsDisposed { get; private set; }

        public int FrameNumber
        {
            get { return _frameNumber; }
            set
            {
                if (_frameNumber == value) return;

                _frameNumber = value;
            }
        }

        public TimelineContainer this[int id]
        {
            get
            {
                // If several containers share an ID, the first one in collection order wins, and
                // an unknown ID gives null.
                var containers = _timelineContainers.Where(p => p.ID == id).ToArray();
                if (containers.Length == 0)
                    return null;
                return containers[0];
            }
        }

        public MarkupToolType MarkupToolType
        {
            get { return _markupToolType; }
            set
            {
                if (_markupToolType == value) return;

                _markupToolType = value;
            }
        }

        public void Dispose()
        {
            // Nulling the collection below makes any later call, such as the finalizer's after an
            // explicit Dispose, return here.
            if (_timelineContainers == null) return;
            foreach (TimelineContainer item in _timelineContainers)
                item.Dispose();
            _timelineContainers = null;
            IsDisposed = true;
        }

        ~MarkupDataModel()
        {
            Dispose();
        }

        public OnTimeMap GetCompositeOnTime()
        {
            if (_timelineContainers == null)
                return null;

            var elements = _timelineContainers.Select(p => p.Timeline)
                     .SelectMany(p => p.Sections.OfType<MarkupSectionOnTime>())
                     .Where(p => p.ContainsFrame(FrameNumber)).ToArray();
            // Returns null instead of an empty map when no on-time section covers the current
            // frame.
            if (elements.Length == 0)
                return null;

            var result = new OnTimeMap();
            result.Elements = elements;
            return result;
        }

        public MarkupMap GetCompositeHotspot()
        {
            if (_timelineContainers == null)
                return null;

            // Keeps only hotspot sections that have a map and cover the current frame.
            var markups = _timelineContainers.Select(p => p.Timeline)
                .SelectMany(p => p.Sections.OfType<MarkupSectionHotSpot>())
                .Where(p => p.MarkupMap != null && p.ContainsFrame(FrameNumber))
                .Select(p => p.MarkupMap)
                .ToArray();

            if (markups.Length == 0)
                return null;


            // Maps with a null element list are skipped, and the surviving elements are copied
            // into a fresh MarkupMap.
            var elements = markups.Where(p => p.MarkupElements != null).SelectMany(p => p.MarkupElements).ToArray();
            if (elements.Length == 0)
                return null;

            var result = new MarkupMap();
            foreach (var element in elements)
                result.AddMarkupElement(element);
            return result;
        }

        public MarkupSectionHotSpot CreateCurrentMarkup()
        {
            // Builds a one-frame hotspot section at the current frame on a new timeline.
            // Everything uses ID -1, which is also the "all timelines" value of CheckFixTimelines.
            MarkupMap markup = new MarkupMap { ID = -1 };
            MarkupSectionHotSpot range = new MarkupSectionHotSpot
                { StartingFrame = FrameNumber, Duration = 1, ID = -1 };
            range.SetMarkupMap(markup);
            Types.MarkupTimeline timeline = new Types.MarkupTimeline()
                { ID = -1 };
            range.MarkupTimeline = timeline;
            timeline.Sections.Add(range);
            AddMarkupTimeline(timeline);
            return range;
        }

        public MarkupSection GetSection(int id)
        {
            // Collects the sections of every timeline with this ID.
            var sections = _timelineContainers
                .Select(p => p.Timeline)
                .Where(p => p.ID == id)
                .SelectMany(p => p.Sections)
                .ToArray();

            // Prefers the section containing the current frame and falls back to the one
            // containing the previous frame. SingleOrDefault throws if more than one section
            // matches.
            return sections.SingleOrDefault(p => p.ContainsFrame(FrameNumber)) ??
                   sections.SingleOrDefault(p => p.ContainsFrame(FrameNumber - 1));
        }

        public MarkupSection SplitSection(MarkupSection section)
        {
            // A section that is already exactly the current frame needs no split.
            if (section.StartingFrame == FrameNumber && section.Duration == 1)
                return section;

            // The section's ID is used as the container ID, so sections carry the ID of their
            // timeline.
            var timelineContainer = this[section.ID];
            var markupTimeline = timelineContainer.Timeline;

            var sections = markupTimeline.Sections;


            int endFrame = section.EndFrame;
            // The index is recorded before removal so the pieces are reinserted in place and in
            // order.
            int index = markupTimeline.Sections.IndexOf(section);
            sections.Remove(section);
            // Split yields two entries, and either may be null.
            var parts = section.Split(FrameNumber);

            // Part 1
            var part1 = parts[0];
            if (part1 != null)
                sections.Insert(index++, part1);

            // Part 2
            MarkupSection part2;

            if (section is MarkupSectionHotSpot)
            {
                part2 = (MarkupSectionHotSpot) section.Clone();
                part2.ID = section.ID;
                part2.MarkupTimeline = markupTimeline;
                part2.Duration = 1;
                // Example: if part1 ends at frame 14, the middle piece covers 14 to 15. With no
                // part1, it starts at the original start.
                part2.StartingFrame = part1 != null ? part1.EndFrame : section.StartingFrame;
            }
            else
            {
                part2 = ((MarkupSectionOnTime) section.Clone());
                part2.ID = section.ID;
                part2.MarkupTimeline = markupTimeline;
                part2.Duration = 1;
                part2.StartingFrame = part1 != null ? part1.EndFrame : section.StartingFrame;
            }
            sections.Insert(index++, part2);

            // Part 3
            var part3 = parts[1];
            if (part3 != null)
            {
                // The trailing piece is re-anchored after the middle piece but keeps the original
                // end. With an original end of 20, it starts at 15 and lasts 5 frames. A zero or
                // negative length drops it.
                part3.StartingFrame = part2.EndFrame;
                part3.Duration = endFrame - part3.StartingFrame;
                if(part3.Duration > 0)
                    sections.Insert(index, part3);
            }

            // Closes any gaps or overlaps the reinserted pieces left against their neighbours.
            CheckFixTimeline(markupTimeline);

            return part2;
        }

        private void CheckFixTimeline(Types.MarkupTimeline markupTimeline)
        {
            // Each section's duration is set so it ends where the next one starts, and the last
            // section is left as is. Starts of 0, 5 and 12 give durations of 5 and 7. This relies
            // on sections being in start order.
            for (int i = 0; i < markupTimeline.Sections.Count - 1; i++)
            {
                var fromSection = markupTimeline.Sections[i];
                var toSection = markupTimeline.Sections[i + 1];
                fromSection.Duration = toSection.StartingFrame - fromSection.StartingFrame;
            }
        }

        public void CheckFixTimelines(int id = -1)
        {
            // An ID of -1 repairs every timeline. Otherwise every container with a matching ID is
            // repaired.
            if (id == -1)
            {
                foreach (var container in _timelineContainers)
                {
                    CheckFixTimeline(container.Timeline);
                }
                return;
            }

            foreach (var container in _timelineContainers)
            {
                if (container.ID == id)
                {
                    CheckFixTimeline(container.Timeline);
                }
            }
        }

        public void AddMarkupTimeline(Types.MarkupTimeline markupTimeline)
        {
            // The container takes the timeline's ID and is linked back from the timeline.
            // Duplicate IDs are not checked.
            TimelineContainer timelineContainer = new TimelineContainer { ID = markupTimeline.ID, Timeline = markupTimeline };
            markupTimeline.TimelineContainer = timelineContainer;
            _timelineContainers.Add(timelineContainer);
        }

        public void RemoveMarkupTimeline(Types.MarkupTimeline markupTimeline)
        {
            // SingleOrDefault throws when two containers share the ID. The removed container is
            // not disposed here.
            TimelineContainer timelineContainer =
                _timelineContainers.SingleOrDefault(p => p.ID == markupTimeline.ID);
            if (timelineContainer == null)
                return;
            _timelineContainers.Remove(timelineContainer);
        }
    }
}
