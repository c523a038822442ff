/*
 * Builds a chunk's terrain as one Unity mesh made of a flat grid of square tiles, plus an optional
 * second quad mesh drawn under it. Awake chooses the tile vertex layout, builds the geometry once
 * and assigns the atlas texture. Initialize then creates one Terrain per input pixel and paints
 * each tile's vertex colors and atlas UVs. SmoothEdges can run later to fade tile edges that
 * border lower-palette neighbors and to retexture the under-mesh. All editing happens on CPU-side
 * lists addressed by tile index, and nothing shows until an Update method copies a list into its
 * Mesh, so the order is Awake, then Initialize, then SmoothEdges.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;

/// <summary>
/// Needs atlas and the mesh filters and renderers assigned in the inspector before Awake runs; the
/// sMesh pair is used only when LowPoly is false.
/// </summary>
public class TerrainMesh : MonoBehaviour
{
    // Low Poly Tile
    // -------------
    // (0)-(1)-(2)
    //  | \ | / |
    // (7)-(8)-(3)
    //  | / | \ |
    // (6)-(5)-(4)
    //
    // 0: Tile Corner
    // 1-7: Edges
    // 8: Center Tile / Shared Center
    // 1-8: Vertex

    public enum Direction
    {
        /// <summary>
        /// Values 0 to 7 follow the perimeter order of vertexHighPolyOffset, so a Direction cast to
        /// int indexes a vertex inside a nine-vertex tile block; the center vertex 8 has no member.
        /// </summary>
        SW, //0
        W,  //1
        NW, //2
        N,  //3
        NE, //4
        E,  //5 
        SE, //6
        S,  //7
    }

    /// <summary>
    /// Pixel size of one atlas cell; the atlas size divided by it gives the number of cells per
    /// axis.
    /// </summary>
    private const float TILE_UV_SIZE = 16;

    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private MeshFilter meshFilter;

    private Mesh mesh;

    [SerializeField]
    private MeshRenderer sMeshRenderer;

    [SerializeField]
    private MeshFilter sMeshFilter;

    private Mesh sMesh;

    /// <summary>
    /// Holds one block of TILE_VERTEX_COUNT vertices per tile, in z-major tile order; normals, uv
    /// and colors run parallel to it by index, and triangles index into it.
    /// </summary>
    private List<Vector3> vertices;

    private List<int> triangles;

    private List<Vector3> normals;

    public List<Vector2> uv;

    private List<Color> colors;

    /// <summary>
    /// Size of one atlas cell in UV space; the sub-mesh UVs are scaled by this value too.
    /// </summary>
    private Vector2 uvScale;

    /// <summary>
    /// Sub-mesh lists always use four-vertex tile blocks, whatever LowPoly says.
    /// </summary>
    private List<Vector3> sVertices;

    private List<int> sTriangles;

    private List<Vector3> sNormals;

    public List<Vector2> sUv;

    private List<Color> sColors;

    private Vector2 sUvScale;

    private float atlasWidth;

    private float atlasHeight;

    private float atlasPadding = 1;

    public Texture atlas;

    private bool tex = true;

    public bool initialized = false;

    /// <summary>
    /// Keyed by local tile coordinates from 0 to TerrainSize-1, not by world coordinates;
    /// Initialize replaces the whole dictionary.
    /// </summary>
    public ConcurrentDictionary<Vector2Int, Terrain> Tiles = new ConcurrentDictionary<Vector2Int, Terrain>();

    /// <summary>
    /// Offsets the Perlin sample positions in SetSubTileVertices, so neighboring chunks sample one
    /// continuous noise field.
    /// </summary>
    public Vector2Int WorldPosition;

    public bool LowPoly = false;

    /// <summary>
    /// The starting value of 9 is overwritten in Awake by the count of the chosen offset list.
    /// </summary>
    private int TILE_VERTEX_COUNT = 9;

    /// <summary>
    /// Corner order 0 to 3 matches the vertex order that AddQuad writes for low-poly tiles.
    /// </summary>
    private List<Vector3> vertexLowPolyOffset = new List<Vector3>
    {
        new Vector3(0, 0, 0), //SW
        new Vector3(0, 0, 1), //NW
        new Vector3(1, 0, 1), //NE
        new Vector3(1, 0, 0), //SE
    };

    /// <summary>
    /// Perimeter order matches the Direction values, with the center last at index 8, the same
    /// order AddQuad writes.
    /// </summary>
    private List<Vector3> vertexHighPolyOffset = new List<Vector3>
    {
        new Vector3(0, 0, 0), //SW
        new Vector3(0, 0, 0.5f), //W
        new Vector3(0, 0, 1), //NW
        new Vector3(0.5f, 0, 1), //N
        new Vector3(1, 0, 1), //NE
        new Vector3(1, 0, 0.5f), //E
        new Vector3(1, 0, 0), //SE
        new Vector3(0.5f, 0, 0), //S
        new Vector3(0.5f, 0, 0.5f) //Center Vertex
    };

    /// <summary>
    /// Awake points this at one of the two offset lists (a reference assignment in C#), and
    /// SetTileVertices reads it.
    /// </summary>
    private List<Vector3> vertexOffset = new List<Vector3>();

    private void Awake()
    {
        //----------------
        // UV Atlas Values
        //----------------
        atlasWidth = atlas.width / TILE_UV_SIZE; // Width / Tile Texture Size
        atlasHeight = atlas.height / TILE_UV_SIZE; // Height / Tile Texture Size
        // Example: a 256x128 atlas gives 16x8 cells and uvScale (0.0625, 0.125), so cell (3,1)
        // covers u 0.1875 to 0.25 and v 0.125 to 0.25.
        uvScale = new Vector2(1.0f / atlasWidth, 1.0f / atlasHeight);

        //----------------
        // Low / High Poly
        //----------------
        if (LowPoly)
        {
            // Must be set before GenerateMesh, because AddQuad and every vStart calculation read
            // TILE_VERTEX_COUNT.
            TILE_VERTEX_COUNT = vertexLowPolyOffset.Count;
            vertexOffset = vertexLowPolyOffset;
        }
        else
        {
            TILE_VERTEX_COUNT = vertexHighPolyOffset.Count;
            vertexOffset = vertexHighPolyOffset;
        }

        GenerateMesh();

        meshFilter.mesh = mesh;

        meshRenderer.material.mainTexture = atlas;

        meshRenderer.sortingLayerName = "Terrain Mesh"; //Establish Layer (0)
        meshRenderer.sortingOrder = -250; //Set Pixel Order In Layer

        if (!LowPoly)
        {
            // The sub-mesh is only built in high-poly mode, so sMesh and its lists stay null in
            // low-poly mode.
            GenerateSubMesh();

            sMeshFilter.mesh = sMesh;

            sMeshRenderer.material.mainTexture = atlas;

            sMeshRenderer.sortingLayerName = "Terrain Sub Mesh";
            // Order -260 is lower than the main mesh's -250, and the quads sit 0.001 below it, so
            // the sub-mesh is drawn first as a backdrop.
            sMeshRenderer.sortingOrder = -260;
        }
    }

    //Initialize TerrainMesh
    public void Initialize(Vector2Int worldPosition, Color[] pixels)
    {
        WorldPosition = worldPosition;

        // A fresh dictionary drops tiles from any earlier Initialize; TryAdd cannot hit a
        // duplicate here because each i gives a distinct (x, z).
        Tiles = new ConcurrentDictionary<Vector2Int, Terrain>();

        // Resets every vertex to opaque white first, so alpha left by an earlier SmoothEdges does
        // not carry over.
        ClearColors();

        //------------------
        // Tile Vertex Color
        //------------------
        for (int i = 0; i < pixels.Length; i++) // For Each Pixel (Tile)
        {
            // Pixels are read row by row: if TerrainSize were 16, i = 35 gives tile x = 3, z = 2.
            // SetTileColor does no bounds check, so pixels longer than TerrainSize squared throws.
            int x = i % WorldChunk.TerrainSize;
            int z = i / WorldChunk.TerrainSize;

            // Terrain gets world tile coordinates, the chunk's transform position truncated to int
            // plus the local offset, while the dictionary key stays local.
            Terrain t = new Terrain(
                (int)this.transform.position.x + x,
                (int)this.transform.position.z + z,
                pixels[i]);

            Tiles.TryAdd(new Vector2Int(x, z), t);

            SetTileColor(x, z, t.TerrainColor); //Paint Terrain
            SetUV(x, z, t.TerrainUV); //Paint Texture

            // Every under-tile starts at atlas cell (1,0), which the inline note calls a
            // transparent background.
            if (!LowPoly)
                SetSubUV(x, z, new Vector2(1, 0)); // 1:0 - Transparent BG
        }

        // Pushes the edited lists into the mesh; the colors painted above go to the mesh only when
        // UpdateColors is called.
        UpdateVertices();
        UpdateUVs();

        if (!LowPoly)
        {
            UpdateSubVertices();
            UpdateSubUVs();
        }
    }

    /// <summary>
    /// Generate a flat plane [Tile x 16^2]. Add vertices, triangles, normals, colors and then update the ui tile map in the inspector
    /// </summary>
    private void GenerateMesh()
    {
        //Generate New Mesh
        mesh = new Mesh();
        vertices = new List<Vector3>();
        triangles = new List<int>();
        normals = new List<Vector3>();
        uv = new List<Vector2>();
        colors = new List<Color>();

        // z in the outer loop and x in the inner loop make tile (x, z) the (z*TerrainSize + x)th
        // block, which is the vStart formula used everywhere else.
        for (int z = 0; z < WorldChunk.TerrainSize; z++)
        {
            for (int x = 0; x < WorldChunk.TerrainSize; x++)
            {
                //Create Quad In Empty Arrays
                AddQuad(x, z);
            }
        }

        UpdateMesh();
    }

    private void GenerateSubMesh()
    {
        sMesh = new Mesh();
        sVertices = new List<Vector3>();
        sTriangles = new List<int>();
        sNormals = new List<Vector3>();
        sUv = new List<Vector2>();
        sColors = new List<Color>();

        for (int z = 0; z < WorldChunk.TerrainSize; z++)
        {
            for (int x = 0; x < WorldChunk.TerrainSize; x++)
            {
                //Create Quad In Empty Arrays
                AddSubQuad(x, z);
            }
        }

        UpdateSubMesh();
    }

    // Create Tile Plane [VERTEX-COUNT x 1^2]
    private void AddQuad(int x, int z)
    {
        // Example: with TerrainSize 16 in high-poly mode, tile (2,1) starts at (1*16+2)*9 = 162
        // and fills indices 162 to 170.
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        if (LowPoly)
        {
            vertices.AddRange(new List<Vector3>
            {
                new Vector3(x+0, 0, z+0), // 0
                new Vector3(x+0, 0, z+1), // 1
                new Vector3(x+1, 0, z+1), // 2
                new Vector3(x+1, 0, z+0)  // 3
            });

            // Both triangles wind clockwise when seen from +y (0,0 to 0,1 to 1,1), so the upward
            // face is the front face under Unity's culling.
            triangles.AddRange(new List<int>
            {
                vStart+0, vStart+1, vStart+2,
                vStart+0, vStart+2, vStart+3,
            });

            normals.AddRange(new List<Vector3>
            {
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward
            });

            //3-1 is the Terrain Sprite location in the UV atlas.
            Vector2 atlasPos = new Vector2(3, 1); //off set atlas texture area for terrain.

            // Every new tile samples atlas cell (3,1) until SetUV replaces its UVs.
            uv.AddRange(new List<Vector2>
            {
                (new Vector2(0, 0) + atlasPos) * uvScale, //0
                (new Vector2(0, 1) + atlasPos) * uvScale, //1
                (new Vector2(1, 1) + atlasPos) * uvScale, //2
                (new Vector2(1, 0) + atlasPos) * uvScale  //3
            });

            colors.AddRange(new List<Color>
            {
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1)
            });
        }
        else
        {
            // Eight triangles, two for each quarter of the tile (SW, NW, NE, SE); each quarter
            // shares the center 8 and one odd edge vertex, which is why SetVertexGroupAlpha treats
            // odd vertices as triangle groups.
            vertices.AddRange(new List<Vector3>
            {
                new Vector3(x+0, 0, z+0), // 0
                new Vector3(x+0, 0, z+0.5f), //
                new Vector3(x+0, 0, z+1), // 1
                new Vector3(x+0.5f, 0, z+1), //
                new Vector3(x+1, 0, z+1), // 2
                new Vector3(x+1, 0, z+0.5f), //
                new Vector3(x+1, 0, z+0), // 3
                new Vector3(x+0.5f, 0, z+0), //
                new Vector3(x+0.5f, 0, z+0.5f) //
            });

            //Clockwise for Direction | SW W NW N NE E SE S Center
            triangles.AddRange(new List<int>
            {
                // Edges
                vStart+1, vStart+8, vStart+7,
                vStart+1, vStart+7, vStart+0,
                vStart+1, vStart+2, vStart+3,
                vStart+1, vStart+3, vStart+8,
                vStart+3, vStart+4, vStart+5,
                vStart+3, vStart+5, vStart+8,
                vStart+5, vStart+6, vStart+7,
                vStart+5, vStart+7, vStart+8
            });

            normals.AddRange(new List<Vector3>
            {
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward,
                -Vector3.forward
            });

            //3-1 is the Terrain Sprite location in the UV atlas.
            Vector2 atlasPos = new Vector2(3, 1); //off set atlas texture area for terrain.

            uv.AddRange(new List<Vector2>
            {
                (new Vector2(0, 0) + atlasPos) * uvScale, //0
                (new Vector2(0, 0.5f) + atlasPos) * uvScale,
                (new Vector2(0, 1) + atlasPos) * uvScale, //1
                (new Vector2(0.5f, 1) + atlasPos) * uvScale,
                (new Vector2(1, 1) + atlasPos) * uvScale, //2
                (new Vector2(1, 0.5f) + atlasPos) * uvScale,
                (new Vector2(1, 0) + atlasPos) * uvScale, //3
                (new Vector2(0.5f, 0) + atlasPos) * uvScale,
                (new Vector2(0.5f, 0.5f) + atlasPos) * uvScale
            });

            colors.AddRange(new List<Color>
            {
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1),
                new Color(1, 1, 1, 1)
            });
        }
    }

    private void AddSubQuad(int x, int z)
    {
        // Each under-tile sits 0.001 below the main tile so the two surfaces do not share the same
        // depth.
        sVertices.AddRange(new List<Vector3>
        {
            new Vector3(x+0, -0.001f, z+0),
            new Vector3(x+0, -0.001f, z+1),
            new Vector3(x+1, -0.001f, z+1),
            new Vector3(x+1, -0.001f, z+0)
        });

        // Uses a fixed stride of 4 because sub-mesh tiles are always quads.
        int vStart = (z * WorldChunk.TerrainSize + x) * 4;

        sTriangles.AddRange(new List<int>
        {
            vStart+0, vStart+1, vStart+2,
            vStart+0, vStart+2, vStart+3,
        });

        sNormals.AddRange(new List<Vector3>
        {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
        });

        //off set atlas texture area for terrain.
        Vector2 atlasPos = new Vector2(1, 0);

        // Sub-mesh UVs default to cell (1,0), the same cell Initialize sets.
        sUv.AddRange(new List<Vector2>
        {
            (new Vector2(0, 0) + atlasPos) * uvScale, //0
            (new Vector2(0, 1) + atlasPos) * uvScale, //1
            (new Vector2(1, 1) + atlasPos) * uvScale, //2
            (new Vector2(1, 0) + atlasPos) * uvScale, //3
        });

        sColors.AddRange(new List<Color>
        {
            new Color(1, 1, 1, 1),
            new Color(1, 1, 1, 1),
            new Color(1, 1, 1, 1),
            new Color(1, 1, 1, 1)
        });
    }

    /// <summary>
    /// Update the visual mesh in the inspector
    /// </summary>
    private void UpdateMesh()
    {
        // Vertices are assigned before triangles because Unity checks triangle indices against the
        // current vertex count.
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();
        mesh.colors = colors.ToArray();
    }

    private void UpdateSubMesh()
    {
        sMesh.vertices = sVertices.ToArray();
        sMesh.triangles = sTriangles.ToArray();
        sMesh.normals = sNormals.ToArray();
        sMesh.uv = sUv.ToArray();
        sMesh.colors = sColors.ToArray();
    }

    //Individually Sets Vertex Corner Heights
    public void SetVertexHeight(int x, int z, int vert, float y)
    {
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        // Only the y component changes; the vertex keeps its grid x and z.
        vertices[vStart + vert] = new Vector3(vertices[vStart + vert].x, y, vertices[vStart + vert].z);
    }

    public void SetTileVertices(int x, int z, Color c)
    {
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        // Height is 100 times the average of r, g and b; for example color (0.6, 0.3, 0.3) gives
        // intensity 0.4 and puts every vertex of the tile at y = 40, so the tile stays flat.
        float size = 100 * ColorIntensity(c);

        for (int i = 0; i < TILE_VERTEX_COUNT; i++)
        {
            vertices[vStart + i] = vertexOffset[i] + new Vector3(x, size, z);
        }

        Terrain t;
        if (!Tiles.TryGetValue(new Vector2Int(x, z), out t))
            return;
    }

    //Set Individual Tile Sub-Mesh Vertices
    private void SetSubTileVertices(int x, int z)
    {
        int vStart = (z * WorldChunk.TerrainSize + x) * vertexLowPolyOffset.Count;

        for (int i = 0; i < vertexLowPolyOffset.Count; i++)
        {
            // Noise is sampled at world tile position / 10 per corner, then raised by 0.9, so
            // under-tile corners get heights from about 0.9 to 1.9 that agree at shared corners.
            float size =
                Mathf.PerlinNoise(
                    (WorldPosition.x + x + vertexLowPolyOffset[i].x) / 10, (WorldPosition.y + z + vertexLowPolyOffset[i].z) / 10)
                + 0.9f;

            sVertices[vStart + i] = vertexLowPolyOffset[i] + new Vector3(x, size, z);
        }
    }

    //Sets UV for Each Tile
    public void SetUV(int x, int z, Vector2 pos)
    {
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        // Rejects a negative or past-the-end block start; only the combined index is checked, not
        // x or z one by one.
        if (vStart < 0 || vStart >= WorldChunk.TerrainSize * WorldChunk.TerrainSize * TILE_VERTEX_COUNT) return;

        float innerEdge = 0.999f;
        // Insetting by 0.001 from each cell border keeps sampling inside the 16-pixel cell, so
        // texels from the neighboring atlas cell do not bleed in at tile seams.
        float outerEdge = 0.001f;

        if (LowPoly)
        {
            uv[vStart] =        (new Vector2(outerEdge, outerEdge) + pos) * uvScale; //0
            uv[vStart + 1] =    (new Vector2(outerEdge, innerEdge) + pos) * uvScale; //1
            uv[vStart + 2] =    (new Vector2(innerEdge, innerEdge) + pos) * uvScale; //2
            uv[vStart + 3] =    (new Vector2(innerEdge, outerEdge) + pos) * uvScale; //3
        }
        else
        {
            uv[vStart] =        (new Vector2(outerEdge, outerEdge) + pos) * uvScale; //0
            // Edge vertices take the midpoint 0.5 on one axis and the center takes 0.5 on both,
            // mirroring the geometry offsets so the texture maps to the tile without distortion.
            uv[vStart + 1] =    (new Vector2(outerEdge, 0.5f) + pos) * uvScale; //1
            uv[vStart + 2] =    (new Vector2(outerEdge, innerEdge) + pos) * uvScale; //2
            uv[vStart + 3] =    (new Vector2(0.5f, innerEdge) + pos) * uvScale; //3
            uv[vStart + 4] =    (new Vector2(innerEdge, innerEdge) + pos) * uvScale; //4
            uv[vStart + 5] =    (new Vector2(innerEdge, 0.5f) + pos) * uvScale; //5
            uv[vStart + 6] =    (new Vector2(innerEdge, outerEdge) + pos) * uvScale; //6
            uv[vStart + 7] =    (new Vector2(0.5f, outerEdge) + pos) * uvScale; //7
            uv[vStart + 8] =    (new Vector2(0.5f, 0.5f) + pos) * uvScale; //8
        }
    }

    //Sets UV for Each Tile
    private void SetSubUV(int x, int z, Vector2 pos)
    {
        // The stride is always 4, matching the sub-mesh's quad blocks.
        int vStart = (z * WorldChunk.TerrainSize + x) * vertexLowPolyOffset.Count;

        if (vStart < 0 || vStart >= WorldChunk.TerrainSize * WorldChunk.TerrainSize * vertexLowPolyOffset.Count) return;

        float innerEdge = 0.999f;
        float outerEdge = 0.001f;

        sUv[vStart] =       (new Vector2(outerEdge, outerEdge) + pos) * uvScale; //0
        sUv[vStart + 1] =   (new Vector2(outerEdge, innerEdge) + pos) * uvScale; //1
        sUv[vStart + 2] =   (new Vector2(innerEdge, innerEdge) + pos) * uvScale; //2
        sUv[vStart + 3] =   (new Vector2(innerEdge, outerEdge) + pos) * uvScale; //3
    }

    private void SetTileColor(int x, int z, Color color)
    {
        // Paints the whole block a single color, so the tile has no gradient until alpha is
        // changed.
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        for (int i = 0; i < TILE_VERTEX_COUNT; i++)
        {
            colors[vStart + i] = color; //Set Color of Vertex
        }
    }

    //Set Individual Vertex Alpha
    private void SetVertexAlpha(int x, int z, int vert, float alpha)
    {
        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        // Only alpha changes; rgb from the earlier paint is kept.
        Color color = colors[vStart + vert];

        colors[vStart + vert] = new Color(color.r, color.g, color.b, alpha); //Set Color of Vertex
    }

    //Set Vertex Group Alpha
    private void SetVertexGroupAlpha(int x, int z, int vert, float alpha)
    {
        //Skip Check to Modify Center
        if (vert == TILE_VERTEX_COUNT - 1)
            return;

        int vStart = (z * WorldChunk.TerrainSize + x) * TILE_VERTEX_COUNT;

        // The center vertex (TILE_VERTEX_COUNT - 1) was rejected just above, so from here vert is
        // a perimeter vertex.
        if (vStart < 0 || vStart >= WorldChunk.TerrainSize * WorldChunk.TerrainSize * TILE_VERTEX_COUNT) return;

        //Corner Tiles are Evens, So Pick Tri Groups On Odds
        if (vert % 2 == 1)
        {
            //Blend Neighbors
            for (int i = -1; i <= 1; i++)
            {
                // An odd edge vertex and its two perimeter neighbors are faded, wrapping modulo
                // the 8 perimeter vertices; for vert = 7 (S) this touches 6, 7 and (7+1)%8 = 0,
                // the SE, S and SW vertices.
                Color color = colors[vStart + ((vert + i) % (TILE_VERTEX_COUNT - 1))];

                colors[vStart + ((vert + i) % (TILE_VERTEX_COUNT - 1))] = new Color(color.r, color.g, color.b, alpha); //Set Color of Vertex
            }
        }
        else //Modify One Corner
        {
            // An even vert is a tile corner, so only that single vertex is faded.
            Color color = colors[vStart + vert];

            colors[vStart + vert] = new Color(color.r, color.g, color.b, alpha); //Set Color of Vertex
        }
    }

    /// <summary>
    /// Updates the Vertices in the Editor
    /// </summary>
    public void UpdateVertices()
    {
        // List edits such as SetVertexHeight or SetTileVertices only reach the mesh through this
        // call.
        mesh.vertices = vertices.ToArray();
    }

    /// <summary>
    /// Updates the UVs in the Editor
    /// </summary>
    public void UpdateUVs()
    {
        mesh.uv = uv.ToArray();
    }

    /// <summary>
    /// Updates the Colors in the Editor
    /// </summary>
    public void UpdateColors()
    {
        mesh.colors = colors.ToArray();
    }

    //Reset Vertex Colors
    public void ClearColors()
    {
        // Restores alpha to 1 as well as rgb; the mesh keeps its old colors until UpdateColors
        // runs.
        for (int i = 0; i < colors.Count; i++)
        {
            colors[i] = Color.white; //Set Color of Vertex
        }
    }

    private void UpdateSubVertices()
    {
        sMesh.vertices = sVertices.ToArray();
    }

    public void UpdateSubUVs()
    {
        sMesh.uv = sUv.ToArray();
    }

    public void SmoothEdges()
    {
        // Maps the 3x3 scan order (rows z-1, z, z+1, each scanning x-1 to x+1) to the nine-vertex
        // tile positions, so scan slot 0 is the SW corner and slot 4, the tile itself, is the
        // center.
        int[] edgeVertex = new int[]
        {
            0, //SW
            7, //S
            6, //SE
            1, //W
            8, //Center
            5, //E
            2, //NW
            3, //N
            4, //NE
        };

        for (int z = 0; z < WorldChunk.TerrainSize; z++)
        {
            for (int x = 0; x < WorldChunk.TerrainSize; x++)
            {
                Vector2Int direction = new Vector2Int(x, z);

                Terrain t;
                // Tiles that are not in the dictionary, such as before Initialize, are skipped.
                if (!Tiles.TryGetValue(direction, out t))
                    continue;

                // Starts at -1 because it is incremented before each lookup, so the first neighbor
                // uses slot 0.
                int dir = -1;
                int neighborCount = 0;
                Vector2 neighborUV = Vector2.zero;

                for (int dis = -1; dis <= 1; dis++)
                {
                    for (int i = -1; i <= 1; i++)
                    {
                        // Incremented before the lookup so a missing neighbor still uses up its
                        // slot and keeps dir in step with edgeVertex.
                        dir += 1;

                        //Loop Through each Neighbor
                        Terrain nT;
                        // Neighbors outside the chunk are absent from Tiles, so tiles on the chunk
                        // border are not compared across chunk boundaries.
                        if (!Tiles.TryGetValue(new Vector2Int(x + i, z + dis), out nT))
                            continue;

                        //Neighbor is Lower
                        if ((int)t.CurrentBiome.Palette > (int)nT.CurrentBiome.Palette)
                        {
                            // The tile compared with itself (slot 4) is never strictly greater, so
                            // the center is not faded here; it is only half-faded by the count
                            // check below.
                            SetVertexGroupAlpha(x, z, edgeVertex[dir], 0);

                            // When several neighbors are lower, the last one in scan order decides
                            // the under-tile texture.
                            neighborUV = nT.TerrainUV;

                            neighborCount++;
                        }
                    }
                }

                // More than three lower neighbors, for example a tile surrounded on four sides,
                // leaves the center half transparent so the under-mesh shows through.
                if (neighborCount > 3)
                {
                    SetVertexAlpha(x, z, 8, 0.5f);
                }

                // With no lower neighbor, neighborUV is still zero, so the under-tile is moved to
                // atlas cell (0,0) in place of the (1,0) set by Initialize.
                SetSubUV(x, z, neighborUV);
            }
        }

        UpdateColors();
        UpdateSubUVs();
    }

    //Average Color Value
    private float ColorIntensity(Color c)
    {
        // Unweighted mean of r, g and b in the 0 to 1 range; alpha is ignored.
        return (c.r + c.g + c.b) / 3;
    }
}
