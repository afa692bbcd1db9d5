/*
 * Event data that pairs a set of markup sections with a ProjectChange value; callers set both
 * properties after using the empty constructor.
 */
using System;
using System.Collections.Generic;
using VideoEditor.Components;
using VideoEditor.Components.Markup.Types;

namespace VideoEditor
{
    public sealed class MarkupSectionsEventArgs : EventArgs
    {
        /// <summary>
        /// CollectionReference to a collection of MarkupSections
        /// </summary>
        public IEnumerable<MarkupSection> Sections { get; set; }

        /// <summary>
        /// Holds its type's default value until a caller assigns it.
        /// </summary>
        public ProjectChange Type { get; set; }
        public MarkupSectionsEventArgs() { }
    }
}
