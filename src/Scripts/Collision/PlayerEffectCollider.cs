/*
 * Base for attack effects the player spawns. Start turns on only enemy collision and snapshots
 * every EnemyCollider in the scene. CheckEnemyCollision then tests this effect's polygon with the
 * given velocity against each enemy's polygon and returns the enemies hit. Subclasses supply the
 * polygon and LineRenderer in Awake, which Unity runs before Start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class PlayerEffectCollider : BaseCollider
    {
        protected void Start()
        {
            wallCollision = false;
            playerCollision = false;
            enemyCollision = true;
            playerEffectsCollision = false;
            enemyEffectsCollision = false;

            // Enemies spawned after Start are not in this snapshot and can never be hit.
            enemyColliders = new List<EnemyCollider>(GameObject.FindObjectsOfType<EnemyCollider>());
        }

        internal List<EnemyCollider> CheckEnemyCollision(Vector2 velocity)
        {
            List<EnemyCollider> list = new List<EnemyCollider>();

            // Returns an empty list, never null, when enemy collision is off.
            if (!enemyCollision)
                return list;

            foreach (EnemyCollider enemyCollider in enemyColliders)
            {
                if (enemyCollider.polygon == polygon)
                    continue;

                var result = PolygonCollision(polygon, enemyCollider.polygon, velocity);
                if (result.WillIntersect)
                {
                    if (lineRenderer.startColor == Color.green)
                    {
                        lineRenderer.startColor = Color.red;
                        lineRenderer.endColor = Color.red;
                    }

                    list.Add(enemyCollider);
                }
                else
                {
                    // The outline stays red once any enemy in this call is hit.
                    if (list.Count == 0 && lineRenderer.startColor == Color.red)
                    {
                        lineRenderer.startColor = Color.green;
                        lineRenderer.endColor = Color.green;
                    }
                }
            }

            return list;
        }
    }
}
