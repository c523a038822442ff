/*
 * Axis-aligned rectangle centred on the origin. A 2 by 1 rectangle gets corners (1,0.5), (1,-0.5),
 * (-1,-0.5) and (-1,0.5), listed clockwise from top right so consecutive points form its edges.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class Rectangle : Polygon
    {
        private float width;
        private float height;

        public float Width { get => width; }
        public float Height { get => height; }

        public Rectangle(float w = 1f, float h = 1f)
        {
            width = w;
            height = h;

            referencePoints = new List<Vector2>();

            var halfW = width / 2f;
            var halfH = height / 2f;

            referencePoints.Add(new Vector2(halfW, halfH));
            referencePoints.Add(new Vector2(halfW, -halfH));
            referencePoints.Add(new Vector2(-halfW, -halfH));
            referencePoints.Add(new Vector2(-halfW, halfH));

            // Points gets its own list, so Offset does not move the reference corners.
            points = new List<Vector2>(referencePoints);
        }
    }
}
