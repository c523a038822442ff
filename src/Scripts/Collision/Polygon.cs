/*
 * Holds a 2D shape as point lists. ReferencePoints keep the shape around its own origin, Points is
 * the working copy that Offset moves, and BuildEdges turns Points into edge vectors. Edges are not
 * refreshed automatically, so BuildEdges must run again after Points change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Collision
{
    public class Polygon
    {
        protected List<Vector2> referencePoints = new List<Vector2>();
        protected List<Vector2> points = new List<Vector2>();
        protected List<Vector2> edges = new List<Vector2>();

        public List<Vector2> Edges { get => edges; }


        public List<Vector2> ReferencePoints { get => referencePoints; }

        public List<Vector2> Points { get => points; }

        /// <summary>
        /// Center is the plain mean of the points, not an area centroid; a Cone's apex at the
        /// origin pulls it toward the tip.
        /// </summary>
        public Vector2 Center
        {
            get
            {
                float totalX = 0;
                float totalY = 0;
                for (int i = 0; i < points.Count; i++)
                {
                    totalX += points[i].x;
                    totalY += points[i].y;
                }

                // An empty point list divides zero by zero, so both components become NaN.
                return new Vector2(totalX / points.Count, totalY / points.Count);
            }
        }


        public void Offset(Vector2 v)
        {
            Offset(v.x, v.y);
        }

        public void Offset(float x, float y)
        {
            // Offsets add to the current Points, so repeated calls accumulate while
            // ReferencePoints stay put.
            for (int i = 0; i < points.Count; i++)
            {
                var p = points[i];
                points[i] = new Vector2(p.x + x, p.y + y);
            }
        }

        public void BuildEdges()
        {
            edges.Clear();

            Vector2 p1;
            Vector2 p2;

            for (int i = 0; i < points.Count; i++)
            {
                p1 = points[i];
                if (i + 1 >= points.Count)
                {
                    p2 = points[0];
                }
                else
                {
                    p2 = points[i + 1];
                }

                // Edge i runs from point i to the next point, and the last edge wraps back to
                // point 0, so a rectangle's 4 points give 4 edges.
                edges.Add(p2 - p1);
            }
        }
    }
}
