namespace VideoEditor.ServerInteraction {
    public enum StatusRegisterKeyResult {
        RegisterSuccess,
        UnknownUser,
        UnknownKey,
        ExceededKey,
        Error,
        ErrorResponse,
        TimeoutExpired
    }
}
