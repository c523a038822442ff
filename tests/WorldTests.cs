/*
 * Checks terrain streaming around the player, a few Utilities helpers, and how biomes colour tiles
 * and place scenery. Chunks are 8 tiles wide and load in a 5 by 5 block around the player's chunk;
 * the player starts at (64, 64), which is chunk (8, 8). Moves arrive as server MovePlayer lines,
 * and the last test swaps in a generated biome map before the scene's first frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Returns the 25 chunk coordinates within two of (x, y) on each axis, sorted the same way as
    /// Loaded so the arrays compare element by element.
    /// </summary>
    static Vector2Int[] Around(int x, int y)
    {
        List<Vector2Int> chunks = new List<Vector2Int>();
        for (int dy = -2; dy <= 2; dy++)
            for (int dx = -2; dx <= 2; dx++)
                chunks.Add(new Vector2Int(x + dx, y + dy));
        return chunks.OrderBy(c => c.x).ThenBy(c => c.y).ToArray();
    }

    static Vector2Int[] Loaded() => TerrainManager.Instance.TerrainMeshes.Keys.OrderBy(c => c.x).ThenBy(c => c.y).ToArray();

    [Fact]
    public void ChunksLeavingTheRenderDistanceGoBackToThePoolAndNewOnesLoad()
    {
        using (Game game = Game.Connected())
        {
            Assert.Equal(Around(8, 8), Loaded());
            Assert.Equal(25, Object.FindObjectsOfType<TerrainMesh>().Length);
            // Chunks with x below 8 are columns 6 and 7, the ten that leave when the player moves
            // two chunks east.
            GameObject[] leaving = TerrainManager.Instance.TerrainMeshes.Where(c => c.Key.x < 8).Select(c => c.Value).ToArray();

            // The server puts the player two chunks east, past every pending input.
            game.ServerSays("MovePlayer i:1 l:1000000 f:80 f:64 b:1");
            // x = 80 lies in chunk 10, so the loaded block now runs from 8 to 12.
            Assert.Equal(Around(10, 8), Loaded());
            Assert.Equal(25, Object.FindObjectsOfType<TerrainMesh>().Length);
            GameObject[] arrived = TerrainManager.Instance.TerrainMeshes.Where(c => c.Key.x > 10).Select(c => c.Value).ToArray();
            // The ten new chunks at x 11 and 12 are the same objects that left, taken back from
            // the pool.
            Assert.Equal(leaving.OrderBy(o => o.GetInstanceID()), arrived.OrderBy(o => o.GetInstanceID()));
            // Scenery west of x = 64 goes away along with the far chunks.
            Assert.DoesNotContain(TerrainManager.Instance.SceneryTiles.Keys, tile => tile.x < 64);

            // At the map's edges only the chunks on the map load, with the corner tile's scenery.
            game.ServerSays("MovePlayer i:1 l:1000001 f:124 f:64 b:1");
            // x = 124 is in chunk 15, and a 128-wide map has no chunks past 15, so columns 16 and
            // 17 are left out.
            Assert.Equal(Around(15, 8).Where(c => c.x < 16), Loaded());
            game.ServerSays("MovePlayer i:1 l:1000002 f:4 f:4 b:1");
            // At (4, 4), chunk (0, 0), only the quarter of the block with non-negative coordinates
            // loads.
            Assert.Equal(Around(0, 0).Where(c => c.x >= 0 && c.y >= 0), Loaded());
            Assert.True(TerrainManager.Instance.SceneryTiles.ContainsKey(new Vector2Int(0, 0)));
        }
    }

    [Fact]
    public void UtilitiesCountDigitsAndTellPointsWithinASquareDistance()
    {
        // 3f has no decimal digits, and 7 has one integer digit.
        Assert.Equal(0, Utilities.DecimalLength(3f));
        Assert.Equal(1, Utilities.IntegerLength(7));
        Assert.True(Utilities.WithinSquareDistance(new Vector3(0, 0, 0), new Vector3(1, 0, -1), 1.5f));
        // A point 2 away along z falls outside 1.5.
        Assert.False(Utilities.WithinSquareDistance(new Vector3(0, 0, 0), new Vector3(0, 0, 2), 1.5f));
    }

    [Fact]
    public void TilesTakeTheirBiomesColoursAndEdgesAndSceneryStandsWhereDenseEnoughWithinItsDistance()
    {
        // The callback runs after the scene is built and before the first frame, so the map and
        // the density are in place before any terrain is generated.
        using (Game game = Game.Connected(() =>
        {
            // Ocean west of x = 66, grassland from there on; only grassland grows scenery.
            Texture2D map = new Texture2D(128, 128);
            Color[] pixels = new Color[128 * 128];
            // Each pixel's column is i % 128; columns 0 to 65 get dark grey 0.15 and the rest get
            // mid grey 0.5.
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = i % 128 < 66 ? new Color(0.15f, 0.15f, 0.15f) : new Color(0.5f, 0.5f, 0.5f);
            map.SetPixels(pixels);
            TerrainManager.Instance.universe = Sprite.Create(map, new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f));
            // A density of 100 puts scenery on every grassland tile, which the loop below
            // requires.
            BiomeManager.Instance.Grassland.SceneryDensity = 100;
        }))
        {
            TerrainMesh chunk = TerrainManager.Instance.TerrainMeshes[new Vector2Int(8, 8)].GetComponent<TerrainMesh>();
            // Tile (1, 3) in chunk (8, 8) is world x = 65, the last ocean column, and tile (2, 3)
            // is x = 66, the first grassland column.
            Assert.Same(BiomeManager.Instance.Ocean, chunk.Tiles[new Vector2Int(1, 3)].CurrentBiome);
            Assert.Same(BiomeManager.Instance.Grassland, chunk.Tiles[new Vector2Int(2, 3)].CurrentBiome);

            Color[] colors = chunk.GetComponent<MeshFilter>().mesh.colors;
            // Each tile has nine vertex colours and tiles are stored row by row, 8 to a row, so
            // tile (1, 3) starts at (3 * 8 + 1) * 9 = 225.
            Color[] ocean = colors.Skip((3 * 8 + 1) * 9).Take(9).ToArray();
            Color[] shore = colors.Skip((3 * 8 + 2) * 9).Take(9).ToArray();
            Color[] inland = colors.Skip((3 * 8 + 5) * 9).Take(9).ToArray();
            Assert.All(ocean, c => Assert.Equal(new Color(0.875f, 0.875f, 0.875f), c));
            // Ocean tiles are 0.875 grey and grassland tiles 0.75, whatever grey the map pixel
            // held.
            Assert.All(inland, c => Assert.Equal(new Color(0.75f, 0.75f, 0.75f), c));
            // The shore tile fades out on its west edge, toward the lower biome.
            Assert.Equal(new[] { 0f, 0f, 0f, 1f, 1f, 1f, 1f, 1f, 1f }, shore.Select(c => c.a));

            Dictionary<Vector2Int, Scenery> scenery = TerrainManager.Instance.SceneryTiles.ToDictionary(s => s.Key, s => s.Value);
            for (int x = 48; x < 88; x++)
            {
                for (int z = 48; z < 88; z++)
                {
                    // Across 48 to 87 on both axes, scenery exists on exactly the grassland
                    // columns.
                    Assert.Equal(x >= 66, scenery.ContainsKey(new Vector2Int(x, z)));
                    // The renderer is on only up to 80 on each axis, within 16 of the player at
                    // (64, 64); z = 48, also 16 away, still shows.
                    if (x >= 66)
                        Assert.Equal(x <= 80 && z <= 80, scenery[new Vector2Int(x, z)].SceneryRenderer.enabled);
                }
            }
        }
    }
}
