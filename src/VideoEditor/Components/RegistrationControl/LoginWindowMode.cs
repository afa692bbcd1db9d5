/*
 * Declares two modes, Login (0) and Register (1), numbered implicitly.
 */
namespace VideoEditor.Components.RegistrationControl
{
	public enum LoginWindowMode
	{
		Login,
		Register
	}
}
