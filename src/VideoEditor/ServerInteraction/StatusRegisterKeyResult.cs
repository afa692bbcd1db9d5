/*
 * Nine key status outcomes numbered 0 to 8; RegisterSuccess is 0, so an uninitialized result reads
 * as success.
 */
namespace VideoEditor.ServerInteraction {
    public enum StatusRegisterKeyResult {
        RegisterSuccess,
        UnknownUser,
        UnknownKey,
        ExceededKey,
        ReservedKey,
        ExhaustedKey,
        Error,
        ErrorResponse,
        TimeoutExpired
    }
}
