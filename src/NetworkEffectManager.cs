/*
 * Creates and removes spell effect objects as the server reports them, keeping player and enemy
 * effects in separate tables keyed by the server's effect id. Awake subscribes ParseMessage to the
 * network client, which reads the message tag and hands the payload reader to one of four
 * handlers. Spawn messages carry fixed-size records. Each record picks a prefab from its preset,
 * places it ahead along its velocity to cover network delay, fills in the effect's id, heading and
 * velocity, and registers it. Despawn messages look the id up, remove it and destroy the object.
 */
using DarkRift;
using DarkRift.Client;
using DarkRift.Client.Unity;
using UnityEngine;
using System.Collections.Concurrent;
using Scripts.Networking;

public class NetworkEffectManager : MonoSingleton<NetworkEffectManager>
{
    /// <summary>
    /// Separate tables let a player effect and an enemy effect share the same id. Within this class
    /// an id is added on spawn and removed only by the matching despawn handler.
    /// </summary>
    public ConcurrentDictionary<int, EffectBehaviour> EnemyEffects = new ConcurrentDictionary<int, EffectBehaviour>();
    public ConcurrentDictionary<int, EffectBehaviour> PlayerEffects = new ConcurrentDictionary<int, EffectBehaviour>();

    [SerializeField]
    private GameObject slash;
    [SerializeField]
    private GameObject fireball;
    [SerializeField]
    private GameObject ice_spikes;

    private void Awake()
    {
        // Ensure we have a client object to use.
        if(MonoSingleton<UnityClient>.Instance == null)
        {
            Debug.LogError("Client unassigned in PlayerSpawner.");
            Application.Quit();
            return;
        }

        // Register event for when message recieved.
        MonoSingleton<UnityClient>.Instance.MessageReceived += ParseMessage;
    }

    public void ParseMessage(object sender, MessageReceivedEventArgs e)
    {
        // The message and reader are both disposed when the switch returns, so handlers must
        // finish reading the payload before returning and must not keep the reader.
        using (Message message = e.GetMessage())
        using (DarkRiftReader reader = message.GetReader())
        {
            switch ((Tag)message.Tag)
            {
                case Tag.SpawnPlayerEffect:
                    SpawnPlayerEffect(reader);
                    break;
                case Tag.DespawnPlayerEffect:
                    DespawnPlayerEffect(reader);
                    break;
                case Tag.SpawnEnemyEffect:
                    SpawnEnemyEffect(reader);
                    break;
                case Tag.DespawnEnemyEffect:
                    DespawnEnemyEffect(reader);
                    break;
            }
        }
    }

    void SpawnPlayerEffect(DarkRiftReader reader)
    {
        // One record is 34 bytes: a 2-byte preset, a 4-byte id, six 4-byte floats for position,
        // heading and velocity, and a 4-byte time offset. A 68-byte payload therefore holds two
        // effects, and any length that is not a multiple of 34 is rejected whole.
        if (reader.Length % 34 != 0)
        {
            Debug.LogWarning("Received malformed spawn packet. " + reader.Length);
            return;
        }

        Debug.Log(reader.Length);

        // Records are read one after another until the payload is used up. An empty payload passes
        // the size check and spawns nothing.
        while (reader.Position < reader.Length)
        {
            EffectPreset preset = (EffectPreset)reader.ReadUInt16();

            int id = reader.ReadInt32();

            float x = reader.ReadSingle();
            float z = reader.ReadSingle();
            float heading_x = reader.ReadSingle();
            float heading_y = reader.ReadSingle();
            float velocity_x = reader.ReadSingle();
            float velocity_y = reader.ReadSingle();

            // Effect's time alive when spawned.
            int timeFiredOffset = reader.ReadInt32();

            // Don't create the effect if it already exists; the next record is read on.
            if (PlayerEffects.TryGetValue(id, out EffectBehaviour newEffect))
            {
                continue;
            }

            Vector2 heading = new Vector2(heading_x, heading_y);
            Vector2 velocity = new Vector2(velocity_x, velocity_y);

            // Extrapolate the position.
            float delayOffset = MonoSingleton<UnityClient>.Instance.Client.RoundTripTime.SmothedRtt;
            // The position is pushed forward along the velocity by the smoothed round-trip time.
            // For example, x of 10 with velocity_x of 4 and a smoothed value of 0.05 becomes 10.2,
            // and the height is always fixed at 0.5.
            Vector3 position = new Vector3(x, 0.5f, z) + new Vector3(velocity_x * delayOffset, 0, velocity_y * delayOffset);

            // Create the effect.
            GameObject effect = Instantiate(GetPrefabFromPreset(preset), position, Quaternion.identity);

            // Don't assign behaviours if our effect doesn't exist.
            if (effect == null)
            {
                return;
            }

            EffectBehaviour effectBehaviour = effect.GetComponent<EffectBehaviour>();

            // Initialize example class members.
            effectBehaviour.ID = id;
            effectBehaviour.Heading = heading;
            effectBehaviour.Velocity = velocity;

            effectBehaviour.Initialize();

            // Add the effect to the effects dictionary.
            PlayerEffects.TryAdd(id, effectBehaviour);
        }
    }

