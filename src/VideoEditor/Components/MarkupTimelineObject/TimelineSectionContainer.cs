/*
 * Holds the frame range of one timeline section with its markup sections, and reports each change
 * through PropertyChanged for bindings and SectionChanged for other listeners. While IsChanging is
 * false, setting StartingFrame or Duration first passes this container to Model.CaptureContainer,
 * before the new value is stored. Setting IsChanging to true skips that call and SectionChanged,
 * but PropertyChanged still fires.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using VideoEditor.Components.Markup.Types;

namespace VideoEditor.Components.MarkupTimelineObject
{
    public class TimelineSectionContainer : INotifyPropertyChanged
    {
        public MarkupTimelineObjectModel Model { get; set; }
        public List<MarkupSection> MarkupSections = new List<MarkupSection>();

        public TimelineSectionContainer()
        {
            // Starts false, so edits right after construction call Model.CaptureContainer, and
            // Model must be set before the first one.
            IsChanging = false;
        }

        public bool IsChanging
        {
            get; set;
        }

        private int _startingFrame;

        public int StartingFrame
        {
            get
            {
                return _startingFrame;
            }
            set
            {
                // Assigning the current value does nothing: no capture and no events.
                if (_startingFrame != value)
                {
                    if (!IsChanging)
                    {
                        Model.CaptureContainer(this);
                    }

                    _startingFrame = value;
                    OnPropertyChanged("StartingFrame");
                    // EndFrame has no setter, so its change is raised here along with
                    // StartingFrame.
                    OnPropertyChanged("EndFrame");
                    OnSectionChanged();
                }
            }
        }
        private int _duration;

        public int Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                // Zero, negative and unchanged durations are ignored without error, so once set,
                // Duration stays above zero.
                if (_duration != value && value > 0)
                {
                    if (!IsChanging)
                    {
                        Model.CaptureContainer(this);
                    }

                    _duration = value;
                    OnPropertyChanged("Duration");
                    OnPropertyChanged("EndFrame");
                    OnSectionChanged();
                }
            }
        }

        [DependsOn("Duration")]
        [DependsOn("StartingFrame")]
        public int EndFrame
        {
            get
            {
                // For example, StartingFrame 10 and Duration 5 give EndFrame 15.
                return StartingFrame + Duration;
            }
        }

        public event System.EventHandler SectionChanged;

        private void OnSectionChanged()
        {
            if (!IsChanging)
            {
                if (SectionChanged != null)
                {
                    SectionChanged(this, new System.EventArgs());
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
