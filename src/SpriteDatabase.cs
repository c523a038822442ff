/*
 * On Awake, indexes the serialized EntitySprites list by ID into the Entity dictionary. A repeated
 * ID makes Dictionary.Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteDatabase : MonoSingleton<SpriteDatabase>
{
    [SerializeField]
    public List<EntitySprite> EntitySprites;

    [HideInInspector]
    public Dictionary<string, EntitySprite> Entity = new Dictionary<string, EntitySprite>();

    void Awake()
    {
        foreach (var entitySprite in EntitySprites)
        {
            Entity.Add(entitySprite.ID, entitySprite);
        }
    }
}
