/// <summary>
/// Spirit powers by their position in the language file's powers list, as PlayerState.HasPower takes
/// them.
/// </summary>
public static class PowerId
{
	public const int ZODIAC = 0;
	public const int LASER = 1;
	public const int DESTRUCTOR = 2;
	public const int DRONE = 3;
}
