using System.Collections.ObjectModel;
using System.Linq;
using VideoEditor.Commands;
using VideoEditor.Components.MarkupTimeline;
using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Components.MarkupTimelineObject
{
    /// <summary>
    /// One active object on the markup timeline: its runs of adjoining markup sections, as the
    /// containers the view moves and resizes. The first change of a drag keeps the container's
    /// old bounds in EditedContainer; SaveChanges hands them to SaveSectionChangesCommand.
    /// </summary>
    public sealed class MarkupTimelineObjectModel : ViewModelBase
    {
        private readonly ObservableCollection<TimelineSectionContainer> _sections = new ObservableCollection<TimelineSectionContainer>();
        private int _editedIndex = -1;

        public MarkupTimelineObjectModel(MarkupTimelineModel timelineModel, ActiveObject activeObject)
        {
            TimelineModel = timelineModel;
            ActiveObject = activeObject;
            BuildSections();
        }

        public MarkupTimelineModel TimelineModel { get; private set; }

        public ActiveObject ActiveObject { get; private set; }

        public Markup.Types.TimelineContainer Timeline
        {
            get { return ActiveObject.Markup; }
        }

        public ObservableCollection<TimelineSectionContainer> Sections
        {
            get { return _sections; }
        }

        /// <summary>
        /// The bounds the edited container had before the drag; null while nothing is edited.
        /// </summary>
        public TimelineSectionContainer EditedContainer { get; private set; }

        /// <summary>
        /// Tells the view to end a drag.
        /// </summary>
        public bool ForceMouseRelease { get; set; }

        /// <summary>
        /// Makes one container of each run of sections that follow each other without a gap.
        /// </summary>
        public void BuildSections()
        {
            _sections.Clear();
            TimelineSectionContainer container = null;
            foreach (var section in Timeline.Timeline.Sections.OrderBy(s => s.StartingFrame))
            {
                if (container == null || section.StartingFrame != container.EndFrame)
                {
                    container = new TimelineSectionContainer { Model = this, IsChanging = true, StartingFrame = section.StartingFrame };
                    _sections.Add(container);
                }
                container.MarkupSections.Add(section);
                container.Duration = section.EndFrame - container.StartingFrame;
            }
            foreach (var item in _sections)
            {
                item.IsChanging = false;
            }
        }

        public void CaptureContainer(TimelineSectionContainer container)
        {
            Capture(_sections.IndexOf(container), container.StartingFrame, container.Duration);
        }

        public void CaptureContainer(TimelineSegment segment)
        {
            Capture(-1, segment.StartingFrame, segment.Duration);
        }

        /// <summary>
        /// Records the edit of the captured container as one undoable step.
        /// </summary>
        public void SaveChanges()
        {
            if (EditedContainer == null)
            {
                return;
            }

            if (_editedIndex >= 0)
            {
                var command = new SaveSectionChangesCommand { TimelineModel = TimelineModel };
                command.ProcessMarkup(ActiveObject.ID, _editedIndex);
            }

            EditedContainer = null;
            _editedIndex = -1;
        }

        /// <summary>
        /// Only the first change of a drag is kept.
        /// </summary>
        private void Capture(int index, int startingFrame, int duration)
        {
            if (EditedContainer != null)
            {
                return;
            }

            _editedIndex = index;
            EditedContainer = new TimelineSectionContainer { Model = this, IsChanging = true, StartingFrame = startingFrame, Duration = duration };
        }
    }
}
