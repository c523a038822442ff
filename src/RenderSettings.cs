/// <summary>
/// Graphics preferences: a frame-rate target, vertical sync, anti-aliasing mode and terrain and
/// scenery distance levels.
/// </summary>
public struct RenderSettings
{
    public int TargetFrameRate;
    public bool VSync;
    public AntiAliasingLevels AntiAliasing;
    public TerrainRenderLevels TerrainRenderDistance;
    public SceneryRenderLevels SceneryRenderDistance;
}
