/*
 * Five update frequencies. UpdateFrequencyOnEveryLaunch is zero and the default value, and Never
 * is last.
 */
namespace VideoEditor.Model
{
    public enum EnumUpdateFrequency
    {
        UpdateFrequencyOnEveryLaunch,
        UpdateFrequencyDaily,
        UpdateFrequencyWeekly,
        UpdateFrequencyMonthly,
        Never
    }
}
