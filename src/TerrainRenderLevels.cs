/// <summary>
/// Terrain distance levels numbered 1 to 3; a default RenderSettings therefore holds an unnamed 0.
/// </summary>
public enum TerrainRenderLevels
{
    Near = 1,
    Medium,
    Far
}
