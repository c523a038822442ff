/*
 * Plays a sprite sequence stretched over a set lifetime. StartAnimation records the start time and
 * duration. Each LateUpdate while playing maps elapsed fixed time to a frame index and shows that
 * sprite. Looping runs wrap back to the start, and a non-looping run hides the renderer once it
 * passes its end.
 */
using UnityEngine;

public class EffectAnimator : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;

    private float currentTrueFrame = 0;

    [SerializeField]
    private bool loop = false;

    private BillboardSprite billboardSprite;
    private Sprite currentSprite;
    private SpriteRenderer spriteRenderer;

    private float lifetimeDuration;
    private float startTimestamp;
    private float endTimestamp;

    private bool isPlaying = false;

    public float LifetimeDuration
    {
        get { return lifetimeDuration; }
        set { lifetimeDuration = value; }
    }

    private void Awake() {
        this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        this.billboardSprite = this.GetComponent<BillboardSprite>();
    }

    private void Update()
    {
    }

    private void LateUpdate() {

        if(!this.isPlaying)
            return;

        SetAnimationFrame();
        SetCurrentSprite();

    }

    public void StartAnimation(float duration) {
        this.startTimestamp = Time.fixedTime;
        this.lifetimeDuration = duration;
        this.endTimestamp = startTimestamp + this.lifetimeDuration;
        this.isPlaying = true;
    }

    public void StopAnimation() {
        this.isPlaying = false;
    }

    private void SetCurrentSprite()
    {
        int currentFrame = CurrentFrame(sprites);
        if(currentFrame > -1) {
            currentSprite = sprites[currentFrame];
            spriteRenderer.sprite = currentSprite;
        } else {
            // Once hidden, the renderer is not re-enabled by this component.
            spriteRenderer.enabled = false;
        }
    }

    private void SetAnimationFrame() {
        // The frame is the elapsed share of the lifetime times the frame count: 0.5 s into a 2 s
        // effect with 8 sprites gives frame 2.0.
        this.currentTrueFrame = (Time.fixedTime - this.startTimestamp) / this.lifetimeDuration * sprites.Length;
    }

    private int CurrentFrame(Sprite[] sprites)
    {
        if(currentTrueFrame > sprites.Length && !loop) { return -1; }
        // The modulo wraps looping effects back to the first sprite.
        return (int)Mathf.Abs(currentTrueFrame % sprites.Length);
    }
}
