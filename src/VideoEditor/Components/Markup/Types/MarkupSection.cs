using System;

namespace VideoEditor.Components.Markup.Types
{
    /// <summary>
    /// A range of frames of an active object's timeline: from StartingFrame up to, not including,
    /// EndFrame.
    /// </summary>
    public abstract class MarkupSection : ICloneable
    {
        /// <summary>
        /// The id of the active object the section belongs to.
        /// </summary>
        public int ID { get; set; }

        public int StartingFrame { get; set; }

        public int Duration { get; set; }

        /// <summary>
        /// The frame after the last one, e.g. start 10 with duration 5 gives 15.
        /// </summary>
        public int EndFrame
        {
            get { return StartingFrame + Duration; }
        }

        public MarkupTimeline MarkupTimeline { get; set; }

        public abstract MarkupType MarkupType { get; }

        public bool ContainsFrame(int frame)
        {
            return frame >= StartingFrame && frame < EndFrame;
        }

        /// <summary>
        /// A copy that shares the markup it shows.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Cuts the section at a frame into the copies before it and from it on. Either is null
        /// when empty; e.g. 10..20 split at 15 gives 10..15 and 15..20.
        /// </summary>
        public MarkupSection[] Split(int frame)
        {
            var parts = new MarkupSection[2];
            if (frame > StartingFrame)
            {
                parts[0] = (MarkupSection)Clone();
                parts[0].Duration = Math.Min(frame, EndFrame) - StartingFrame;
            }
            if (frame < EndFrame)
            {
                parts[1] = (MarkupSection)Clone();
                parts[1].StartingFrame = Math.Max(frame, StartingFrame);
                parts[1].Duration = EndFrame - parts[1].StartingFrame;
            }
            return parts;
        }
    }
}
