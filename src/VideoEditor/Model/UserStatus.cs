namespace VideoEditor.Model
{
	/// <summary>
	/// Online is 0, so an uninitialised field of this type reads Online.
	/// </summary>
	public enum UserStatus
	{
		Online,
		Offline,
		Cancel
	}
}
