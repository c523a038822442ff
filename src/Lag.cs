/// <summary>
/// How a received enemy position is applied: at once, or buffered for interpolation.
/// </summary>
public enum Lag
{
    None,
    Interpolation
}
