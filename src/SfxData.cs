/// <summary>
/// Per-clip playback settings that SfxsPlayer looks up by AudioClipId.
/// </summary>
[System.Serializable]
public class SfxData 
{
    public float volume;
    public float pitch;
    public float priority;
}
