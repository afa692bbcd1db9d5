/*
 * Two startup choices. Login is zero, so an unset value reads as Login.
 */
namespace VideoEditor
{
    public enum StartupAction
    {
        Login,
        Guest
    }
}
