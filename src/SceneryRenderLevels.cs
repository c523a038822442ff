/// <summary>
/// Scenery distance levels whose underlying values run 0, 8, 16, 24 rather than 0 to 3.
/// </summary>
public enum SceneryRenderLevels
{
    None,
    Near = 8,
    Medium = 16,
    Far = 24
}
