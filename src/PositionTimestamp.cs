/*
 * Pairs a received position with its local arrival time in milliseconds.
 */
using UnityEngine;

public class PositionTimestamp {
    public long Timestamp;
    public Vector3 Position;

    public PositionTimestamp(long timestamp, Vector3 position) {
        this.Timestamp = timestamp;
        this.Position = position;
    }
}
