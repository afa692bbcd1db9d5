/*
 * Three video status values; Already is 0 and therefore the default.
 */
namespace VideoEditor.ServerInteraction {
    public enum VideoStatus {
        Already,
        Absent,
        RequestError
    }
}
