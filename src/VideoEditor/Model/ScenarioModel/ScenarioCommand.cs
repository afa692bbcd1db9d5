namespace VideoEditor.Model.ScenarioModel
{
    /// <summary>
    /// A step of a scenario: at FromFrame of FromVideoFile it jumps, stops, pauses or goes back to
    /// the last action.
    /// </summary>
    public sealed class ScenarioCommand
    {
        public ScenarioCommand(Scenario scenario)
        {
            Scenario = scenario;
        }

        /// <summary>
        /// The scenario the command belongs to.
        /// </summary>
        public Scenario Scenario { get; private set; }

        public ScenarioCommandType Type { get; set; }

        public VideoFile FromVideoFile { get; set; }

        public int FromFrame { get; set; }

        /// <summary>
        /// The video a jump goes to; null stays in FromVideoFile.
        /// </summary>
        public VideoFile ToVideoFile { get; set; }

        public int ToFrame { get; set; }

        /// <summary>
        /// The pause length.
        /// </summary>
        public int Delay { get; set; }
    }
}
