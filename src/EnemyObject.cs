/*
 * Remote enemy entity with a tick rate of 4 that always uses the goblin_grunt sprite set.
 */
using UnityEngine;

public class EnemyObject : EntityObject
{
    public ushort ID;

    private void Awake()
    {
        tickRate = 4;
    }

    private void Start()
    {
        this.sprites = SpriteDatabase.Instance.Entity["goblin_grunt"];
    }

    private float renderDistance = 16;
}
