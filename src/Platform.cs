/// <summary>
/// Target platforms by name: Android, iOS, PS4, Windows and Xbox One.
/// </summary>
public enum Platform
{
    Android,
    IOS,
    PS4,
    Windows,
    XboxOne
}
