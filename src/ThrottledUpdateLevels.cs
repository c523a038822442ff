/// <summary>
/// Values fall as the level name rises: None is 150 and Very_High is 2.
/// </summary>
public enum ThrottledUpdateLevels
{
    None = 150,
    Very_Low = 60,
    Low = 30,
    Medium = 15,
    High = 5,
    Very_High = 2
}
