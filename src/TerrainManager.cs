/*
 * Streams terrain and scenery around a moving point by cutting square pixel blocks out of the
 * universe sprite's texture and turning each block into a pooled terrain object with pooled
 * scenery on top. Start must run before any loading call: it builds the noise source, sizes and
 * fills one pool per prefab, then creates the tracking dictionaries. LoadWorldChunks compares the
 * old and new squares of chunk coordinates, unloading chunks that leave and loading chunks that
 * enter. Loaded terrain is tracked in TerrainMeshes by chunk coordinate and scenery in
 * SceneryTiles by tile position. LoadSceneryChunks only shows or hides scenery that is already
 * tracked.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using UnityEngine;

public class TerrainChunk
{
    public Vector2Int Coordinates;

    public static int TerrainSize = 4;

    public TerrainChunk(Vector2Int coord)
    {
        this.Coordinates = coord;
    }

    public void Show()
    {
        
    }

    public void Hide()
    {

    }
}

public class WorldChunk
{
    public Vector2Int Coordinates;

    /// <summary>
    /// Side length of one loaded chunk, in both pixels and world units: chunk (x, y) reads pixels
    /// from x*8 to x*8+7 and is placed at world (x*8, 0, y*8).
    /// </summary>
    public static int TerrainSize = 8;
    public static int TerrainChunkSize = 12;

    public WorldChunk(Vector2Int coord)
    {
        this.Coordinates = coord;
    }
}

public class TerrainManager : MonoSingleton<TerrainManager>
{
    [SerializeField] GameObject terrainPrefab;
    [SerializeField] GameObject sceneryPrefab;

    // Loading Management
    public ConcurrentDictionary<Vector2Int, WorldChunk> WorldChunks;
    public ConcurrentDictionary<Vector2Int, TerrainChunk> TerrainChunks;
    public ConcurrentDictionary<Vector2Int, GameObject> TerrainMeshes;

    public ConcurrentDictionary<Vector2Int, Terrain> TerrainTiles;
    public ConcurrentDictionary<Vector2Int, Scenery> SceneryTiles;


    // Pooling Management
    private ConcurrentDictionary<GameObject, Pool> pools;

    public Sprite universe;
    private Color[] pixels;
    private Perlin perlin;

    private int TERRAIN_POOL_SIZE = 0;
    private int SCENERY_POOL_SIZE = 0;

    /// <summary>
    /// Scales the sample by ten to the power given by Utilities.DecimalLength and truncates it.
    /// With a length of 3, a sample of 0.123 becomes 123.
    /// </summary>
    public int GetPerlinValue(int x, int y)
    {
        float sample = perlin.Sample(x, y);
        return (int)(sample * Mathf.Pow(10, Utilities.DecimalLength(sample)));
    }

    private void Start()
    {
        perlin = new Perlin(0, 0, 100, 4, 1.5f, 15f);

        pixels = universe.texture.GetPixels();

        // With render distance r the loaded area is a (2r+1) by (2r+1) square of chunks. For r = 2
        // that is 25 terrain objects and 25*8*8 = 1600 scenery objects, enough for scenery on
        // every tile.
        TERRAIN_POOL_SIZE = (1 + CameraOrbit.Instance.TerrainRenderDistance * 2) * (1 + CameraOrbit.Instance.TerrainRenderDistance * 2);
        SCENERY_POOL_SIZE = TERRAIN_POOL_SIZE * WorldChunk.TerrainSize * WorldChunk.TerrainSize;

        // The pools must exist before any LoadWorldChunk call, because that method indexes pools
        // directly without calling Init.
        Preload(terrainPrefab, TERRAIN_POOL_SIZE);
        Preload(sceneryPrefab, SCENERY_POOL_SIZE);

        WorldChunks = new ConcurrentDictionary<Vector2Int, WorldChunk>();
        TerrainChunks = new ConcurrentDictionary<Vector2Int, TerrainChunk>();

        TerrainTiles = new ConcurrentDictionary<Vector2Int, Terrain>();
        TerrainMeshes = new ConcurrentDictionary<Vector2Int, GameObject>();

        SceneryTiles = new ConcurrentDictionary<Vector2Int, Scenery>();
    }

    public void InitializeChunks(Vector3 position)
    {
        int renderDistance = CameraOrbit.Instance.TerrainRenderDistance;
        for (int y = -renderDistance; y <= renderDistance; y++)
        {
            for (int x = -renderDistance; x <= renderDistance; x++)
            {
                // Integer division truncates toward zero, so x = 19.7 gives 19 / 8 = chunk 2.
                // LoadWorldChunk then rejects any neighbours with negative coordinates.
                Vector2Int chunk = new Vector2Int((int)position.x / WorldChunk.TerrainSize, (int)position.z / WorldChunk.TerrainSize);
                LoadWorldChunk(chunk.x + x, chunk.y + y);
            }
        }
    }


    /// <summary>
    /// The count only matters when a prefab's pool is first created. Later calls for the same
    /// prefab leave its pool unchanged whatever count they pass.
    /// </summary>
    private void Init(GameObject prefab = null, int count = 1)
    {
        // check if instance needs to be initialized
        if (pools == null)
        {
            pools = new ConcurrentDictionary<GameObject, Pool>();
        }

        // check if given prefab has a corresponding pool
        if (prefab != null && !pools.ContainsKey(prefab))
        {
            pools[prefab] = new Pool(prefab, count);
        }
    }

    /// <summary>
    /// All instances are spawned before any is despawned, so the pool holds count distinct objects.
    /// Spawning and despawning one at a time could hand back the same instance every time.
    /// </summary>
    private void Preload(GameObject prefab, int count = 1)
    {
        Init(prefab, count);

        // create empty gameObject array
        GameObject[] obs = new GameObject[count];

        for (int i = 0; i < count; i++)     // spawn given amount gameObjects
        {
            obs[i] = Spawn(prefab, Vector3.zero, Quaternion.identity);
        }

        for (int i = 0; i < count; i++)     // despawn them
        {
            Despawn(obs[i], prefab);
        }
    }

    private GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        Init(prefab);

        return pools[prefab].Spawn(position, rotation);
    }

    private void Despawn(GameObject obj, GameObject prefab)
    {
        // Pool membership is checked by instance ID. An object not spawned by this prefab's pool
        // is destroyed instead. A prefab with no pool throws KeyNotFoundException from the
        // indexer.
        if (pools[prefab].instances.ContainsKey(obj.GetInstanceID()))
        {
            pools[prefab].Despawn(obj);
        }
        else
        {
            Debug.Log("Object " + obj.name + " wasn't spawned from a pool. Destroying it instead.");
            Destroy(obj);
        }
    }

    /// <summary>
    /// prev and next are chunk coordinates. With r = 1, moving from (5,5) to (6,5) unloads the
    /// column x = 4, y = 4..6, and loads the column x = 7. Unloading runs first, so objects it
    /// returns to the pools are available to the loads.
    /// </summary>
    public void LoadWorldChunks(Vector2Int prev, Vector2Int next)
    {
        // A negative target stops the whole update, so no chunks are unloaded either.
        if (next.x < 0 || next.y < 0) return;

        List<Vector2Int> prevMatrix = new List<Vector2Int>();
        List<Vector2Int> nextMatrix = new List<Vector2Int>();

        int renderDistance = CameraOrbit.Instance.TerrainRenderDistance;
        for (int y = -renderDistance; y <= renderDistance; y++)
        {
            for (int x = -renderDistance; x <= renderDistance; x++)
            {
                prevMatrix.Add(prev + new Vector2Int(x, y));
                nextMatrix.Add(next + new Vector2Int(x, y));
            }
        }

        IEnumerable<Vector2Int> except = prevMatrix.Except(nextMatrix);
        IEnumerable<Vector2Int> resEx = nextMatrix.Except(prevMatrix);

        foreach (Vector2Int e in except)
        {
            if (e.x < 0 || e.y < 0) continue;
            UnloadWorldChunk(e.x, e.y);
        }
        foreach (Vector2Int e in resEx)
        {
            if (e.x < 0 || e.y < 0) continue;
            Debug.Log("Loading World " + e.ToString());
            LoadWorldChunk(e.x, e.y);
        }
    }

    private void LoadWorldChunk(int x, int y)
    {
        if (x < 0 || y < 0) return;
        // The block must lie fully inside the texture. A 64-pixel-wide texture allows x up to 7,
        // since (7+1)*8 = 64.
        if ((x + 1) * WorldChunk.TerrainSize > universe.texture.width || (y + 1) * WorldChunk.TerrainSize > universe.texture.height) return;

        Color[] chunkPixels = universe.texture.GetPixels(x * WorldChunk.TerrainSize, y * WorldChunk.TerrainSize, WorldChunk.TerrainSize, WorldChunk.TerrainSize);
        GameObject terrainMesh = pools[terrainPrefab].Spawn(new Vector3(x * WorldChunk.TerrainSize, 0f, y * WorldChunk.TerrainSize), Quaternion.identity);

        // TryAdd fails if the chunk is already loaded, for example when InitializeChunks overlaps
        // an earlier load. The object just taken from the pool is then returned to it.
        if (!TerrainMeshes.TryAdd(new Vector2Int(x, y), terrainMesh))
        {
            Despawn(terrainMesh, terrainPrefab);
            return;
        }

        terrainMesh.SetActive(true);

        TerrainMesh mesh = terrainMesh.GetComponent<TerrainMesh>();
        // The origin is the chunk's first tile, in tile units: chunk (2,3) starts at (16,24).
        mesh.Initialize(new Vector2Int(x * WorldChunk.TerrainSize, y * WorldChunk.TerrainSize), chunkPixels);

        if (!mesh.LowPoly)
        {
            mesh.SmoothEdges();
        }
        else
        {
            mesh.UpdateColors();
        }
        

        // ToList iterates over a copy of the tile collection.
        foreach (Terrain tile in mesh.Tiles.Values.ToList())
        {
            if (tile.SpawnSceneryObject())
            {
                GameObject scenery = pools[sceneryPrefab].Spawn(new Vector3(tile.position.x, 0f, tile.position.y), Quaternion.identity);
                scenery.SetActive(true);
                Scenery sceneryComponent = scenery.GetComponent<Scenery>();
                // The terrain colour is multiplied by 1.25 before it is given to the scenery.
                sceneryComponent.Initialize(tile.FoliageValue, tile.CurrentBiome, tile.TerrainColor * 1.25f);

                SceneryTiles.TryAdd(tile.position, sceneryComponent);
            }
        }

    }

    private void UnloadWorldChunk(int x, int y)
    {
        if (x < 0 || y < 0) return;


        // Removing the entry before anything else makes a second unload of the same chunk return
        // at once.
        if (!TerrainMeshes.TryRemove(new Vector2Int(x, y), out GameObject terrainMesh))
        {
            return;
        }

        TerrainMesh mesh = terrainMesh.GetComponent<TerrainMesh>();

        foreach (Vector2Int tile in mesh.Tiles.Keys.ToList())
        {
            // Adds the chunk origin to the tile key to rebuild the SceneryTiles key. Tile (3,2) in
            // chunk (1,4) becomes (11,34). This must equal the tile.position used as the key when
            // the chunk was loaded, or the scenery is never returned to its pool.
            if (!SceneryTiles.TryRemove(tile + new Vector2Int(x, y) * WorldChunk.TerrainSize, out Scenery scenery))
            {
                continue;
            }

            Despawn(scenery.gameObject, sceneryPrefab);
        }

        Despawn(terrainMesh, terrainPrefab);
    }

    /// <summary>
    /// Uses the same square comparison as LoadWorldChunks, but over SceneryRenderDistance.
    /// Positions are looked up directly in SceneryTiles, so prev and next must use the same units
    /// as its keys. Positions with no tracked scenery are skipped, and nothing is returned to a
    /// pool.
    /// </summary>
    public void LoadSceneryChunks(Vector2Int prev, Vector2Int next)
    {
        if (next.x < 0 || next.y < 0) return;

        List<Vector2Int> prevMatrix = new List<Vector2Int>();
        List<Vector2Int> nextMatrix = new List<Vector2Int>();

        int renderDistance = CameraOrbit.Instance.SceneryRenderDistance;
        for (int y = -renderDistance; y <= renderDistance; y++)
        {
            for (int x = -renderDistance; x <= renderDistance; x++)
            {
                prevMatrix.Add(prev + new Vector2Int(x, y));
                nextMatrix.Add(next + new Vector2Int(x, y));
            }
        }

        IEnumerable<Vector2Int> except = prevMatrix.Except(nextMatrix);
        IEnumerable<Vector2Int> resEx = nextMatrix.Except(prevMatrix);

        foreach (Vector2Int position in except)
        {
            if (position.x < 0 || position.y < 0) continue;
            if (!SceneryTiles.TryGetValue(position, out Scenery scenery))
            {
                continue;
            }

            scenery.Hide();

        }
        foreach (Vector2Int position in resEx)
        {
            if (position.x < 0 || position.y < 0) continue;
            if (!SceneryTiles.TryGetValue(position, out Scenery scenery))
            {
                continue;
            }

            scenery.Show();
        }
    }
}
