/*
 * Setting Controller marks the entity client controlled, so MovePlayer reconciles it.
 * ApplyMovementInput moves heading × speed × duration; for example, speed 3 over 0.05 s moves 0.15
 * units.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PlayerObject : EntityObject
{
    private PlayerController controller;
    public PlayerController Controller { get { return controller; } 
        set { controller = value;
            clientControlled = true;
        }
    }

    private void Awake() {
        tickRate = 16;
    }

    private void Start() {
        sprites = SpriteDatabase.Instance.Entity["rogue"];
    }

    public void ApplyMovementInput(MovementInput input) {
        transform.position += input.Heading * speed * input.Duration;
    }
}
