/*
 * Holds one biome's inspector data: palette, foliage and climate kinds, altitude and scenery
 * settings, and arrays of terrain atlas UVs and sprites. The getters pick an entry by index and
 * wrap with modulo.
 */
using UnityEngine;

public class Biome : MonoBehaviour
{
    public enum PaletteType
    {
        Ocean,
        Desert,
        Grassland
    }

    public enum FoliageType
    {
        None,
        Light,
        Moderate,
        Heavy,
        Overgrown
    }

    public enum ClimateType
    {
        Arid,
        Tropical,
        Temperate,
        Tundra
    }

    public PaletteType Palette;
    public FoliageType Foliage;
    public ClimateType Climate;

    //Defaults
    [Range(0, 1)]
    public float MaximumAltitude;
    public bool IgnoreAltitude;

    [Range(0, 100)]
    public int SceneryDensity;

    public Vector2[] Terrain;

    public Sprite[] Path;
    public Sprite[] Road;

    public Sprite[] Scenery;

    /// <summary>
    /// An index past the end wraps, so index 7 with three entries returns entry 1. An empty Terrain
    /// array returns Vector2.zero, and an empty Scenery array returns null.
    /// </summary>
    public Vector2 GetTerrainSpriteUV(int index)
    {
        if (Terrain.Length == 0)
            return Vector2.zero;

        return Terrain[index % Terrain.Length];
    }

    public Sprite GetScenerySprite(int index)
    {
        if (Scenery.Length == 0)
            return null;

        Debug.Log(index % Scenery.Length);
        return Scenery[index % Scenery.Length];
    }

    public Sprite GetPathSprite(int index)
    {
        return Path[index % Path.Length];
    }

    public Sprite GetRoadSprite(int index)
    {
        return Road[index % Road.Length];
    }
}
