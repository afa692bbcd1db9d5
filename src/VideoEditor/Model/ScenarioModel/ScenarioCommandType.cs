/*
 * Four scenario commands with implicit values 0 to 3, Jump being the default.
 */
namespace VideoEditor.Model.ScenarioModel
{
    public enum ScenarioCommandType
    {
        Jump,
        Stop,
        GotoLastAction,
        Pause
    }
}
