using System.Collections.Generic;
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Model
{
    /// <summary>
    /// A span of video frames over which the same markup sections are shown.
    /// </summary>
    public sealed class Frame
    {
        public Frame()
        {
            Sections = new List<MarkupSection>();
        }

        public int Start { get; set; }

        public int Duration { get; set; }

        /// <summary>
        /// The frame after the last one, e.g. start 10 with duration 5 gives 15.
        /// </summary>
        public int End
        {
            get { return Start + Duration; }
        }

        public List<MarkupSection> Sections { get; private set; }
    }
}
