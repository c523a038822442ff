/*
 * Circle collider for enemies that reacts only to walls. Start sets the collision flags and builds
 * a 16-sided Circle from the parent EntityObject's Radius. CheckWallCollisions tests the given
 * velocity against each WallCollider polygon and returns that velocity plus the first hit's
 * minimum translation vector. While it checks, it switches the outline between red on a hit and
 * green on a miss.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class EnemyCollider : CircleCollider
    {
        private void Start()
        {
            wallCollision = true;
            playerCollision = false;
            enemyCollision = false;
            playerEffectsCollision = false;
            enemyEffectsCollision = false;

            wallColliders = new List<WallCollider>(GameObject.FindObjectsOfType<WallCollider>());

            polygon = new Circle(transform.parent.GetComponent<EntityObject>().Radius, 16);
        }

        public Vector2 CheckWallCollisions(Vector2 velocity)
        {
            Vector2 returnVelocity = velocity;

            // With wall collision off this returns zero, not the unchanged input velocity.
            if (!wallCollision)
                return Vector2.zero;

            foreach (WallCollider wallCollider in wallColliders)
            {
                // Skips a wall that shares this very polygon instance, so a shape is never tested
                // against itself.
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

                    returnVelocity = velocity + result.MinimumTranslationVector;
                    // Only the first intersecting wall is corrected; later walls are not checked
                    // in this call.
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
