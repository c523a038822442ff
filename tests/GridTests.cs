/*
 * Checks grid line of sight on an 8 by 8 node array and the Agent's waypoint walking. The sight
 * cases mark chosen tiles blocked and ask whether the line between two tile coordinates passes.
 * The agent cases run frames one at a time and record each position.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GridTests
{
    static bool Sight(int x0, int y0, int x1, int y1, params (int x, int y)[] blocked)
    {
        // Replacing the shared static array gives every case a clean grid, so no blocked tile
        // carries over.
        Point.nodes = new Node[8, 8];
        foreach (var (x, y) in blocked)
        {
            Point.nodes[x, y].isBlocked = true;
        }
        return new Point(x0, y0).IsLineOfSight(new Point(x1, y1));
    }

    [Fact]
    public void LineOfSightIsClearUnlessATileOnTheLineIsBlocked()
    {
        Assert.True(Sight(0, 0, 4, 1));
        // At x = 2 the line from (0, 0) to (4, 1) counts as being on row 0, so (2, 0) blocks it
        // and (2, 1) does not.
        Assert.False(Sight(0, 0, 4, 1, (2, 0)));
        Assert.True(Sight(0, 0, 4, 1, (2, 1)));
        // Shallow lines walk columns; steep lines walk rows, both ways.
        Assert.False(Sight(4, 1, 0, 0, (1, 0)));
        Assert.True(Sight(0, 0, 1, 4));
        Assert.False(Sight(0, 0, 1, 4, (0, 1)));
        // Walking back from (1, 4), the line at row 2 is taken as column 0.
        Assert.False(Sight(1, 4, 0, 0, (0, 2)));
        Assert.True(Sight(0, 0, 1, 4, (1, 1)));
    }

    [Fact]
    public void LineCrossingARowInsideAColumnTestsBothTiles()
    {
        // From (0, 0) to (4, 3) the segment enters row 1 inside column 1.
        Assert.False(Sight(0, 0, 4, 3, (1, 0)));
        // Both tiles on either side of the row crossing in column 1 have to be clear.
        Assert.False(Sight(0, 0, 4, 3, (1, 1)));
    }

    [Fact]
    public void DiagonalPassesBetweenTwoTilesOnACorner()
    {
        // Tiles that touch the diagonal only at a corner do not block it; the tile it passes
        // through does.
        Assert.True(Sight(0, 0, 2, 2, (1, 0), (0, 1)));
        Assert.False(Sight(0, 0, 2, 2, (1, 1)));
    }

    [Fact]
    public void AgentReachesEachWaypointAtItsOwnHeightOneStepAFrame()
    {
        PlayerLoop.NewScene();
        Agent agent = new GameObject("agent").AddComponent<Agent>();
        agent.transform.position = new Vector3(0, 1, 0);
        agent.moveSpeed = 1;
        PlayerLoop.LoadScene();

        // The waypoints' heights of 5 and 0 are ignored, and y stays at the agent's own 1
        // throughout.
        agent.FollowPath(new List<Vector3> { new Vector3(2, 5, 0), new Vector3(2, 0, 2) });
        List<Vector3> seen = new List<Vector3> { agent.transform.position };
        for (int i = 0; i < 4; i++)
        {
            PlayerLoop.RunFrame();
            seen.Add(agent.transform.position);
        }

        // The first entry is read right after FollowPath and is already one unit along, so the
        // call itself takes a step. Next the agent reaches (2, 1, 0), turns along z to (2, 1, 2),
        // and on the last frame stays put.
        Assert.Equal(new[] { new Vector3(1, 1, 0), new Vector3(2, 1, 0), new Vector3(2, 1, 1), new Vector3(2, 1, 2), new Vector3(2, 1, 2) }, seen);
    }

    [Fact]
    public void NewPathReplacesTheRunningOne()
    {
        PlayerLoop.NewScene();
        Agent agent = new GameObject("agent").AddComponent<Agent>();
        agent.moveSpeed = 1;
        PlayerLoop.LoadScene();

        agent.FollowPath(new List<Vector3> { new Vector3(10, 0, 0) });
        PlayerLoop.RunFrame();
        // Called one frame into the first path, while it is still running.
        agent.FollowPath(new List<Vector3> { new Vector3(2, 0, 3) });
        Scenes.Frames(10);

        // Ending exactly on (2, 0, 3) shows the first path toward x = 10 no longer pulls the
        // agent.
        Assert.Equal(new Vector3(2, 0, 3), agent.transform.position);
    }
}
