/// <summary>
/// Page kinds run from MAPS at 0 to OPTIONS at 5, and UNDEFINED is -1.
/// </summary>
public enum PageType
{
	UNDEFINED = -1,
	MAPS,
	ITEMS,
	INGREDIENTS,
	NOTES,
	SPIRITS,
	OPTIONS
}
