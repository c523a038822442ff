/// <summary>
/// Input preferences: whether a gamepad is used and which device kind.
/// </summary>
public struct InputSettings
{
    public bool UseGamepad;
    public GamepadType Gamepad;
}
