/*
 * Circle collider for the local player. Start enables only the wall and enemy-effect flags,
 * snapshots every WallCollider in the scene, and builds a 16-sided Circle from the parent
 * EntityObject's Radius. CheckWallCollision then corrects each frame's velocity against those
 * walls, tinting the outline red on a hit and green otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class PlayerCollider : CircleCollider
    {
        private void Start()
        {
            wallCollision = true;
            playerCollision = false;
            enemyCollision = false;
            playerEffectsCollision = false;
            enemyEffectsCollision = true;

            // This list is taken once in Start, so walls created later are never tested.
            wallColliders = new List<WallCollider>(GameObject.FindObjectsOfType<WallCollider>());

            polygon = new Circle(transform.parent.GetComponent<EntityObject>().Radius, 16);
        }

        /// <summary>
        /// Calculates and applies collisions with the wall layer
        /// </summary>
        /// <param name="velocity">The velocity of the player this frame</param>
        /// <returns>The final velocity including the wall collisions</returns>
        public Vector2 CheckWallCollision(Vector2 velocity)
        {
            Vector2 returnVelocity = velocity;

            // Disabled wall collision yields zero velocity rather than passing the input through.
            if (!wallCollision)
                return Vector2.zero;

            foreach (WallCollider wallCollider in wallColliders)
            {
                if (wallCollider.polygon == polygon)
                    continue;

                var result = PolygonCollision(polygon, wallCollider.polygon, velocity);
                if (result.WillIntersect)
                {
                    if (lineRenderer.startColor == Color.green)
                    {
                        lineRenderer.startColor = Color.red;
                        lineRenderer.endColor = Color.red;
                    }

                    // Adding the minimum translation vector pushes the movement out of the wall;
                    // for example, velocity (1,0) with a vector of (-0.4,0) gives (0.6,0).
                    returnVelocity = velocity + result.MinimumTranslationVector;
                    // Stopping at the first hit means a corner touching two walls is corrected for
                    // one of them only.
                    break;
                }
                else
                {
                    if (lineRenderer.startColor == Color.red)
                    {
                        lineRenderer.startColor = Color.green;
                        lineRenderer.endColor = Color.green;
                    }
                }
            }

            return returnVelocity;
        }
    }
}
