/*
 * Player attack effect whose width-by-height Rectangle and LineRenderer are set in Awake, before
 * the inherited Start gathers enemies.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class PlayerEffectRectangleCollider : PlayerEffectCollider
    {
        [SerializeField] private float width = 1f;
        [SerializeField] private float height = 1f;

        private new void Awake()
        {
            polygon = new Rectangle(width, height);
            lineRenderer = GetComponent<LineRenderer>();
        }
    }
}
