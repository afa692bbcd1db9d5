/*
 * A serializable timeline of markup sections under one id. Adding a section stamps it with the
 * timeline's current ID and a reference back to the timeline. Changing ID pushes the new value
 * into every section, and into a hotspot's map and elements. The indexer finds the single section
 * that covers a frame. StartingFrame and EndFrame span all sections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using VideoEditor.Common;

namespace VideoEditor.Components.Markup.Types
{
    [Serializable]
    public sealed class MarkupTimeline : ModelBase
    {
        private readonly ObservableCollection<MarkupSection> _sections;
        private int _id;
        private TimelineContainer _timelineContainer;

        public MarkupTimeline()
        {
            _sections = new ObservableCollection<MarkupSection>();
        }

        public TimelineContainer TimelineContainer
        {
            get
            {
                return _timelineContainer;
            }
            set
            {
                _timelineContainer = value;
                // Also points the container's Timeline back here. A null value throws on this
                // line.
                value.Timeline = this;
            }
        }

        public ObservableCollection<MarkupSection> Sections
        {
            get
            {
                return _sections;
            }
        }

        public int ID
        {
            get { return _id; }
            set
            {
                // An unchanged value skips passing the ID down to every section.
                if (_id == value)
                {
                    return;
                }
                _id = value;
                SetID(_id);
            }
        }

        public MarkupSection this[int frameNumber]
        {
            get
            {
                // Both ends are inclusive, so a section from 10 to 20 covers frames 10 and 20. No
                // match gives null, and overlapping sections throw.
                var res = _sections.Where(p => p.StartingFrame <= frameNumber && frameNumber <= p.EndFrame).ToArray();
                if (res.Length == 0) return null;
                if (res.Length > 1) throw new ApplicationException(String.Format("Multiple markup sections for frame {0}!", frameNumber));
                return res[0];
            }
        }

        public int StartingFrame
        {
            get
            {
                // Min, and Max in EndFrame, throw on an empty collection.
                return _sections.Min(p => p.StartingFrame);
            }
        }

        public int EndFrame
        {
            get
            {
                return _sections.Max(p => p.EndFrame);
            }
        }

        private void SetID(int id)
        {
            foreach (var section in _sections)
            {
                section.ID = id;
                // The outlines of a hotspot carry the id as well.
                var hotspot = section as MarkupSectionHotSpot;
                if (hotspot != null && hotspot.MarkupMap != null)
                {
                    hotspot.MarkupMap.ID = id;
                    foreach (var element in hotspot.MarkupElements)
                        element.ID = id;
                }
            }
        }

        public void AddMarkupSection(MarkupSection markupSection)
        {
            // A section with a negative start or a duration below 1 is silently not added.
            if (markupSection.StartingFrame < 0 || markupSection.Duration < 1) return;

            markupSection.ID = ID;
            markupSection.MarkupTimeline = this;

            _sections.Add(markupSection);
        }

        public void RemoveMarkupSection(MarkupSection markupSection)
        {
            // Only takes the section out of the collection. Its ID and timeline reference stay as
            // they were set.
            _sections.Remove(markupSection);
        }
    }
}
