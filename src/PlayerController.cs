/*
 * Drives the locally controlled player each frame: it pings the server once a second, sends
 * ability use at the point under the cursor, turns keyboard or joystick input into a
 * camera-relative heading, moves the player at once and queues each step. Queued steps feed two
 * lists. PendingInputs is trimmed and replayed by NetworkPlayerManager.MovePlayer after each
 * authoritative position. PendingNetworkInputs is averaged and sent at most sixteen times a
 * second. Awake links the PlayerObject back to this controller, which marks it client controlled
 * so that server positions are reconciled rather than buffered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkRift;
using DarkRift.Client;
using DarkRift.Client.Unity;
using Scripts.Networking;
using Debug = UnityEngine.Debug;
using UnityEngine.Profiling;

/// <summary>
///     Class that represents the player.
/// </summary>
public class PlayerController : MonoSingleton<PlayerController>
{
    /// <summary>
    /// The moved entity; its Speed and ApplyMovementInput decide how far each input carries the
    /// player.
    /// </summary>
    [SerializeField] private PlayerObject playerObject;
    [SerializeField] private LineRenderer headingRenderer;
    [SerializeField] private GameObject effectPrefab;

    /// <summary>
    /// Fixed at Windows here, so the touch branches below run only if this value is changed.
    /// </summary>
    private Platform currentPlatform = Platform.Windows;
    private float playerSpeed = 3.0f;
    [Tooltip("The distance we can move before we send a position update.")]
    [SerializeField] float moveDistance = 0f;
    private Vector3 mouseHeading;
    
    /// <summary>
    /// Minimum seconds between two ability messages.
    /// </summary>
    private float actionCooldown = 0.1f;
    private float lastActionTime;

    /// <summary>
    /// Minimum seconds between movement sends, giving at most 16 sends per second.
    /// </summary>
    private float movementCooldown = 1f / 16f;
    private float lastMovementTime;
    const byte MOVEMENT_TAG = 1;

    public Vector3 MouseHeading { get { return mouseHeading; } }

    private Vector3 mouseWorldPosition;
    private Vector3 worldHeading;

    /// <summary>
    /// Grows by one for every frame with non-zero movement input; MovePlayer compares these numbers
    /// with the received game tick to drop acknowledged inputs.
    /// </summary>
    public long inputSequenceNumber = 0;
    public float DistanceMoved = 0f;

    private float relativeHeading;
    public float RelativeHeading { get { return relativeHeading; } }

    public float MoveDistance { get { return moveDistance; } }

    /// <summary>
    /// Inputs applied locally but not yet covered by a server position; they are replayed on top of
    /// each authoritative position.
    /// </summary>
    public List<MovementInput> PendingInputs = new List<MovementInput>();
    /// <summary>
    /// Inputs gathered since the last movement send; cleared each time AvgNetworkInputs runs.
    /// </summary>
    public List<MovementInput> PendingNetworkInputs = new List<MovementInput>();
    
    private Vector3 lastPosition;

    private float distanceMoved;
    private Vector3 directionMoved;

    private Vector3 lastSentPosition;


    float pingFrequency = 1f;
    float lastPingTime;

    private void Awake() {
        lastPingTime = Time.realtimeSinceStartup;

        lastPosition = transform.position;
        lastSentPosition = transform.position;

        CameraOrbit.Instance.Target = transform;
        CameraOrbit.Instance.transform.position = transform.position;
        // The Controller setter also flags the PlayerObject as client controlled.
        playerObject.Controller = this;
    }

    /// <summary>
    /// Order matters: action input uses the cursor point that UpdateHeading found on the previous
    /// frame, and movement input measures relativeHeading against that same previous heading.
    /// </summary>
    private void Update() {
        if (Time.realtimeSinceStartup > pingFrequency + lastPingTime) {
            PingServer();
        }

        GetActionInput();
        GetMovementInput();
        UpdateHeading();
        DrawHeading();
    }

    long lastInputTimestamp = 0;

    /// <summary>
    /// Sends a reliable ping message every pingFrequency seconds; ParseMessage routes replies
    /// tagged ClientPing to ServerPingReceived.
    /// </summary>
    private void PingServer() {
        lastPingTime = Time.realtimeSinceStartup;

        using (DarkRiftWriter writer = DarkRiftWriter.Create()) {

            // Write the message packet using the writer
            using (Message message = Message.Create((ushort) Tag.ClientPing, writer)) {
                // Mark it as a ping message
                message.MakePingMessage();

                MonoSingleton<UnityClient>.Instance.SendMessage(message, SendMode.Reliable);
            }
        }
    }

    private void GetMovementInput() {
        // Calculate delta time
        long timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // On the very first call there is no previous timestamp, so the first input lasts zero
        // seconds; later, frames 16 ms apart give deltaTime 0.016.
        long previousTimestamp = lastInputTimestamp > 0 ? lastInputTimestamp : timestamp;
        float deltaTime = (timestamp - previousTimestamp) / 1000f;
        lastInputTimestamp = timestamp;
        
        Vector2 movementAxis = Vector2.zero;
        switch (currentPlatform) {
            case Platform.Android:
            case Platform.IOS:
                movementAxis = TouchGamepad.Instance.MovementJoystick.Axis;
                break;
            default:
                movementAxis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                break;
        }

        // Forward is the flattened direction from the camera to the player, so pushing up always
        // moves away from the camera.
        Vector3 camToPlayer = new Vector3(transform.position.x - CameraOrbit.Instance.TruePosition.x, 0f, transform.position.z - CameraOrbit.Instance.TruePosition.z);
        Vector3 forward = new Vector3(camToPlayer.normalized.x, 0, camToPlayer.normalized.z);
        // Vector2.Perpendicular turns (x, y) into (-y, x); negating it gives (y, -x), the
        // right-hand side, so forward (0, 0, 1) yields right (1, 0, 0).
        Vector2 perpendicular = -Vector2.Perpendicular(new Vector2(forward.x, forward.z));
        Vector3 perpendicularDir = new Vector3(perpendicular.x, 0, perpendicular.y);
        // Normalising keeps diagonals at the same speed, and any non-zero tilt moves at full
        // speed: axis (1, 1) with forward (0, 0, 1) gives (0.707, 0, 0.707), and axis (0.2, 0)
        // gives (1, 0, 0).
        worldHeading = (forward * movementAxis.y + (perpendicularDir) * movementAxis.x).normalized;

        // Signed angle in degrees from the right direction to the cursor heading, measured about
        // Vector3.back.
        relativeHeading = Vector3.SignedAngle(perpendicularDir.normalized, mouseHeading.normalized, Vector3.back);

        MovementInput input = null;
        // A zero heading means no input this frame, so no sequence number is used and nothing is
        // queued.
        if (worldHeading.x != 0 || worldHeading.z != 0) {
            input = new MovementInput(deltaTime, inputSequenceNumber++, worldHeading);

            // Sends happen only on frames with movement input and at most once per
            // movementCooldown; the current input is queued after the send, so it travels with the
            // next batch.
            if (Time.realtimeSinceStartup >= lastMovementTime + movementCooldown) {
                lastMovementTime = Time.realtimeSinceStartup;

                // Calculate the average of the player's movement heading
                if (PendingNetworkInputs.Count > 0) {
                    MovementInput AvgHeading = AvgNetworkInputs();

                    // Send to server
                    using (DarkRiftWriter writer = DarkRiftWriter.Create()) {
                        // Payload: index, duration, then heading x and z; heading y is always zero
                        // here.
                        writer.Write(AvgHeading.Index);
                        writer.Write(AvgHeading.Duration);
                        writer.Write(AvgHeading.Heading.x);
                        writer.Write(AvgHeading.Heading.z);

                        using (Message message = Message.Create((ushort) Tag.MovePlayer, writer)) {
                            MonoSingleton<UnityClient>.Instance.SendMessage(message, SendMode.Reliable);
                        }
                    }
                }
            }
        }

        // Apply input to last position
        if (input != null) {
            // The player moves immediately; MovePlayer replays the same input later if the
            // received tick has not yet passed its index.
            playerObject.ApplyMovementInput(input);
            DistanceMoved = (input.Heading * playerObject.Speed * input.Duration).magnitude;

            PendingInputs.Add(input);
            PendingNetworkInputs.Add(input);
        } else {
            DistanceMoved = 0f;
        }
    }

    /// <summary>
    /// Precondition: PendingNetworkInputs is non-empty, as the caller checks. Summing heading ×
    /// duration gives a net displacement per unit speed. For example, 0.02 s east plus 0.02 s north
    /// sums to (0.02, 0, 0.02), giving duration 0.028 and heading (0.707, 0, 0.707). Inputs that
    /// cancel out shorten the duration.
    /// </summary>
    private MovementInput AvgNetworkInputs() {
        Vector3 total = Vector3.zero;
        foreach (var heading in PendingNetworkInputs) {
            total += heading.Heading * heading.Duration;
        }

        // Midpoint sequence number with integer division: indices 10 to 15 give 10 + 5 / 2 = 12.
        long index = PendingNetworkInputs[0].Index + (PendingNetworkInputs[PendingNetworkInputs.Count - 1].Index - PendingNetworkInputs[0].Index) / 2;
        MovementInput avgHeading = new MovementInput(total.magnitude, index, total.normalized);
        // Clearing here starts the next batch, so every queued input goes into exactly one
        // average.
        PendingNetworkInputs.Clear();

        return avgHeading;
    }

    /// <summary>
    /// Only the first of right mouse, left mouse or key 3 pressed this frame counts. It is sent
    /// only when the free camera is off and actionCooldown has passed.
    /// </summary>
    private void GetActionInput() {
        if (CameraOrbit.Instance.FreeCam) {
            return;
        }

        int actionType = -1;
        if (Input.GetMouseButtonDown(1)) {
            actionType = (int)Scripts.Networking.Action.Interact;
        }else if (Input.GetMouseButtonDown(0)){
            actionType = (int) Scripts.Networking.Action.Primary;
        }else if (Input.GetKeyDown(KeyCode.Alpha3)) {
            actionType = (int) Scripts.Networking.Action.Special;
        }

        if (actionType > -1) {
            if(lastActionTime + actionCooldown <= Time.realtimeSinceStartup) {
                lastActionTime = Time.realtimeSinceStartup;

                using (DarkRiftWriter writer = DarkRiftWriter.Create()) {
                    // Payload: action as a ushort, then the cursor's world x and z.
                    writer.Write((ushort)actionType);
                    writer.Write(mouseWorldPosition.x);
                    writer.Write(mouseWorldPosition.z);

                    using (Message message = Message.Create((ushort)Tag.UsePlayerAbility, writer)) {
                        MonoSingleton<UnityClient>.Instance.SendMessage(message, SendMode.Reliable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On touch platforms the target is a point ahead along worldHeading, 8 units at full joystick
    /// tilt and 4 at half. On desktop it is where a 50-unit camera ray under the mouse hits a
    /// collider.
    /// </summary>
    public void UpdateHeading() {
        switch (currentPlatform) {
            case Platform.Android:
            case Platform.IOS:
                mouseWorldPosition = transform.position + new Vector3(worldHeading.x, 0.1f, worldHeading.z) * TouchGamepad.Instance.MovementJoystick.Axis.magnitude * 8f;
                mouseHeading = (mouseWorldPosition - transform.position).normalized;
                return;
            default:
                break;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // When the ray hits nothing, both fields keep their previous values.
        if (Physics.Raycast(ray, out hit, 50f)) {
            mouseWorldPosition = hit.point;
            mouseHeading = (hit.point - transform.position).normalized;
        }
    }

    public void DrawHeading() {
        if (headingRenderer == null) {
            return;
        }

        // Touch platforms move the renderer's transform to the target point instead of drawing a
        // line.
        switch (currentPlatform) {
            case Platform.Android:
            case Platform.IOS:
                headingRenderer.transform.position = mouseWorldPosition;
                return;
        }
        headingRenderer.positionCount = 2;
        // Desktop draws a 0.75-unit segment from the player toward the cursor.
        headingRenderer.SetPositions(new Vector3[] { transform.position, transform.position + mouseHeading * 0.75f });
    }
}
