namespace VideoEditor.Model
{
	/// <summary>
	/// Online is 0, so an uninitialised field of this type reads Online.
	/// The one user status: the server module, the login commands and the licence check all use
	/// it (Online is what they also call Ok, LoggedIn and LogToProduct). The members after Cancel
	/// hold the server-side account state, which is separate from UserRegistrationStatus.
	/// </summary>
	public enum UserStatus
	{
		Online,
		Offline,
		Cancel,
		Guest,
		Activated,
		Suspended,
		TrialPeriod,
		WaitingRegistrationConfirmation
	}
}
