/// <summary>
/// The saved input choice (Settings.input): 0 mouse, 1 gamepad.
/// </summary>
public enum DeviceType
{
	MOUSE,
	GAMEPAD
}
