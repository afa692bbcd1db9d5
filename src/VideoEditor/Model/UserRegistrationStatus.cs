using VideoEditor.Model.ActiveObjectModel;

namespace VideoEditor.Model
{
    /// <summary>
    /// Values keep the spelling Registred as it stands, so renaming breaks every reference to it.
    /// </summary>
    public enum UserRegistrationStatus
    {
        Unregistered,
        WaitingRegistrationConfirmation,
        Registred
    }
}
