/*
 * Nine registration outcomes with implicit values 0 to 8; RegisterSuccess is 0, so an
 * uninitialized result reads as success.
 */
namespace VideoEditor.ServerInteraction
{
    public enum RegisterUserResult
    {
        RegisterSuccess,
        ExistentName,
        ExistentMail,
        Error,
        SignatureError,
        TimeoutExpired,
        PasswordError,
        MailError,
        RegNumberExceeded
    }
}  
