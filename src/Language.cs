/// <summary>
/// Settings.language values whose scripts need their own glyphs; 0 and 1 use the Latin ones.
/// </summary>
public enum Language
{
	SIMPLIFIED_CHINESE = 2,
	TRADITIONAL_CHINESE = 3,
	CYRILLIC = 4
}
