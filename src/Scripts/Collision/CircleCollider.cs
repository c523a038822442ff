/*
 * Collider whose shape is a Circle polygon built from the serialized radius and segment count. Its
 * Awake replaces the base one, so it also fetches the LineRenderer itself.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class CircleCollider : BaseCollider
    {
        [SerializeField]
        private float radius = 0.5f;
        [SerializeField]
        private int segments = 16;

        private void Awake()
        {
            polygon = new Circle(radius, segments);
            lineRenderer = GetComponent<LineRenderer>();
        }
    }
}
