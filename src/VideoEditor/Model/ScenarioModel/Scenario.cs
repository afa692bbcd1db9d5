using System.Collections.ObjectModel;

namespace VideoEditor.Model.ScenarioModel
{
    /// <summary>
    /// A way through the project: it starts at a frame of a video and follows its commands.
    /// </summary>
    public sealed class Scenario
    {
        public Scenario(int id)
        {
            ID = id;
            Title = string.Empty;
            Commands = new ObservableCollection<ScenarioCommand>();
        }

        public int ID { get; private set; }

        public string Title { get; set; }

        /// <summary>
        /// The video the scenario starts in.
        /// </summary>
        public VideoFile VideoFile { get; set; }

        /// <summary>
        /// The frame the scenario starts at.
        /// </summary>
        public int Frame { get; set; }

        public ObservableCollection<ScenarioCommand> Commands { get; private set; }
    }
}
