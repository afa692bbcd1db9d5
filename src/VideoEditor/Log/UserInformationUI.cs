namespace VideoEditor.Log
{
	/// <summary>
	/// Members are numbered implicitly 0 to 5, so reordering them changes each member's number.
	/// </summary>
	public enum MediaElementType
	{
		DirectShow,
		MediaElement,
		Emgu,
		VlcPlayer,
		MPlayer,
		MediaKit
	}

	//знак перечисления сохраняются в настроках
	//при добавлении нового значения нужно задать его число,
	//указав числовое значение для 1го добавленного после UserRegistrationStatus.Registred
	public enum UserRegistrationStatus
	{
		Unregistered = 0,
		//SplashWindow
		WaitingRegistrationConfirmation = 1,
		//RegistrationWindow
		Registred = 2,
	}
}
