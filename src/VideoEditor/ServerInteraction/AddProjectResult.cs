/*
 * UploadSuccess is 0, so an uninitialized result reads as success; seven further members follow in
 * order.
 */
namespace VideoEditor.ServerInteraction
{
    public enum AddProjectResult
    {
        UploadSuccess,
        UploadError,
        UserNotRegistered,
        UserLoginError,
        UserNotActivatedLimitExcept,
        ErrorParameters,
        TimeoutExpired,
        LargeVideo
    }
}  
