/*
 * Eight login outcomes. Error, not None, is zero, so it is the default value.
 */
namespace VideoEditor.ServerInteraction
{
    public enum LoginError
    {
        Error,
        WrongPassword,
        AccountLocked,
        None,
        NotActivated,
        SignatureError,
        TimeoutExpired,
        UnknownUser
    }
}
