namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// Holds the server-side account state, which is separate from UserRegistrationStatus in the
    /// model.
    /// </summary>
    public enum UserStatus
    {
        Guest,
        Activated,
        Suspended,
        TrialPeriod,
        WaitingRegistrationConfirmation
    }
}
