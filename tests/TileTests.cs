/*
 * Checks TileGenerator3D: for each tile on a Tilemap whose sprite is named wall_mid, it builds a
 * child wall from its prefab, and other tiles get none.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class TileTests
{
    static Tile TileOf(string spriteName)
    {
        // Only the sprite's name matters to the generator here; the texture is a blank 16 by 16.
        Sprite sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        sprite.name = spriteName;
        Tile tile = new Tile();
        tile.sprite = sprite;
        return tile;
    }

    [Fact]
    public void GeneratorBuildsAWallUnderItselfForEachWallTile()
    {
        PlayerLoop.NewScene();
        GameObject wallPrefab = new GameObject("wall");
        wallPrefab.MarkAsPrefab();
        Tilemap map = new GameObject("map").AddComponent<Tilemap>();
        map.SetTile(new Vector3Int(1, 2, 0), TileOf("wall_mid"));
        map.SetTile(new Vector3Int(3, 0, 1), TileOf("wall_mid"));
        // A floor tile, which should produce no wall.
        map.SetTile(new Vector3Int(2, 2, 0), TileOf("floor"));

        GameObject generatorObject = new GameObject("generator");
        generatorObject.transform.position = new Vector3(5, 0, 5);
        TileGenerator3D generator = generatorObject.AddComponent<TileGenerator3D>();
        // Private fields are set by reflection before LoadScene, so the generator's start-up sees
        // them.
        Set(generator, "tileMap", map);
        Set(generator, "wallPrefab", wallPrefab);
        PlayerLoop.LoadScene();
        PlayerLoop.RunFrame();

        Vector3[] walls = Object.FindObjectsOfType<Transform>().Where(t => t.parent == generatorObject.transform).Select(t => t.position).ToArray();
        // Cell (x, y, z) becomes world (x, z, y), so (1, 2, 0) goes to (1, 0, 2) and (3, 0, 1) to
        // (3, 1, 0); the generator's own position (5, 0, 5) adds nothing. Sorting by x keeps the
        // check independent of scene object order.
        Assert.Equal(new[] { new Vector3(1, 0, 2), new Vector3(3, 1, 0) }, walls.OrderBy(w => w.x));
    }

    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }
}
