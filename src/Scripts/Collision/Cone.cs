/*
 * Builds a fan-shaped polygon. The apex sits at the origin and is followed by arc points at
 * distance radius, fanned around the +y axis. Points starts as a separate copy of ReferencePoints,
 * so offsets move only Points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class Cone : Polygon
    {
        private float radius;
        private float angle;
        private int segments;

        public float Radius { get => radius; }

        public float Angle { get => angle; }

        public Cone(float r, float a = 45, int seg = 5)
        {
            radius = r;
            angle = a;
            segments = seg;

            referencePoints = new List<Vector2>();
            referencePoints.Add(Vector2.zero);

            // The seg + 1 arc points span the whole angle; for seg 5 and a 45 they lie at -22.5,
            // -13.5, -4.5, 4.5, 13.5 and 22.5 degrees, each placed at (sin, cos) times radius.
            for (int i = 0; i <= segments; i++)
            {
                var sin = Mathf.Sin(Mathf.Deg2Rad * (i * angle / segments - angle / 2)) * radius;
                var cos = Mathf.Cos(Mathf.Deg2Rad * (i * angle / segments - angle / 2)) * radius;

                referencePoints.Add(new Vector2(sin, cos));
            }

            points = new List<Vector2>(referencePoints);
        }
    }
}
