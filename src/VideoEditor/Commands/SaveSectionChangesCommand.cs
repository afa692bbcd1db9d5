/*
 * Undoable commit of a new start and duration for one section container on an active object's
 * markup timeline, together with the markup sections inside it. ProcessMarkup takes the new values
 * from the container and the previous ones from EditedContainer, then records the command with the
 * action manager. The first ExecuteCore run applies the new container values and fits the inner
 * sections to them. It stores old and new section starts and durations, and any removed sections,
 * keyed by index in the timeline's Sections list. Later runs replay the stored new values, and
 * UnExecuteCore reinserts removed sections, restores old values and resets the container.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GuiLabs.Undo;
using VideoEditor.Components.Markup.Types;
using VideoEditor.Components.MarkupTimelineObject;

namespace VideoEditor.Commands
{
    /// <summary>
    ///     Channges section borders
    /// </summary>
    public sealed class SaveSectionChangesCommand : ActionCommand
    {
        /// <summary>
        /// The four value maps hold old and new section durations and starts, keyed by index in the
        /// timeline's Sections list with any removed sections still in place; undo writes the old
        /// ones, redo the new ones.
        /// </summary>
        private readonly Dictionary<int, int> _durationValues = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _newDurationValues = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _startingValues = new Dictionary<int, int>();
        private readonly Dictionary<int, int> _newStartingValues = new Dictionary<int, int>();
        /// <summary>
        /// Sections removed on the first run, keyed by their index before removal, so undo can
        /// insert each back at that place.
        /// </summary>
        private readonly Dictionary<int, MarkupSection> _removedItems = new Dictionary<int, MarkupSection>();
        private int _activeObjectID;
        /// <summary>
        /// False until the first ExecuteCore; once set, ExecuteCore replays the stored maps instead
        /// of computing changes.
        /// </summary>
        private bool _isExecuted;
        private int _newDurationValue;
        private int _newStartingValue;

        /// <summary>
        /// Container values taken from EditedContainer at record time; comparing them with the new
        /// values picks the move, end-resize or start-resize case, and undo restores them.
        /// </summary>
        private int _previousDurationValue;
        private int _previousStartingValue;
        private int _sectionNumber;

        /// <summary>
        ///     Sets timeline model of active
        /// </summary>
        public VideoEditor.Components.MarkupTimeline.MarkupTimelineModel TimelineModel { get; set; }

        /// <summary>
        ///     Commands timeline to edit some section using new boundaries
        /// </summary>
        /// <param name="activeObjectID">ID of edited object</param>
        /// <param name="sectionNumber">ID of edited section</param>

        public void ProcessMarkup(int activeObjectID, int sectionNumber)
        {
            _activeObjectID = activeObjectID;
            _sectionNumber = sectionNumber;
            // ObjectModels and Sections are indexed directly, so both numbers must still be valid
            // when the command is recorded and each time it runs later.
            MarkupTimelineObjectModel markupObject = TimelineModel.ObjectModels[_activeObjectID];
            _newDurationValue = markupObject.Sections[_sectionNumber].Duration;
            _previousDurationValue = markupObject.EditedContainer.Duration;
            _newStartingValue = markupObject.Sections[_sectionNumber].StartingFrame;
            _previousStartingValue = markupObject.EditedContainer.StartingFrame;

            TimelineModel.MainWindowModel.ActionManager.RecordAction(this);
        }

        #region ICommand overrides

        protected override void ExecuteCore()
        {
            MarkupTimeline timeline = TimelineModel.ObjectModels[_activeObjectID].Timeline.Timeline;
            TimelineSectionContainer container = TimelineModel.ObjectModels[_activeObjectID].Sections[_sectionNumber];
            // The container's own boundaries are set on every run, first or replay, while
            // IsChanging is true; it is cleared only after the sections are handled.
            container.IsChanging = true;
            container.StartingFrame = _newStartingValue;
            container.Duration = _newDurationValue;
            // Section changes are computed only on the first run; Dictionary.Add throws on a
            // second insert of the same key, so the maps must be filled exactly once.
            if (!_isExecuted)
            {
                _isExecuted = true;

                // An empty container needs no section work; only its own boundaries change.
                if (container.MarkupSections.Count > 0)
                {
                    // Same duration means the container was moved. Example: container start 100
                    // with the first section at 90 gives a difference of 10, and every section
                    // shifts by 10 and keeps its length.
                    if (_previousDurationValue == _newDurationValue)
                    {
                        // Moving the container to left or to right
                        var difference = container.StartingFrame -
                            container.MarkupSections.First().StartingFrame;
                        if (difference != 0)
                        {
                            foreach (MarkupSection section in container.MarkupSections)
                            {
                                int index = timeline.Sections.IndexOf(section);

                                _startingValues.Add(index, section.StartingFrame);

                                section.StartingFrame += difference;

                                _newStartingValues.Add(index, section.StartingFrame);
                            }
                        }
                    }
                    else if (_previousStartingValue == _newStartingValue)
                    {
                        // Changing the size of the container
                        int sectionsEndFrame = container.MarkupSections.Last().EndFrame;
                        // The start is unchanged, so only the end moved. A negative difference
                        // means the end shrank below the last section's end, a positive one means
                        // it grew past it, and zero needs nothing.
                        int endDifference = container.EndFrame - sectionsEndFrame;
                        if (endDifference < 0)
                        {
                            // Selects all sections that are wider than the new boundaries 
                            List<MarkupSection> toChange =
                                container.MarkupSections.Where(s => s.EndFrame > container.EndFrame)
                                         .ToList();

                            // Selects those that are completely out of the new boundaries 
                            List<MarkupSection> toBeRemoved =
                                toChange.Where(
                                    s => s.StartingFrame >= container.EndFrame && s.EndFrame > container.EndFrame)
                                        .ToList();

                            // Selects those sections that are wider, but end in the boundaries 
                            List<MarkupSection> toBeResized = toChange.Except(toBeRemoved).ToList();

                            // Example: container end 150, sections 120 to 160 and 160 to 180; the
                            // second starts at or after 150 and is removed, and the first is cut
                            // to duration 30.
                            if (toBeRemoved.Count > 0)
                            {
                                // Remove selected sections
                                foreach (MarkupSection section in toBeRemoved)
                                {
                                    // Indexes are read before any removal, so each key is the
                                    // section's original position.
                                    int index = timeline.Sections.IndexOf(section);
                                    _removedItems.Add(index, section);
                                }
                                foreach (MarkupSection section in toBeRemoved)
                                {
                                    timeline.RemoveMarkupSection(section);
                                }
                                // Sections are dropped both from the timeline and from the
                                // container's own list, so the container no longer holds them.
                                container.MarkupSections.RemoveAll(toBeRemoved.Contains);
                            }

                            if (toBeResized.Count > 0)
                            {
                                // Resize remaining list of sections
                                foreach (MarkupSection section in toBeResized)
                                {
                                    // Select the section and resize it
                                    int index = timeline.Sections.IndexOf(section);
                                    _durationValues.Add(index, section.Duration);
                                    section.Duration = container.EndFrame - section.StartingFrame;
                                    _newDurationValues.Add(index, section.Duration);
                                }
                            }
                        }
                        else if (endDifference > 0)
                        {
                            // Extending the size of last section in the container
                            MarkupSection lastSection = container.MarkupSections.Last();
                            int index = timeline.Sections.IndexOf(lastSection);
                            _durationValues.Add(index, lastSection.Duration);
                            lastSection.Duration += endDifference;
                            _newDurationValues.Add(index, lastSection.Duration);
                        }
                    }
                    else
                    {
                        // Changing the beginning of the container
                        int sectionsStart = container.MarkupSections.First().StartingFrame;
                        // Negative when the new start is past the first section's start (trim),
                        // positive when it is before it (extend).
                        int startingDifference = sectionsStart - container.StartingFrame;
                        if (startingDifference < 0)
                        {
                            // Selects all sections that are ealier than the new start of the container 
                            List<MarkupSection> toChange =
                                container.MarkupSections.Where(s => s.StartingFrame < container.StartingFrame)
                                         .ToList();

                            // Selects those that are completely out of the new boundaries 
                            List<MarkupSection> toBeRemoved =
                                toChange.Where(
                                    s => s.EndFrame <= container.StartingFrame && s.StartingFrame < container.StartingFrame)
                                        .ToList();

                            // Selects those sections that are wider, but end in the boundaries 
                            List<MarkupSection> toBeResized = toChange.Except(toBeRemoved).ToList();

                            // Example: container start becomes 100, sections 80 to 95 and 95 to
                            // 130; the first ends at or before 100 and is removed, and the second
                            // becomes start 100, duration 30, keeping its end.
                            if (toBeRemoved.Count > 0)
                            {
                                // Remove selected sections 
                                foreach (MarkupSection section in toBeRemoved)
                                {
                                    _removedItems.Add(timeline.Sections.IndexOf(section), section);
                                }
                                foreach (MarkupSection section in toBeRemoved)
                                {
                                    timeline.RemoveMarkupSection(section);
                                }
                                // Removal happens before the resize loop, which is why the resize
                                // indexes need the removed count added back.
                                container.MarkupSections.RemoveAll(toBeRemoved.Contains);
                            }

                            if (toBeResized.Count > 0)
                            {
                                // Resize remaining list of sections
                                foreach (MarkupSection section in toBeResized)
                                {
                                    // Select the section and resize it. The removed sections all
                                    // lay before it, so they are counted back in: undo and redo
                                    // work on the list with them in place.
                                    int index = timeline.Sections.IndexOf(section) + toBeRemoved.Count;
                                    _startingValues.Add(index, section.StartingFrame);
                                    _durationValues.Add(index, section.Duration);
                                    int newDuration = section.EndFrame - container.StartingFrame;
                                    section.StartingFrame = container.StartingFrame;
                                    section.Duration = newDuration;
                                    _newStartingValues.Add(index, section.StartingFrame);
                                    _newDurationValues.Add(index, section.Duration);
                                }
                            }
                        }
                        else if (startingDifference > 0)
                        {
                            // Extending the size of first section in the container
                            MarkupSection firstSection = container.MarkupSections.First();
                            // Example: the first section starts at 100 and the container start
                            // becomes 80; the difference is 20, so the section starts at 80 and
                            // its duration grows by 20, keeping its end.
                            int index = timeline.Sections.IndexOf(firstSection);
                            _startingValues.Add(index, firstSection.StartingFrame);
                            _durationValues.Add(index, firstSection.Duration);
                            firstSection.StartingFrame -= startingDifference;
                            firstSection.Duration += startingDifference;
                            _newStartingValues.Add(index, firstSection.StartingFrame);
                            _newDurationValues.Add(index, firstSection.Duration);
                        }
                    }
                }
            }
            else
            {
                // recover all changes
                ObservableCollection<MarkupSection> sections = timeline.Sections;
                // Redo path: new values are written by index while the removed sections are still
                // in the list, matching how the keys were taken; only then are those sections
                // removed again.
                if (sections.Count > 0)
                {
                    if (_newStartingValues.Count > 0)
                    {
                        foreach (KeyValuePair<int, int> change in _newStartingValues)
                        {
                            timeline.Sections[change.Key].StartingFrame = change.Value;
                        }
                    }

                    if (_newDurationValues.Count > 0)
                    {
                        foreach (KeyValuePair<int, int> change in _newDurationValues)
                        {
                            timeline.Sections[change.Key].Duration = change.Value;
                        }
                    }

                    if (_removedItems.Count > 0)
                    {
                        // remove all
                        foreach (KeyValuePair<int, MarkupSection> change in _removedItems)
                        {
                            timeline.RemoveMarkupSection(change.Value);
                        }
                        // BuildSections is called only when sections were removed or reinserted,
                        // after the list has changed.
                        TimelineModel.ObjectModels[_activeObjectID].BuildSections();
                    }
                }
            }
            container.IsChanging = false;
            // The markup view is refreshed after IsChanging has been cleared.
            TimelineModel.MainWindowModel.MarkupControlViewModel.UpdateMarkup();
        }

        protected override void UnExecuteCore()
        {
            // Undo before any execution has nothing stored and does nothing.
            if (!_isExecuted)
            {
                return;
            }
            ObservableCollection<MarkupSection> sections = TimelineModel.ObjectModels[_activeObjectID].Timeline.Timeline.Sections;

            // recover all changes
            if (_removedItems.Count > 0)
            {
                // recover all removed items
                foreach (KeyValuePair<int, MarkupSection> change in _removedItems)
                {
                    // Reinserting before the value loops makes each stored index point again at
                    // the section it was taken from.
                    sections.Insert(change.Key, change.Value);
                }
            }
            if (sections.Count > 0)
            {
                if (_startingValues.Count > 0)
                {
                    foreach (KeyValuePair<int, int> change in _startingValues)
                    {
                        sections[change.Key].StartingFrame = change.Value;
                    }
                }

                if (_durationValues.Count > 0)
                {
                    foreach (KeyValuePair<int, int> change in _durationValues)
                    {
                        sections[change.Key].Duration = change.Value;
                    }
                }
            }

            // update timeline
            if (_removedItems.Count > 0)
            {
                TimelineModel.ObjectModels[_activeObjectID].BuildSections();
            }

            // update container
            TimelineSectionContainer container = TimelineModel.ObjectModels[_activeObjectID].Sections[_sectionNumber];
            // A null container throws MissingMemberException after the sections have already been
            // restored.
            if (container == null)
            {
                throw new System.MissingMemberException("SaveTimelineChnages: timeline container is missing");
            }
            container.IsChanging = true;
            // The container returns to the EditedContainer values captured in ProcessMarkup.
            container.StartingFrame = _previousStartingValue;
            container.Duration = _previousDurationValue;
            container.IsChanging = false;
            TimelineModel.MainWindowModel.MarkupControlViewModel.UpdateMarkup();
        }

        #endregion
    }
}
