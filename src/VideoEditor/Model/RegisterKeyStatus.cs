/*
 * Four registration states; TrialPeriod is 0 and therefore the default value.
 */
namespace VideoEditor.Model {
    public enum RegisterKeyStatus {
        TrialPeriod,
        Registred,
        Cancel,
        Beta
    }
}
