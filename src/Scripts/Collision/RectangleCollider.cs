/*
 * Unity component that, on Awake, builds a Rectangle from its inspector width and height and
 * caches its LineRenderer.
 */
using UnityEngine;

namespace Scripts.Collision
{
    public class RectangleCollider : BaseCollider
    {
        [SerializeField] private float width = 1f;
        [SerializeField] private float height = 1f;

        private void Awake()
        {
            polygon = new Rectangle(width, height);
            lineRenderer = GetComponent<LineRenderer>();
        }
    }
}
