/*
 * Keeps the client's copy of enemies in step with server messages. Awake subscribes ParseMessage
 * to the network client, which reads the tag and hands the payload to a handler. The handlers
 * create an enemy object with its radius and a white color, remove it with or without death
 * particles, queue timestamped positions for interpolation, or show a yellow floating damage
 * number. All handlers find enemies through EnemyObjects, keyed by the server's enemy id, and
 * return without effect for ids not present (a move skips that record); a spawn for an id
 * present is ignored.
 */
using DarkRift;
using UnityEngine;
using DarkRift.Client;
using DarkRift.Client.Unity;
using System.Collections.Concurrent;
using Scripts.Networking;
using System;

public class NetworkEnemyManager : MonoSingleton<NetworkEnemyManager>
{
    public ConcurrentDictionary<int, EnemyObject> EnemyObjects = new ConcurrentDictionary<int, EnemyObject>();

    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private GameObject combatTextPrefab;

    private void Awake()
    {
        // Ensure we have a client object to use.
        if(MonoSingleton<UnityClient>.Instance == null)
        {
            Debug.LogError("Client unassigned in EnemySpawner.");
            Application.Quit();
            return;
        }

        // Register event for when message recieved.
        MonoSingleton<UnityClient>.Instance.MessageReceived += ParseMessage;
    }

    public void ParseMessage(object sender, MessageReceivedEventArgs e)
    {
        using (Message message = e.GetMessage())
        using (DarkRiftReader reader = message.GetReader())
        {
            switch ((Tag)message.Tag)
            {
                case Tag.SpawnEnemy:
                    SpawnEnemy(reader);
                    break;
                case Tag.DespawnEnemy:
                    DespawnEnemy(reader);
                    break;
                case Tag.MoveEnemy:
                    MoveEnemy(reader);
                    break;
                case Tag.SpawnEnemyCombatText:
                    SpawnEnemyCombatText(reader);
                    break;
            }
        }
    }

    void SpawnEnemy(DarkRiftReader reader)
    {
        // The payload's first 16 bytes are read as a 4-byte id and three 4-byte floats for x, z
        // and radius, with y set to 0.
        if(reader.Length % 16 != 0)
        {
            Debug.LogWarning("Received malformed spawn packet.");
            return;
        }

        int id              = reader.ReadInt32();
        Vector3 position    = new Vector3(reader.ReadSingle(), 0.0f, reader.ReadSingle());
        float radius        = reader.ReadSingle();

        // Don't create the enemy if it already exists.
        if(EnemyObjects.ContainsKey(id))
        {
            return;
        }

        // Create the enemy.
        var spawnedEnemy = Instantiate(prefab, position, Quaternion.identity);
        
        // Add behaviours.
        EnemyObject enemy = spawnedEnemy.GetComponent<EnemyObject>();
        enemy.SetRadius(radius);

        enemy.SetColor(Color.white);

        // Update name.
        spawnedEnemy.name = "Enemy " + id;

        EnemyObjects.TryAdd(id, enemy);
    }

    void DespawnEnemy(DarkRiftReader reader)
    {
        // Exactly 5 bytes are expected: a 4-byte id followed by a 1-byte flag.
        if(reader.Length != 5)
        {
            Debug.LogWarning("Received malformed despawn packet. " + reader.Length);
            return;
        }
        
        int id = reader.ReadInt32();

        EnemyObject enemyObject;

        if(!EnemyObjects.TryGetValue(id, out enemyObject))
        {
            return;
        }

        // Can disable particles from death on lag spikes where we recieve a message stating they've died.
        if (reader.ReadByte() == 0)
        {
            enemyObject.SpawnParticlesOnDestroy = false;
        }

        // The entry is removed from the table before the object is destroyed, so later messages
        // for this id find nothing and return early.
        EnemyObjects.TryRemove(id, out enemyObject);
        Destroy(enemyObject.gameObject);
    }

    void MoveEnemy(DarkRiftReader reader)
    {
        // A record is 12 bytes: a 4-byte id and two 4-byte floats for x and z; each is applied in
        // turn.
        if(reader.Length % 12 != 0)
        {
            Debug.LogWarning("Received malformed movement packet. " + reader.Length);
            return;
        }

        while (reader.Position < reader.Length)
        {
            int id              = reader.ReadInt32();
            Vector3 newPosition = new Vector3(reader.ReadSingle(), 0.0f, reader.ReadSingle());

            EnemyObject enemyObject;

            // Attempt to update predicted position.
            if(!EnemyObjects.TryGetValue(id, out enemyObject))
            {
                continue;
            }
        
            // Interpolation is selected here, so the position is not applied directly. It is appended
            // to the enemy's PositionBuffer, stamped with the local receive time in Unix milliseconds.
            Lag lag = Lag.Interpolation;

            switch(lag)
            {
                // Just set the position.
                case Lag.None:

                    enemyObject.transform.position = newPosition;

                    break;
                case Lag.Interpolation:

                    long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

                    enemyObject.PositionBuffer.Add(new PositionTimestamp(timestamp, newPosition));

                    break;
            }
        }
    }

    void SpawnEnemyCombatText(DarkRiftReader reader)
    {
        // Exactly 12 bytes are expected: three 4-byte integers for the enemy id, a preset and the
        // damage amount.
        if(reader.Length != 12)
        {
            Debug.LogWarning("Received malformed combat text packet. " + reader.Length);
            return;
        }

        int id = reader.ReadInt32();
        int preset = reader.ReadInt32();
        int damage = reader.ReadInt32();

        // Don't finish if we can't find the affected object.
        EnemyObject enemyObject;

        if(!EnemyObjects.TryGetValue(id, out enemyObject))
        {
            return;
        }

        // Trigger the color effect.
        enemyObject.OnReceiveDamage();
        
        // Spawn combat text.
        Vector3 position = EnemyObjects[id].transform.position;

        // Create the game object.
        GameObject combatText = Instantiate(combatTextPrefab);

        // Set text.
        Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(0.0f, 0.25f), UnityEngine.Random.Range(-0.1f, 0.1f));
        // The text appears at the enemy's x and z shifted by up to 0.1 either way, at a height
        // between 0.5 and 0.75, so repeated hits on one enemy do not land on exactly the same
        // spot.
        combatText.transform.position = new Vector3(position.x + randomOffset.x, 0.5f + randomOffset.y, position.z + randomOffset.z);

        Assets.Scripts.CombatText text = combatText.GetComponent<Assets.Scripts.CombatText>();
        text.Text = damage.ToString();
        text.Color = Color.yellow;

        // Each damage number is removed 0.75 seconds after it is created.
        Destroy(combatText, 0.75f);
    }
}
