/*
 * Declares twelve implicitly numbered results, from Activated (0) through Registered (11).
 * Reordering the members changes their numbers.
 */
namespace VideoEditor.ServerInteraction
{
	public enum StatusUserResult
	{
		Activated,
		WrongInfo,
		TrialPeriod,
		TrialPeriodPlus,
		Blocked,
		UnknownUser,
		Error,
		SignatureError,
		TimeoutExpired,
		WaitingRegistrationConfirmation,
		OldApplicationVersion,
		Registered
	}
}
