/*
 * Holds one movement input as a duration, an index and a heading vector, set by the constructor.
 */
using UnityEngine;

public class MovementInput
{
    public float Duration;
    public long Index;
    public Vector3 Heading;

    public MovementInput(float duration, long index, Vector3 heading)
    {
        this.Duration = duration;
        this.Index = index;
        this.Heading = heading;
    }
}
