/*
 * On Start, walks every cell in the tilemap's bounds and spawns a wall prefab, parented to this
 * object, for each cell whose sprite is named "wall_mid". Cell x and y become world x and z, and
 * the cell's z becomes the height.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class TileGenerator3D : MonoBehaviour
{
    [SerializeField]
    private Tilemap tileMap;
    [SerializeField]
    private GameObject wallPrefab;


    void Start()
    {
        SpawnObjects();
    }

    // Update is called once per frame
    void Update()
    {

    }


    void SpawnObjects()
    {
        BoundsInt bounds = tileMap.cellBounds;

        foreach (Vector3Int posistion in bounds.allPositionsWithin)
        {
            Sprite tile = tileMap.GetSprite(posistion);

            if (tile != null)
            {
                if (tile.name == "wall_mid")
                {
                    GameObject temp = Instantiate(wallPrefab, this.transform);
                    temp.transform.position = new Vector3(posistion.x, posistion.z, posistion.y);
                }

            }
        }
    }

}
