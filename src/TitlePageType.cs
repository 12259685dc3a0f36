/// <summary>
/// Title page kinds; SPHERES takes -1, so FILE_SELECTION starts at 0.
/// </summary>
public enum TitlePageType
{
	SPHERES=-1,
	FILE_SELECTION,
	OPTIONS,
	CREDITS
}
