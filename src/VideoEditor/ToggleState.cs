/*
 * Enabled is explicitly zero, so a default-initialized ToggleState reads as Enabled.
 */
namespace VideoEditor
{
    public enum ToggleState
    {
        Enabled = 0,
        Disabled = 1
    }
}
