/*
 * Base for players and enemies shown on the client. Each LateUpdate, a remote entity walks toward
 * its current PositionBuffer sample and takes its facing from the first two samples. The local
 * player takes its facing from the mouse instead. The class also applies name, color and radius,
 * and plays a hit flash and shake that restores the stored color and default material afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public abstract class EntityObject : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private GameObject deathParticlesPrefab;

    [SerializeField]
    [Tooltip("The speed that the entity will move.")]
    protected float speed = 4.5f;

    [SerializeField]
    private TextMeshProUGUI namePlate;

    [SerializeField]
    [Tooltip("Multiplier for the scaling of the entity.")]
    private float scale = 1f;

    [SerializeField]
    private Material defaultMaterial;

    [SerializeField]
    private Material onHitMaterial;

    private Vector3 movePosition;
    public Vector3 lastPosition;

    private Vector3 facingHeading;

    public EntitySprite sprites;

    public List<PositionTimestamp> PositionBuffer = new List<PositionTimestamp>();

    protected bool clientControlled = false;
    public bool SpawnParticlesOnDestroy;

    private float radius;
    private string name;
    private Color32 color;
    public int tickRate;
    public Vector3 MoveDestination;
    private Coroutine receiveDamageCoroutine;
    private float rumbleMagnitude = 0.1f;

    public float DistanceMoved;

    public bool ClientControlled {
        get { return clientControlled; }
    }

    public float Speed {
        get { return speed; }
    }

    public string Name {
        get { return name; }
    }
    public float Radius {
        get { return radius; }
    }
    public Color32 MaterialColor {
        get { return color; }
    }

    /// <summary>
    /// Movement since the last interpolation step, as x and z, read by EntityAnimator.
    /// </summary>
    public Vector2 MovementHeading => new Vector2(movePosition.x - lastPosition.x, movePosition.z - lastPosition.z);
    public Vector3 FacingHeading => facingHeading;

    public Vector2 MovePosition => movePosition;

    protected void LateUpdate()
    {
        if(!ClientControlled) {
            InterpolateMovement();
            if(PositionBuffer.Count >= 2) {
                // Facing follows the direction between the two oldest buffered samples, so it
                // needs at least two.
                this.facingHeading = (PositionBuffer[1].Position - PositionBuffer[0].Position).normalized;
            }
        } else {
            this.facingHeading = PlayerController.Instance.MouseHeading;
        }
    }

    public Vector3 CameraVector() {
        Vector3 worldVector = (this.transform.position - CameraOrbit.Instance.TruePosition).normalized;
        // Rotates the flattened camera-to-entity direction a quarter turn clockwise: (0, 0, 1)
        // from the camera gives (1, 0, 0).
        Vector2 cameraVector = -Vector2.Perpendicular(new Vector2(worldVector.x, worldVector.z));
        return new Vector3(cameraVector.x, 0f, cameraVector.y);
    }

    internal void SetColor(Color32 color) {
        this.color = color;
        spriteRenderer.color = color;
    }

    internal void SetName(string name) {
        this.name = name;
        if(namePlate == null) { return; }
        this.namePlate.text = name;
    }

    internal void SetRadius(float radius) {
        this.radius = radius;
        // Scale is the diameter times the scale multiplier: radius 0.5 with scale 1 gives 1.
        this.transform.localScale = new Vector3(scale, scale, scale) * 2 * radius;
    }

    internal void InterpolateMovement() {
        this.lastPosition = this.transform.position;
        // The target time is the current Unix millisecond clock less one frame, so buffer
        // timestamps must use that clock.
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(Time.deltaTime * 1000);

        // Drops the head while the next sample is already due. This leaves at index 0 the sample
        // whose successor is still in the future, or the only one left.
        while (PositionBuffer.Count >= 2 && PositionBuffer[1].Timestamp <= now) {
            PositionBuffer.RemoveAt(0);
        }

        if(PositionBuffer.Count > 0) {
            // Movement is capped at Speed units per second, so the entity can trail the samples
            // rather than jump.
            this.transform.position = Vector3.MoveTowards(this.transform.position, PositionBuffer[0].Position, Time.deltaTime * Speed);
        }
        this.movePosition = this.transform.position;

        this.DistanceMoved = (transform.position - lastPosition).magnitude;
    }

    public void OnReceiveDamage()
    {
        // A new hit cuts off a running flash and resets material, color and offset before
        // restarting.
        if(receiveDamageCoroutine != null) {
            StopCoroutine(receiveDamageCoroutine);
            OnReceiveDamageComplete();
        }

        // The coroutine is started by name, so the string must match the method.
        receiveDamageCoroutine = StartCoroutine("EOnReceiveDamage");
    }

    private IEnumerator EOnReceiveDamage()
    {
        float onHit = 0.1f;
        float postHit = 0.05f;
        float stepDuration = 0.0025f;
        float startTime = Time.realtimeSinceStartup;

        spriteRenderer.material = onHitMaterial;

        Vector3 offset = Vector3.zero;

        // Uses real time, so time scale has no effect. The sprite flashes white for 0.1 s, then
        // black for 0.05 s, on the hit material. Each step shakes it by up to rumbleMagnitude in a
        // random ground direction.
        while(Time.realtimeSinceStartup < startTime + onHit + postHit) {
            offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(-rumbleMagnitude, rumbleMagnitude);
            if(Time.realtimeSinceStartup < startTime + onHit) {
                spriteRenderer.color = Color.white;
            } else {
                spriteRenderer.color = Color.black;
            }
            spriteRenderer.transform.localPosition = offset;
            yield return new WaitForSeconds(stepDuration);
        }

        OnReceiveDamageComplete();
    }

    private void OnReceiveDamageComplete() {
        ResetShaders();
        spriteRenderer.transform.localPosition = Vector3.zero;
    }

    private void ResetShaders()
    {
        spriteRenderer.material = defaultMaterial;
        spriteRenderer.color = color;
    }

    private void OnDestroy() {
        if(!SpawnParticlesOnDestroy) { return; }
        GameObject particles = GameObject.Instantiate(deathParticlesPrefab);
        // Particles spawn at height 0.5 under the entity and are destroyed after 5 seconds.
        particles.transform.position = new Vector3(transform.position.x, 0.5f, transform.position.z);
        Destroy(particles, 5);
    }
}
