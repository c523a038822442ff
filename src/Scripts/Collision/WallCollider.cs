/*
 * Rectangle collider for walls: Start flags it to collide with players and enemies only, while
 * Awake builds the shape.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class WallCollider : RectangleCollider
    {
        private void Start()
        {
            wallCollision = false;
            playerCollision = true;
            enemyCollision = true;
            playerEffectsCollision = false;
            enemyEffectsCollision = false;
        }
    }
}
