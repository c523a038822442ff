/*
 * Moves a GameObject through a list of waypoints by coroutine, keeping its own height at every
 * waypoint.
 */
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;
using UnityEngine;

/// <summary>
/// A controllable agent in the Unity world.
/// </summary>
public class Agent : MonoBehaviour {

    public float moveSpeed;

    /// <summary>
    /// Follows a path of positions over time.
    /// </summary>
    /// <param name="path">List of points to follow.</param>
    public void FollowPath(List<Vector3> path) {
        // Stopping by name cancels any path still running, so a new path replaces the old one
        // instead of running alongside it.
        StopCoroutine("FollowPathCo");
        StartCoroutine("FollowPathCo", path);
    }

    /// <summary>
    /// Coroutine executed to move to all positions in the provided List.
    /// </summary>
    /// <param name="path">List of positions to move to.</param>
    /// <returns>IEnumerator</returns>
    IEnumerator FollowPathCo(List<Vector3> path) {
        foreach (Vector3 pos in path) {
            Vector3 checkPoint = pos;
            checkPoint.y = transform.position.y;

            while (transform.position != checkPoint) {
                // moveSpeed is a distance per frame, not per second, since no frame time is
                // applied; MoveTowards lands exactly on the checkpoint, which ends the loop.
                transform.position = Vector3.MoveTowards(transform.position, checkPoint, moveSpeed);
                yield return null;
            }
        }
    }
}
