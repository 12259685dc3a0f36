/// <summary>
/// Serializable record of a power: the index that PlayerState.HasPower matches on, plus a name.
/// </summary>
[System.Serializable]
public class PowerData
{
    public int index;
    public string name;
}
