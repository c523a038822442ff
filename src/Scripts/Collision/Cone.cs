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

            // Integer division sets the range of i; for seg 5 and a 45, i runs -2..2, giving
            // angles of -18, -9, 0, 9 and 18 degrees, each placed at (sin, cos) times radius.
            for (int i = -segments / 2; i < segments / 2 + 1; i++)
            {
                var sin = Mathf.Sin(Mathf.Deg2Rad * (i * angle / segments)) * radius;
                var cos = Mathf.Cos(Mathf.Deg2Rad * (i * angle / segments)) * radius;

                referencePoints.Add(new Vector2(sin, cos));
            }

            points = new List<Vector2>(referencePoints);
        }
    }
}
