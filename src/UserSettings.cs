/// <summary>
/// Player profile settings: a character name, whether to randomize it, and the last login as a
/// string.
/// </summary>
public struct UserSettings
{
    public string CharacterName;
    public bool RandomizeName;
    public string LastLogin;
}
