/*
 * Polygon that approximates a circle. The constructor lays out evenly spaced vertices at the given
 * radius as reference points, then copies them into the current points list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class Circle : Polygon
    {
        private float radius;
        private int segments;

        public float Radius
        {
            get
            {
                return radius;
            }
        }

        public Circle(float r, int seg = 16)
        {
            radius = r;
            segments = seg;

            referencePoints = new List<Vector2>();
            for (int i = 0; i < segments; i++)
            {
                // Sine gives x and cosine gives y, so vertex 0 sits at (0, r). With 16 segments,
                // each later vertex steps 22.5 degrees clockwise.
                float x = Mathf.Sin(Mathf.Deg2Rad * (i * 360f / (segments))) * radius;
                float y = Mathf.Cos(Mathf.Deg2Rad * (i * 360f / (segments))) * radius;

                referencePoints.Add(new Vector2(x, y));
            }

            points = new List<Vector2>(referencePoints);
        }
    }
}
