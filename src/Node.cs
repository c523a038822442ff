/// <summary>
/// One tile of the grid that Point.IsLineOfSight walks; a blocked tile ends the line of sight.
/// </summary>
public struct Node
{
    public bool isBlocked;
}
