/// <summary>
/// Two popup kinds: OK alone at 0, or OK_AND_CANCEL at 1.
/// </summary>
public enum PopupType
{
	OK,
	OK_AND_CANCEL
}
