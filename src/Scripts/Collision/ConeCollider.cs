/*
 * Unity component that, on Awake, builds a Cone from its inspector radius, angle and segments and
 * caches its LineRenderer for outline colors.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class ConeCollider : BaseCollider
    {
        [SerializeField] private float radius = 1f;
        [SerializeField] private float angle = 90f;
        [SerializeField] private int segments = 4;

        private void Awake()
        {
            polygon = new Cone(radius, angle, segments);
            lineRenderer = GetComponent<LineRenderer>();
        }
    }
}
