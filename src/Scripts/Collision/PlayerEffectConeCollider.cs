/*
 * Player attack effect shaped as a cone. Awake only caches the LineRenderer, so Initialize must be
 * called to build the Cone and set Rotation before this effect is tested against enemies.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class PlayerEffectConeCollider : PlayerEffectCollider
    {
        [SerializeField] private float radius = 1f;
        [SerializeField] private float angle = 90f;
        [SerializeField] private int segments = 5;

        private void Awake()
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        public void Initialize(float r = 1f, float a = 90f, int s = 5, float rotation = 0f)
        {
            radius = r;
            angle = a;
            segments = s;

            polygon = new Cone(radius, angle, segments);

            Rotation = rotation;
        }
    }
}
