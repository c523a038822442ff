using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Scripts.Collision
{
    public class BaseCollider : MonoBehaviour
    {
        [SerializeField]
        internal bool isStatic = true;

        internal bool wallCollision = false;
        internal bool playerCollision = false;
        internal bool enemyCollision = false;        
        internal bool playerEffectsCollision = false;
        internal bool enemyEffectsCollision = false;

        internal List<WallCollider> wallColliders;
        internal List<PlayerCollider> playerColliders;
        internal List<EnemyCollider> enemyColliders;

        internal Polygon polygon;
        internal LineRenderer lineRenderer;
        internal List<BaseCollider> intersectingColliders;


        internal float rotation;

        public struct PolygonCollisionResult
        {
            // Are the polygons going to intersect forward in time?
            public bool WillIntersect;

            // Are the polygons currently intersecting?
            public bool Intersect;

            // The translation to apply to polygon A to push the polygons appart.
            public Vector2 MinimumTranslationVector;
        }

        public PolygonCollisionResult PolygonCollision(Polygon polygonA, Polygon polygonB, Vector2 velocity)
        {
            PolygonCollisionResult result = new PolygonCollisionResult();
            result.Intersect = true;
            result.WillIntersect = true;

            int edgeCountA = polygonA.Edges.Count;
            int edgeCountB = polygonB.Edges.Count;
            float minIntervalDistance = float.PositiveInfinity;
            Vector2 translationAxis = new Vector2();
            Vector2 edge;

            // Loop through all the edges of both polygons
            for (int edgeIndex = 0; edgeIndex < edgeCountA + edgeCountB; edgeIndex++)
            {
                if (edgeIndex < edgeCountA)
                {
                    edge = polygonA.Edges[edgeIndex];
                }
                else
                {
                    edge = polygonB.Edges[edgeIndex - edgeCountA];
                }

                // ===== 1. Find if the polygons are currently intersecting =====

                // Find the axis perpendicular to the current edge
                Vector2 axis = new Vector2(-edge.y, edge.x);
                axis.Normalize();

                // Find the projection of the polygon on the current axis
                float minA = 0; float minB = 0; float maxA = 0; float maxB = 0;
                ProjectPolygon(axis, polygonA, ref minA, ref maxA);
                ProjectPolygon(axis, polygonB, ref minB, ref maxB);

                // Check if the polygon projections are currentlty intersecting
                if (IntervalDistance(minA, maxA, minB, maxB) > 0) result.Intersect = false;

                // ===== 2. Now find if the polygons *will* intersect =====

                // Project the velocity on the current axis
                float velocityProjection = Vector2.Dot(axis, velocity);

                // Get the projection of polygon A during the movement
                if (velocityProjection < 0)
                {
                    minA += velocityProjection;
                }
                else
                {
                    maxA += velocityProjection;
                }

                // Do the same test as above for the new projection
                float intervalDistance = IntervalDistance(minA, maxA, minB, maxB);
                if (intervalDistance > 0) result.WillIntersect = false;

                // If the polygons are not intersecting and won't intersect, exit the loop
                if (!result.Intersect && !result.WillIntersect) break;

                // Check if the current interval distance is the minimum one. If so store
                // the interval distance and the current distance.
                // This will be used to calculate the minimum translation vector
                intervalDistance = Math.Abs(intervalDistance);
                if (intervalDistance < minIntervalDistance)
                {
                    minIntervalDistance = intervalDistance;
                    translationAxis = axis;

                    Vector2 d = polygonA.Center - polygonB.Center;
                    if (Vector2.Dot(d, translationAxis) < 0) translationAxis = -translationAxis;
                }
            }

            // The minimum translation vector
            // can be used to push the polygons appart.
            if (result.WillIntersect) result.MinimumTranslationVector = translationAxis * minIntervalDistance;

            return result;
        }

        public float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            if (minA < minB)
            {
                return minB - maxA;
            }
            else
            {
                return minA - maxB;
            }
        }

        public void ProjectPolygon(Vector2 axis, Polygon polygon, ref float min, ref float max)
        {
            // To project a point on an axis use the dot product
            float dotProduct = Vector2.Dot(axis, polygon.Points[0]);
            min = dotProduct;
            max = dotProduct;
            for (int i = 0; i < polygon.Points.Count; i++)
            {
                dotProduct = Vector2.Dot(polygon.Points[i], axis);
                if (dotProduct < min)
                {
                    min = dotProduct;
                }
                else
                {
                    if (dotProduct > max)
                    {
                        max = dotProduct;
                    }
                }
            }
        }

        public bool IsStatic { get { return isStatic; } }
        public bool IsSolid { get { return wallCollision; } }
        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                rotation = value;
            }
        }

        private void Awake()
        {
            lineRenderer = GetComponent<LineRenderer>();
        }

        // Update is called once per frame
        void Update()
        {
            DrawBounds();
            UpdateBounds();

            if (isStatic)
            {
            }
        }

        public void UpdateBounds()
        {
            if (polygon == null) return;

            float rot = Rotation;
            if (rot > 180)
            {
                rot -= 360;
            }

            for (int i = 0; i < polygon.Points.Count; i++)
            {
                Vector2 p = polygon.ReferencePoints[i];
                float cos = Mathf.Cos((rot * Mathf.PI) / 180);
                float sin = Mathf.Sin((rot * Mathf.PI) / 180);

                polygon.Points[i] = new Vector2(transform.position.x + (cos * p.x + sin * p.y), transform.position.z + (-sin * p.x + cos * p.y));
            }

            polygon.BuildEdges();
        }

        public void DrawBounds()
        {
            if (polygon == null) return;

            lineRenderer.positionCount = polygon.Points.Count;
            List<Vector3> pointsAsVector3 = new List<Vector3>();
            for (int i = 0; i < lineRenderer.positionCount; i++)
            {
                pointsAsVector3.Add(new Vector3(polygon.Points[i].x, 0f, polygon.Points[i].y));
            }
            lineRenderer.SetPositions(pointsAsVector3.ToArray());
        }

        public void Kill(float delay = 0)
        {
            Destroy(transform.parent.gameObject, delay);
        }
    }
}