    /// <summary>
    /// Uses the same 34-byte record layout and steps as SpawnPlayerEffect, differing only in
    /// storing the result in EnemyEffects.
    /// </summary>
    void SpawnEnemyEffect(DarkRiftReader reader)
    {
        if (reader.Length % 34 != 0)
        {
            Debug.LogWarning("Received malformed spawn packet. " + reader.Length);
            return;
        }

        while (reader.Position < reader.Length)
        {
            EffectPreset preset = (EffectPreset)reader.ReadUInt16();

            int id = reader.ReadInt32();

            float x = reader.ReadSingle();
            float z = reader.ReadSingle();
            float heading_x = reader.ReadSingle();
            float heading_y = reader.ReadSingle();
            float velocity_x = reader.ReadSingle();
            float velocity_y = reader.ReadSingle();

            // Effect's time alive when spawned.
            int timeFiredOffset = reader.ReadInt32();

            // Don't create the effect if it already exists; the next record is read on.
            if (EnemyEffects.TryGetValue(id, out EffectBehaviour newEffect))
            {
                continue;
            }

            Vector2 heading = new Vector2(heading_x, heading_y);
            Vector2 velocity = new Vector2(velocity_x, velocity_y);

            // Extrapolate the position.
            float delayOffset = MonoSingleton<UnityClient>.Instance.Client.RoundTripTime.SmothedRtt;
            Vector3 position = new Vector3(x, 0.5f, z) + new Vector3(velocity_x * delayOffset, 0, velocity_y * delayOffset);

            // Create the effect.
            GameObject effect = Instantiate(GetPrefabFromPreset(preset), position, Quaternion.identity);

            // Don't assign behaviours if our effect doesn't exist.
            if (effect == null)
            {
                return;
            }

            EffectBehaviour effectBehaviour = effect.GetComponent<EffectBehaviour>();

            // Initialize example class members.
            effectBehaviour.ID = id;
            effectBehaviour.Heading = heading;
            effectBehaviour.Velocity = velocity;

            effectBehaviour.Initialize();

            // Add the effect to the effects dictionary.
            EnemyEffects.TryAdd(id, effectBehaviour);
        }
    }

    /// <summary>
    /// Only the 4-byte effect id is read. An unknown or already removed id is ignored, so a
    /// repeated despawn does nothing.
    /// </summary>
    void DespawnPlayerEffect(DarkRiftReader reader)
    {
        int id = reader.ReadInt32();

        // Attempt to remove from the effect dictionary.
        if (!PlayerEffects.TryRemove(id, out EffectBehaviour effect))
        {
            return;
        }

        // Destroy the effect game object.
        Destroy(effect.gameObject);
    }

    void DespawnEnemyEffect(DarkRiftReader reader)
    {
        int id = reader.ReadInt32();

        // Attempt to remove from the effect dictionary.
        if (!EnemyEffects.TryRemove(id, out EffectBehaviour effect))
        {
            return;
        }

        // Destroy the effect game object.
        Destroy(effect.gameObject);
    }

    /// <summary>
    /// Maps the preset from the message to a serialized prefab. Slash, and any value without a case
    /// of its own, falls back to the slash prefab.
    /// </summary>
    GameObject GetPrefabFromPreset(EffectPreset preset)
    {
        switch(preset)
        {
            case EffectPreset.Fireball:
                return fireball;
            case EffectPreset.Ice_Spikes:
                return ice_spikes;
            case EffectPreset.Slash:
            default:
                return slash;
        }
    }
}
