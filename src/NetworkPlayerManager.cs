/*
 * Receives every server message, dispatches it by tag and keeps PlayerObjects, a map from the
 * server's entity index to its spawned PlayerObject. A spawn packet creates the controllable
 * prefab when its client ID matches ours and the network prefab otherwise, then starts a name
 * exchange. Later move, name, combat text and despawn packets find their target through the same
 * index and are ignored when it is unknown. For the local player, move packets set the
 * authoritative position and replay the PlayerController's unacknowledged inputs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkRift;
using DarkRift.Client;
using DarkRift.Client.Unity;
using Scripts.Networking;
using Debug = UnityEngine.Debug;

/// <summary>
///      Class that represents the network player manager and controls spawning and de-spawning players.
/// </summary>
public class NetworkPlayerManager : MonoSingleton<NetworkPlayerManager>
{
    [SerializeField]
    [Tooltip("The local player prefab (self).")]
    GameObject controllablePrefab;

    [SerializeField]
    [Tooltip("The network player prefab (other players).")]
    GameObject networkPrefab;

    [SerializeField]
    GameObject combatTextPrefab;

    /// <summary>
    /// Keyed by the int entity index from spawn packets, not by the ushort client ID.
    /// </summary>
    public ConcurrentDictionary<int, PlayerObject> PlayerObjects = new ConcurrentDictionary<int, PlayerObject>();

    /// <summary>
    /// Each missing reference is logged and the application is asked to quit, which the Editor
    /// ignores; the handler is still attached afterwards, unless the client itself is missing.
    /// </summary>
    private void Awake() {
        if(MonoSingleton<UnityClient>.Instance == null) {
            Debug.LogError("Client unassigned in PlayerSpawner.");
            Application.Quit();
            return;
        }

        if(controllablePrefab == null) {
            Debug.LogError("Controllable Prefab unassigned in PlayerSpawner.");
            Application.Quit();
        }

        if(networkPrefab == null) {
            Debug.LogError("Network Prefab unassigned in PlayerSpawner.");
            Application.Quit();
        }

        MonoSingleton<UnityClient>.Instance.MessageReceived += ParseMessage;
    }

    /// <summary>
    /// The message and reader are disposed when this method returns, so every handler must finish
    /// reading before then.
    /// </summary>
    public void ParseMessage(object sender, MessageReceivedEventArgs e) {
        using (Message message = e.GetMessage()) {
            using (DarkRiftReader reader = message.GetReader()) {
                switch ((Tag) message.Tag) {
                    case Tag.ClientPing:
                        ServerPingReceived(e);
                        break;
                    case Tag.SpawnPlayer:
                        SpawnPlayer(reader);
                        break;
                    case Tag.DespawnPlayer:
                        DespawnPlayer(reader);
                        break;
                    case Tag.MovePlayer:
                        MovePlayer(reader);
                        break;
                    // Incoming SetPlayerName messages are ignored; names arrive under
                    // UpdatePlayerName.
                    case Tag.SetPlayerName:
                        break;
                    case Tag.UpdatePlayerName:
                        UpdatePlayerName(reader);
                        break;
                    case Tag.SpawnPlayerCombatText:
                        SpawnPlayerCombatText(reader);
                        break;
                }
            }
        }
    }

    private void ServerPingReceived(MessageReceivedEventArgs e) {
        using (Message message = e.GetMessage()) {
            if (!message.IsPingAcknowledgementMessage) {
                return;
            }
        }
    }

    /// <summary>
    /// Layout: ushort client ID, int entity index, float x, float z, float radius, then name
    /// characters to the end of the message; the total must be 18 to 34 bytes.
    /// </summary>
    private void SpawnPlayer(DarkRiftReader reader) {
        if (reader.Length < 2 + 4 + 4 + 4 + 4 || reader.Length > 2 + 4 + 4 + 4 + 4 + 16) {
            Debug.LogWarning("Received malformed spawn packet. " + reader.Length);
            return;
        }

        ushort id = reader.ReadUInt16();
        int index = reader.ReadInt32();

        Debug.Log(id + ", " + index);

        // Height is fixed at zero; the message carries only x and z.
        Vector3 position = new Vector3(reader.ReadSingle(), 0, reader.ReadSingle());
        float radius = reader.ReadSingle();

        List<char> characters = new List<char>();
        while (reader.Position < reader.Length) {
            characters.Add(reader.ReadChar());
        }
        string name = new string(characters.ToArray());

        GameObject playerObject;

        // Our own player sends its display name, while any other player's name is requested.
        if (id == MonoSingleton<UnityClient>.Instance.ID) {
            playerObject = Instantiate(controllablePrefab, position, Quaternion.identity);
            SendPlayerName(index);
        }else {
            playerObject = Instantiate(networkPrefab, position, Quaternion.identity);
            RequestPlayerName(index);
        }

        PlayerObject playerObjectComponent = playerObject.GetComponent<PlayerObject>();
        playerObjectComponent.SetRadius(radius);
        Debug.Log(radius);
        playerObjectComponent.SetColor(Color.white);
        playerObjectComponent.SetName(name);

        // TryAdd leaves an existing entry for a duplicate index unchanged.
        PlayerObjects.TryAdd(index, playerObjectComponent);
    }

    /// <summary>
    /// Sends the entity index followed by at most 16 characters of the display name, unreliably; a
    /// 20-character name sends only its first 16.
    /// </summary>
    private void SendPlayerName(int playerId) {
        string displayName = LoginManager.Instance.DisplayName;
        int characters = displayName.Length;

        if(characters > 16) {
            characters = 16;
        }

        using (DarkRiftWriter writer = DarkRiftWriter.Create()) {
            writer.Write(playerId);

            for (int i = 0; i < characters; i++) {
                writer.Write(displayName[i]);
            }

            using (Message message = Message.Create((ushort) Tag.SetPlayerName, writer)) {
                MonoSingleton<UnityClient>.Instance.SendMessage(message, SendMode.Unreliable);
            }
        }

        Debug.Log("Sent name " + displayName);
    }

    /// <summary>
    /// Sends only the entity index; replies tagged UpdatePlayerName are routed by ParseMessage to
    /// UpdatePlayerName.
    /// </summary>
    private void RequestPlayerName(int playerId) {
        using(DarkRiftWriter writer = DarkRiftWriter.Create()) {
            writer.Write(playerId);

            using(Message message = Message.Create((ushort)Tag.UpdatePlayerName, writer)) {
                MonoSingleton<UnityClient>.Instance.SendMessage(message, SendMode.Unreliable);
            }
        }
    }

    /// <summary>
    /// Expects an int entity index followed by name characters to the end of the message, with at
    /// least the 4-byte index; an unknown index is ignored.
    /// </summary>
    private void UpdatePlayerName(DarkRiftReader reader) {
        if(reader.Length < 4) {
            Debug.LogWarning("Received malformed movement packet. " + reader.Length);
            return;
        }

        int index = reader.ReadInt32(); // Get ID

        PlayerObject playerObject;
        if (!PlayerObjects.TryGetValue(index, out playerObject)) {
            return;
        }

        string name = "";
        while (reader.Position < reader.Length) {
            name += reader.ReadChar().ToString();
        }

        playerObject.SetName(name);
    }

    /// <summary>
    /// Accepts any length that is a multiple of 21 bytes but reads only the first entity index. The
    /// object is removed from the map before it is destroyed, so later packets for that index are
    /// ignored.
    /// </summary>
    private void DespawnPlayer(DarkRiftReader reader) {
        if (reader.Length % (4 + 8 + 4 + 4 + 1) > 0) {
            Debug.LogWarning("Received malformed movement packet. " + reader.Length);
            return;
        }

        int index = reader.ReadInt32(); // Get ID

        PlayerObject playerObject;
        if (!PlayerObjects.TryRemove(index, out playerObject)) {
            return;
        }

        Destroy(playerObject.gameObject);
    }

    /// <summary>
    /// Each record is 21 bytes: int index, long game tick, float x, float z, and a byte that
    /// chooses snapping or buffering for remote players; only the first record is read.
    /// </summary>
    private void MovePlayer(DarkRiftReader reader) {
        if (reader.Length % (4 + 8 + 4 + 4 + 1) > 0) {
            Debug.LogWarning("Received malformed movement packet. " + reader.Length);
            return;
        }

        int index = reader.ReadInt32(); // Get ID
        long gameTick = reader.ReadInt64(); // Current tick of entity

        Vector3 position = new Vector3(reader.ReadSingle(), 0, reader.ReadSingle());

        byte shouldInterpolate = reader.ReadByte();

        PlayerObject playerObject;
        if(!PlayerObjects.TryGetValue(index, out playerObject)) {
            return;
        }

        // Snap to the authoritative position, drop the inputs the tick covers and replay the rest
        // in order. With pending indices 10 to 14 and tick 12, inputs 10, 11 and 12 are removed,
        // and 13 and 14 are applied again.
        if (playerObject.ClientControlled) {
            playerObject.transform.position = position;
            // Apply pending inputs here
            for (int i = 0; i < playerObject.Controller.PendingInputs.Count;) {
                MovementInput input = playerObject.Controller.PendingInputs[i];
                if (input.Index <= gameTick) {
                    playerObject.Controller.PendingInputs.RemoveAt(i);
                    continue;
                }

                playerObject.ApplyMovementInput(input);
                i++;
            }
        } else {
            // Interpolate or just apply?
            if (shouldInterpolate == 0) {
                playerObject.transform.position = position;
            } else {
                long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // Buffered with the local arrival time in milliseconds, not a server time.
                playerObject.PositionBuffer.Add(new PositionTimestamp(timestamp, position));
            }
        }
    }

    /// <summary>
    /// Exactly 12 bytes: entity index, action and the number shown, each an int.
    /// </summary>
    private void SpawnPlayerCombatText(DarkRiftReader reader) {
        if (reader.Length != 3 * 4) {
            Debug.LogWarning("Received malformed combat text packet. " + reader.Length);
            return;
        }

        int index = reader.ReadInt32();
        int action = reader.ReadInt32();
        int hitLeft = reader.ReadInt32();

        PlayerObject playerObject;
        if (!PlayerObjects.TryGetValue(index, out playerObject)) {
            return;
        }

        Vector3 position = PlayerObjects[index].transform.position;
        GameObject combatText = Instantiate(combatTextPrefab);

        // Random offsets of up to 0.1 sideways and 0.25 upward spread simultaneous numbers apart;
        // the text sits 0.5 to 0.75 above the ground whatever the player's height.
        float randX = UnityEngine.Random.Range(-0.1f, 0.1f);
        float randY = UnityEngine.Random.Range(0.0f, 0.25f);
        float randZ = UnityEngine.Random.Range(-0.1f, 0.1f);

        combatText.transform.position = new Vector3(position.x + randX, 0.5f + randY, position.z + randZ);

        Assets.Scripts.CombatText com = combatText.GetComponent<Assets.Scripts.CombatText>();
        com.Text = hitLeft.ToString();
        com.Color = Color.red;

        // The text object is destroyed after 0.75 seconds.
        Destroy(combatText, 0.75f);
    }
}
