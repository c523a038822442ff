/*
 * Checks Pool's reuse: despawned instances come back before new ones are made, a destroyed
 * instance is passed over, and spawning with nothing reusable creates another.
 */
using UnityEngine;
using Xunit;

public class PoolTests
{
    [Fact]
    public void SpawnReusesDespawnedObjectsSkipsDestroyedOnesAndInstantiatesWhenEmpty()
    {
        PlayerLoop.NewScene();
        GameObject prefab = new GameObject("rock");
        prefab.MarkAsPrefab();
        PlayerLoop.LoadScene();
        Pool pool = new Pool(prefab, 2);

        GameObject first = pool.Spawn(Vector3.zero, Quaternion.identity);
        GameObject second = pool.Spawn(Vector3.zero, Quaternion.identity);
        // Instances keep the prefab's name without any suffix.
        Assert.Equal("rock", first.name);
        Assert.NotSame(first, second);
        Assert.Equal(2, pool.instances.Count);

        pool.Despawn(first);
        pool.Despawn(second);
        Assert.False(second.activeSelf);
        Object.Destroy(second);
        // Destroy takes effect at the end of the frame, so a frame runs before the next spawn.
        PlayerLoop.RunFrame();

        // The live despawned instance is reused and moved to the requested position.
        Assert.Same(first, pool.Spawn(new Vector3(1, 2, 3), Quaternion.identity));
        Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
        Assert.True(first.activeSelf);

        GameObject third = pool.Spawn(Vector3.zero, Quaternion.identity);
        Assert.NotSame(first, third);
        // With only the destroyed instance left, a new one is made and counted, for a total of 3.
        Assert.Equal(3, pool.instances.Count);
    }
}
