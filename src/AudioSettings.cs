/// <summary>
/// Volume levels held as floats for master, music, sound effects and system sounds.
/// </summary>
public struct AudioSettings
{
    public float MasterVolume;
    public float MusicVolume;
    public float SFXVolume;
    public float SystemVolume;
}
