/// <summary>
/// Serializable record of a spirit that PlayerState.HasSpirit matches by index, with descriptive
/// strings and an evocation paragraph number.
/// </summary>
[System.Serializable]
public class SpiritData
{
    public int index;
    public string name;
    public string title;
    public string planet;
    public string tower;
    public string power;
    public int unknownData;
    public int evocationParagraph;
    public string note;
}
