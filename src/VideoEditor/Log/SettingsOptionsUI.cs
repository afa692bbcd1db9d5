namespace VideoEditor.Log
{
	/// <summary>
	/// Ordered from most to least frequent check, numbered 0 to 3.
	/// </summary>
	public enum EnumUpdateFrequency
	{
		UpdateFrequencyOnEveryLaunch,
		UpdateFrequencyDaily,
		UpdateFrequencyWeekly,
		UpdateFrequencyMonthly
	}

	public enum Language
	{
		Russian,
		English
	}
}
