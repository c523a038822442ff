/*
 * Picks each frame's sprite for an EntityObject from its eight directional idle and run arrays.
 * The side shown comes from the angle between the entity's facing and a camera-relative axis. The
 * frame position is a float advanced by time: at idleAnimationSpeed while still, and at
 * runAnimationSpeed while the entity moved since the last frame. The run advance goes backward
 * when movement opposes facing.
 */
using UnityEngine;

public class EntityAnimator : MonoBehaviour
{
    [SerializeField]
    private EntityObject entityObject;

    [SerializeField]
    private float idleAnimationSpeed = 1;

    [SerializeField]
    private float runAnimationSpeed = 1;

    private float currentTrueFrame = 0;

    private Sprite currentSprite;
    private SpriteRenderer spriteRenderer;

    private bool overrideAnimationSpeed = false;
    private float distanceMoved = 0;
    private bool reversed = false;

    private enum AnimationState {Idle, Run};
    private AnimationState animationState = AnimationState.Idle;
    private enum DirectionState {Up, Down, Left, Right};
    private DirectionState directionState = DirectionState.Down;

    private void Awake() {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void LateUpdate() {

        // This flag is set by the previous frame when moving, so only the run step advances the
        // frame then.
        if (!overrideAnimationSpeed)
        {
            SetAnimationFrame();
        }
        SetCurrentSprite();

    }

    private void SetCurrentSprite()
    {
        // Nothing is drawn until the entity's sprite set is assigned, as EnemyObject does in
        // Start.
        if(entityObject.sprites == null) { return; }

        Vector3 cameraVector = entityObject.CameraVector().normalized;
        Vector3 facingHeading = entityObject.FacingHeading.normalized;
        Vector3 movementHeading = new Vector3(entityObject.MovementHeading.x, 0, entityObject.MovementHeading.y).normalized;

        Vector3 deltaHeading = facingHeading - movementHeading;

        float angle = Vector3.Angle(cameraVector, facingHeading);

        // A large gap between the normalized facing and movement vectors marks movement against
        // the facing, which plays the run cycle backward.
        if(deltaHeading.magnitude > 1.6f)
            reversed = true;
        else
            reversed = false;

        // The local player's movement comes from PlayerController; remote entities use the
        // distance from their own interpolation.
        if(entityObject.ClientControlled) {
            distanceMoved = PlayerController.Instance.DistanceMoved;
        } else {
            distanceMoved = entityObject.DistanceMoved;
        }

        Vector3 cross = -Vector3.Cross(cameraVector, facingHeading);

        // Vector3.Angle returns 0 to 180 degrees. Up to 60 shows the right-facing set, 60 to 120
        // shows up or down by the cross product's sign, and beyond 120 shows the left set.
        if(angle <= 60 && angle > -60)
        {
            directionState = DirectionState.Right;
        }
        else if (angle <= 120 && angle > 60)
        {
            if(cross.y > 0)
                directionState = DirectionState.Up;
            else
                directionState = DirectionState.Down;
        }
        else
        {
            directionState = DirectionState.Left;
        }

        if (distanceMoved > 0)
        {
            if(reversed) {
                currentTrueFrame -= runAnimationSpeed * Time.deltaTime;
            } else {
                currentTrueFrame += runAnimationSpeed * Time.deltaTime;
            }
            overrideAnimationSpeed = true;
            animationState = AnimationState.Run;
            switch(directionState)
            {
                case DirectionState.Left:
                    UpdateCurrentSprite(entityObject.sprites.Run_L);
                    break;
                case DirectionState.Right:
                    UpdateCurrentSprite(entityObject.sprites.Run_R);
                    break;
                case DirectionState.Up:
                    UpdateCurrentSprite(entityObject.sprites.Run_U);
                    break;
                case DirectionState.Down:
                    UpdateCurrentSprite(entityObject.sprites.Run_D);
                    break;
            }
        } else {
            overrideAnimationSpeed = false;
            animationState = AnimationState.Idle;
            switch(directionState)
            {
                case DirectionState.Left:
                    UpdateCurrentSprite(entityObject.sprites.Idle_L);
                    break;
                case DirectionState.Right:
                    UpdateCurrentSprite(entityObject.sprites.Idle_R);
                    break;
                case DirectionState.Up:
                    UpdateCurrentSprite(entityObject.sprites.Idle_U);
                    break;
                case DirectionState.Down:
                    UpdateCurrentSprite(entityObject.sprites.Idle_D);
                    break;
            }
        }

        spriteRenderer.sprite = currentSprite;
        distanceMoved = 0;

    }

    private void SetAnimationFrame() {
        this.currentTrueFrame += idleAnimationSpeed * Time.deltaTime;
    }

    private void UpdateCurrentSprite(Sprite[] sprites) {
        this.currentSprite = sprites[CurrentFrame(sprites)];
    }

    private int CurrentFrame(Sprite[] sprites)
    {
        // Abs folds negative positions from reversed runs: with 4 sprites, -2.5 % 4 = -2.5, which
        // gives frame 2.
        return (int)Mathf.Abs(currentTrueFrame % sprites.Length);
    }
}
