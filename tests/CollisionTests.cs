/*
 * Checks the wall, enemy and effect colliders in bare scenes: each test starts a new scene, places
 * objects, loads it and runs a frame before any check. Entity hangs the collider on a child of a
 * disabled PlayerObject that holds the radius, while Wall puts a WallCollider straight on the
 * wall. Each LineRenderer's outline color is read as the sign of a hit, red after one and green
 * when clear.
 */
using System.Collections.Generic;
using Scripts.Collision;
using UnityEngine;
using Xunit;

public class CollisionTests
{
    // A disabled entity of the given radius at x, with a collider of type T as its child.
    static T Entity<T>(float x, float radius) where T : BaseCollider
    {
        GameObject entity = new GameObject("entity");
        PlayerObject player = entity.AddComponent<PlayerObject>();
        player.SetRadius(radius);
        player.enabled = false;
        LineRenderer outline = Scenes.Child<LineRenderer>(entity, "collider");
        outline.startColor = Color.green;
        entity.transform.position = new Vector3(x, 0, 0);
        // The entity position lives on the parent, which is why the cone test moves
        // transform.parent.
        return outline.gameObject.AddComponent<T>();
    }

    static WallCollider Wall(float x)
    {
        GameObject wall = new GameObject("wall");
        wall.transform.position = new Vector3(x, 0, 0);
        wall.AddComponent<LineRenderer>();
        return wall.AddComponent<WallCollider>();
    }

    [Fact]
    public void PlayerMovingIntoAWallIsPushedOutAndOneMovingClearIsNot()
    {
        PlayerLoop.NewScene();
        Wall(1.2f);
        PlayerCollider player = Entity<PlayerCollider>(0, 0.5f);
        PlayerLoop.LoadScene();
        PlayerLoop.RunFrame();

        // The wall at 1.2, one unit wide, spans 0.7 to 1.7; a move of 1 would overlap, so x is cut
        // to 0.2, where the player's edge meets 0.7.
        Vector2 pushed = player.CheckWallCollision(new Vector2(1, 0));
        Assert.Equal(0.2f, pushed.x, 2);
        Assert.Equal(0f, pushed.y, 2);
        Assert.Equal(Color.red, player.GetComponent<LineRenderer>().startColor);

        Assert.Equal(new Vector2(-1, 0), player.CheckWallCollision(new Vector2(-1, 0)));
        Assert.Equal(Color.green, player.GetComponent<LineRenderer>().endColor);
    }

    [Fact]
    public void EnemyMovingIntoAWallIsPushedOut()
    {
        PlayerLoop.NewScene();
        Wall(-1.2f);
        EnemyCollider enemy = Entity<EnemyCollider>(0, 0.5f);
        PlayerLoop.LoadScene();
        PlayerLoop.RunFrame();

        // Mirrored: the wall spans -1.7 to -0.7, so a move of -1 is cut to -0.2; a move along y
        // misses the wall and is returned whole.
        Assert.Equal(-0.2f, enemy.CheckWallCollisions(new Vector2(-1, 0)).x, 2);
        Assert.Equal(new Vector2(0, 1), enemy.CheckWallCollisions(new Vector2(0, 1)));
    }

    [Fact]
    public void PlayerEffectFindsTheEnemyItOverlapsAndNoneWhenApart()
    {
        PlayerLoop.NewScene();
        EnemyCollider enemy = Entity<EnemyCollider>(0, 0.5f);
        EnemyCollider apart = Entity<EnemyCollider>(-3, 0.5f);
        EnemyCollider behind = Entity<EnemyCollider>(1.6f, 0.5f);
        GameObject effect = new GameObject("effect");
        effect.transform.position = new Vector3(0.8f, 0, 0);
        effect.AddComponent<LineRenderer>().startColor = Color.green;
        PlayerEffectRectangleCollider collider = effect.AddComponent<PlayerEffectRectangleCollider>();
        PlayerLoop.LoadScene();
        PlayerLoop.RunFrame();

        // Every enemy it overlaps is hit, and a miss among them leaves the outline red.
        List<EnemyCollider> hit = collider.CheckEnemyCollision(Vector2.zero);
        // The result lists hits in creation order and leaves out the enemy at -3.
        Assert.Equal(new[] { enemy, behind }, hit);
        Assert.Equal(Color.red, effect.GetComponent<LineRenderer>().startColor);

        effect.transform.position = new Vector3(3, 0, 0);
        // The frame moves the collider's bounds to x 3, out of reach of every enemy.
        PlayerLoop.RunFrame();
        Assert.Empty(collider.CheckEnemyCollision(Vector2.zero));
        Assert.Equal(Color.green, effect.GetComponent<LineRenderer>().startColor);
    }

    [Fact]
    public void PlayerEffectConeReachesTheEdgeOfItsWholeAngle()
    {
        PlayerLoop.NewScene();
        // A small enemy 42 degrees off the cone's axis, inside its 45-degree half angle.
        EnemyCollider enemy = Entity<EnemyCollider>(0, 0.02f);
        // Placed 0.6 units out at 42 degrees from the z axis: x = 0.6 sin 42° ≈ 0.401, z = 0.6 cos
        // 42° ≈ 0.446.
        enemy.transform.parent.position = new Vector3(0.6f * Mathf.Sin(42 * Mathf.Deg2Rad), 0, 0.6f * Mathf.Cos(42 * Mathf.Deg2Rad));
        GameObject effect = new GameObject("effect");
        effect.AddComponent<LineRenderer>().startColor = Color.green;
        PlayerEffectConeCollider cone = effect.AddComponent<PlayerEffectConeCollider>();
        cone.Initialize();
        PlayerLoop.LoadScene();
        PlayerLoop.RunFrame();

        Assert.Equal(new[] { enemy }, cone.CheckEnemyCollision(Vector2.zero));
    }

    [Fact]
    public void UpdateDrawsTheBoundsAtTheColliderPosition()
    {
        PlayerLoop.NewScene();
        WallCollider wall = Wall(2);
        PlayerLoop.LoadScene();
        // Each Update draws the bounds before it moves them, so the drawing follows a frame later.
        Scenes.Frames(2);

        LineRenderer line = wall.GetComponent<LineRenderer>();
        Assert.Equal(4, line.positionCount);
        // The wall at x 2 is drawn one unit wide, so its corners sit at 2 ± 0.5; the first and
        // fourth lie on the z = 0.5 edge.
        Assert.Equal(new Vector3(2.5f, 0, 0.5f), line.GetPosition(0));
        Assert.Equal(new Vector3(1.5f, 0, 0.5f), line.GetPosition(3));
    }
}
