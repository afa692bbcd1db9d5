using System;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// Joins an active object to the timeline of its markup sections.
    /// </summary>
    public sealed class TimelineContainer : ICloneable, IDisposable
    {
        private int _id;

        /// <summary>
        /// The id of the active object; its timeline and sections take it too.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                _id = value;
                if (Timeline != null)
                    Timeline.ID = value;
            }
        }

        public ActiveObject ActiveObject { get; set; }

        public MarkupTimeline Timeline { get; set; }

        public bool IsBlocked { get; set; }

        /// <summary>
        /// The newer name of IsBlocked.
        /// </summary>
        public bool IsLocked
        {
            get { return IsBlocked; }
            set { IsBlocked = value; }
        }

        /// <summary>
        /// A copy with its own timeline holding copies of the sections.
        /// </summary>
        public object Clone()
        {
            var clone = (TimelineContainer)MemberwiseClone();
            clone.Timeline = new MarkupTimeline { ID = Timeline.ID };
            foreach (var section in Timeline.Sections)
            {
                var sectionClone = (MarkupSection)section.Clone();
                sectionClone.MarkupTimeline = clone.Timeline;
                clone.Timeline.Sections.Add(sectionClone);
            }
            clone.Timeline.TimelineContainer = clone;
            return clone;
        }

        /// <summary>
        /// Lets go of the active object; whoever adds the object again links it anew.
        /// </summary>
        public void Dispose()
        {
            ActiveObject = null;
        }
    }
}
