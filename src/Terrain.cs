/*
 * Builds one map cell from a grid position and a source color. A grey color picks the biome by its
 * red channel and sets a grey shade. Non-grey colors fall back to Grassland and white. Four values
 * come from TerrainManager.GetPerlinValue for the cell. PaletteValue selects the sprite UV, and
 * FoliageValue decides scenery. The constructor's order is needed: GetBiome must set CurrentBiome
 * before GetTerrainColor and GetTerrainSpriteUV read it, and PaletteValue must be set before the
 * UV.
 */
using UnityEngine;

public class Soil : Biome
{

}

public class Terrain
{
    public int PaletteValue = -1;
    public int FoliageValue = -1;
    public int ClimateValue = -1;

    public int PerlinValue = -1;

    public Biome CurrentBiome;

    public Color TerrainColor = Color.white;
    public Vector2 TerrainUV;

    public Vector2Int position;

    public Terrain(int x, int y, Color c)
    {
        position = new Vector2Int(x, y);

        CurrentBiome = GetBiome(x, y, c);

        PaletteValue = TerrainManager.Instance.GetPerlinValue(x, y);
        FoliageValue = TerrainManager.Instance.GetPerlinValue(x, y);
        ClimateValue = TerrainManager.Instance.GetPerlinValue(x, y);

        PerlinValue = TerrainManager.Instance.GetPerlinValue(x, y);

        TerrainColor = GetTerrainColor(c);
        TerrainUV = GetTerrainSpriteUV();
    }

    public bool SpawnSceneryObject()
    {
        // The divisor is 10 to the power IntegerLength(FoliageValue), times 0.01 and truncated.
        // When that truncates to 0, Max raises it to 1 so the division cannot fail. For example, a
        // divisor of 100 turns 5732 into 57, which is then compared with SceneryDensity.
        int perlin = FoliageValue / Mathf.Max(1, (int)(Mathf.Pow(10, Utilities.IntegerLength(FoliageValue)) * .01f));


        return perlin < CurrentBiome.SceneryDensity;
    }

    private Biome GetBiome(int x, int y, Color c)
    {
        // Thresholds are tried in order Ocean, Desert, Grassland, and the first MaximumAltitude
        // above c.r wins. A grey at or above Grassland's limit, or any non-grey color, ends at the
        // Grassland fallback.
        if (c.r == c.g && c.g == c.b)
        {
            if (c.r < BiomeManager.Instance.Ocean.MaximumAltitude)
            {
                return BiomeManager.Instance.Ocean;
            }
            else if (c.r < BiomeManager.Instance.Desert.MaximumAltitude)
            {
                return BiomeManager.Instance.Desert;
            }
            else if (c.r < BiomeManager.Instance.Grassland.MaximumAltitude)
            {
                return BiomeManager.Instance.Grassland;
            }
        }

        return BiomeManager.Instance.Grassland;
    }

    private Vector2 GetTerrainSpriteUV()
    {
        switch (CurrentBiome.Palette)
        {
            case Biome.PaletteType.Ocean:
                return BiomeManager.Instance.Ocean.GetTerrainSpriteUV(PaletteValue);
            case Biome.PaletteType.Desert:
                return BiomeManager.Instance.Desert.GetTerrainSpriteUV(PaletteValue);
            case Biome.PaletteType.Grassland:
                return BiomeManager.Instance.Grassland.GetTerrainSpriteUV(PaletteValue);
            default:
                return BiomeManager.Instance.Grassland.GetTerrainSpriteUV(PaletteValue);
        }
    }

    private Color GetTerrainColor(Color c)
    {
        float minLight = .5f; // min brightness (50%)
        float maxAlt = minLight;

        //If is greyscale
        if (c.r == c.g && c.g == c.b)
        {
            switch(CurrentBiome.Palette)
            {
                case Biome.PaletteType.Ocean:
                    maxAlt = BiomeManager.Instance.Ocean.MaximumAltitude;
                    break;
                case Biome.PaletteType.Desert:
                    maxAlt = BiomeManager.Instance.Desert.MaximumAltitude;
                    break;
                case Biome.PaletteType.Grassland:
                    maxAlt = BiomeManager.Instance.Grassland.MaximumAltitude;
                    break;
                default:
                    maxAlt = BiomeManager.Instance.Grassland.MaximumAltitude;
                    break;
            }
        }
        else
        {
            return Color.white;
        }

        // Maps c.r onto 0.5..1 of the biome's range. For example, c.r 0.3 with maxAlt 0.6 gives
        // 0.5 + 0.5 × 0.5 = 0.75. The fallback case, where c.r is at or above the limit, can reach
        // 1 or more.
        float luminance = minLight + c.r / maxAlt * (1f - minLight);

        return new Color(luminance, luminance, luminance);
    }
}
