/// <summary>
/// Three font identifiers, numbered by default from NORMAL at 0 to TITLE at 2.
/// </summary>
public enum FontId
{
	NORMAL,
	MENU_ITEM,
	TITLE
}
