/*
 * Client-side spell effect. After Initialize it moves every frame by its 2D velocity on the ground
 * plane and plays its EffectAnimator over the same lifetime. When useBillboard is set, it feeds
 * its heading to the BillboardSprite as a roll angle. On destruction it removes itself from
 * NetworkEffectManager's PlayerEffects by ID and may spawn a short-lived particle object.
 */
using UnityEngine;
using System.Collections.Generic;
using Scripts.Collision;

public class EffectBehaviour : MonoBehaviour
{
    [SerializeField]
    private float lifetimeDuration = 2;

    [SerializeField]
    private int maxNumCollisions = int.MaxValue;

    [SerializeField]
    private float tickInterval = 0;

    [SerializeField]
    private bool clearUniqueCollidersOnTick = false;

    public int ID;
    [SerializeField]
    private BillboardSprite billboardSprite;
    [SerializeField]
    private EffectAnimator effectAnimator;
    [SerializeField]
    private GameObject onDestroyParticles;

    private List<BaseCollider> uniqueColliders;

    private BaseCollider baseCollider;
    internal Vector2 heading;
    internal Vector2 velocity;
    public bool useBillboard;

    private float spawnTimestamp;
    private float destroyTimestamp;
    private int totalCollisions = 0;

    private bool initialized = false;

    public Vector2 Heading
    {
        get { return heading; }
        set { heading = value; }
    }

    public Vector2 Velocity
    {
        get { return velocity; }
        set { velocity = value; }
    }

    public float SpawnTimestamp
    {
        get { return spawnTimestamp; }
        set { spawnTimestamp = value; }
    }


    /// <summary>
    /// Until this runs, Update leaves the effect in place. Set heading and useBillboard first,
    /// because the billboard is turned here at once.
    /// </summary>
    public void Initialize()
    {
        this.spawnTimestamp = Time.fixedTime;
        this.destroyTimestamp = this.spawnTimestamp + lifetimeDuration;

        if(effectAnimator != null)
            effectAnimator.StartAnimation(lifetimeDuration);

        this.uniqueColliders = new List<BaseCollider>();

        this.initialized = true;

        if(this.useBillboard) {
            Rotate();
            this.billboardSprite.ForceUpdate();
        }
    }

    private void Update()
    {
        if(!initialized) { return; }
        Move();
    }

    private void LateUpdate() {
        if(this.useBillboard) {
            Rotate();
        }
    }

    private void Move() {
        // Velocity y maps to world z, so the effect keeps its height.
        transform.position += new Vector3(velocity.x, 0, velocity.y) * Time.deltaTime;
    }

    private void Rotate() {
        // The roll is the heading's angle in degrees from the x axis: heading (0, 1) gives 90.
        this.billboardSprite.ZRotation = Mathf.Atan2(this.heading.y, this.heading.x) * Mathf.Rad2Deg;
    }

    private void OnDestroy() {
        NetworkEffectManager.Instance.PlayerEffects.TryRemove(this.ID, out EffectBehaviour eb);
        if(onDestroyParticles == null) { return; }
        GameObject particles = Instantiate(onDestroyParticles, transform.position, Quaternion.identity);
        // The particle object is destroyed 5 seconds later.
        Destroy(particles, 5);
    }
}
