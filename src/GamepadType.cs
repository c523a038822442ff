/// <summary>
/// Input device kinds selectable in InputSettings, including keyboard and touch.
/// </summary>
public enum GamepadType
{
    Keyboard,
    Dualshock,
    Switch,
    Touch,
    Xbox
}
