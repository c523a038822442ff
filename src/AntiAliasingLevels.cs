/// <summary>
/// Anti-aliasing modes stored in RenderSettings, from None through FXAA, SMAA and TAA.
/// </summary>
public enum AntiAliasingLevels
{
    None,
    FXAA,
    SMAA,
    TAA
}
