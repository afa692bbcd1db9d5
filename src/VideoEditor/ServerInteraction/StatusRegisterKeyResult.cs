namespace VideoEditor.ServerInteraction {
    public enum StatusRegisterKeyResult {
        RegisterSuccess,
        UnknownUser,
        UnknownKey,
        ReservedKey,
        ExhaustedKey,
        Error,
        ErrorResponse,
        TimeoutExpired
    }
}
