using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
    /// <summary>
    /// Counts the scene objects whose name starts with Particles; after a despawn with b:1 exactly
    /// one is expected.
    /// </summary>
    static int Particles() => Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Particles"));

    [Fact]
    public void EnemiesSpawnWalkToMovesFlashOnDamageAndDespawnWithOrWithoutParticles()
    {
        using (Game game = Game.Connected())
        {
            // The last float, 0.75, comes out as a scale of 1.5 on each axis, so the spawn scale
            // is twice the sent value.
            game.ServerSays("SpawnEnemy i:5 f:66 f:64 f:0.75");
            EnemyObject enemy = NetworkEnemyManager.Instance.EnemyObjects[5];
            // Spawned enemies are named after their index.
            Assert.Equal("Enemy 5", enemy.name);
            Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), enemy.transform.localScale);

            game.ServerSays("SpawnEnemy i:7 f:60 f:60 f:0.5");
            // One MoveEnemy packet carries two index-and-position groups, so enemies 5 and 7 move
            // together. Send is used without the frames of ServerSays so the walk can be caught
            // midway.
            Assert.True(game.Server.Send("MoveEnemy i:5 f:66 f:67 i:7 f:60 f:62"));
            game.Frames(6);
            // After six frames enemy 5 sits between its old z of 64 and its target of 67, which
            // shows it walks instead of snapping.
            Assert.InRange(enemy.transform.position.z, 64.01f, 66.9f);
            game.Frames(60);
            Assert.Equal(new Vector3(66, 0, 67), enemy.transform.position);
            Assert.Equal(new Vector3(60, 0, 62), NetworkEnemyManager.Instance.EnemyObjects[7].transform.position);
            game.ServerSays("DespawnEnemy i:7 b:0");

            SpriteRenderer sprite = Game.ChildOf<SpriteRenderer>(enemy);
            Material normal = sprite.material;
            Assert.True(game.Server.Send("SpawnEnemyCombatText i:5 i:0 i:12"));
            // The hit swaps the sprite's material for a flash material, and RunUntil waits for the
            // swap instead of a fixed frame count.
            Assert.True(game.RunUntil(() => sprite.material != normal));
            Material flash = sprite.material;
            TMPro.TextMeshProUGUI text = Object.FindObjectOfType<Assets.Scripts.CombatText>().GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("12", text.text);
            // Enemy combat text is yellow, while the player's is red.
            Assert.Equal(Color.yellow, text.color);
            game.Frames(20);
            // Twenty frames later the flash material is gone and the sprite colour is white again.
            Assert.NotSame(flash, sprite.material);
            Assert.Equal(Color.white, sprite.color);

            // b:1 despawns with particles: the object is destroyed, the manager's dictionary
            // empties and one particle object appears.
            game.ServerSays("DespawnEnemy i:5 b:1");
            Assert.True(enemy == null);
            Assert.Empty(NetworkEnemyManager.Instance.EnemyObjects);
            Assert.Equal(1, Particles());

            game.ServerSays("SpawnEnemy i:6 f:60 f:60 f:0.5");
            // b:0 despawns without particles, so the count stays at the one left by enemy 5.
            game.ServerSays("DespawnEnemy i:6 b:0");
            Assert.Empty(NetworkEnemyManager.Instance.EnemyObjects);
            Assert.Equal(1, Particles());
        }
    }

    [Fact]
    public void EnemyPacketsOfTheWrongLengthAreDroppedWithAWarning()
    {
        using (Game game = Game.Connected())
        {
            // Only three fields, so this spawn is dropped and the well-formed spawn after it
            // creates enemy 5.
            game.ServerSays("SpawnEnemy i:5 f:66 f:64");
            game.ServerSays("SpawnEnemy i:5 f:66 f:64 f:0.5");
            // One index and one float are 4 + 4 = 8 bytes, the number the movement warning prints.
            game.ServerSays("MoveEnemy i:5 f:70");
            game.ServerSays("SpawnEnemyCombatText i:5 i:0");
            // A despawn without its bool is 4 bytes, which matches the despawn warning.
            game.ServerSays("DespawnEnemy i:5");

            Assert.Contains("Received malformed spawn packet.", game.Logs);
            Assert.Contains("Received malformed movement packet. 8", game.Logs);
            Assert.Contains("Received malformed combat text packet. 8", game.Logs);
            Assert.Contains("Received malformed despawn packet. 4", game.Logs);
            // The malformed move changed nothing, so enemy 5 still stands where it spawned.
            Assert.Equal(new Vector3(66, 0, 64), NetworkEnemyManager.Instance.EnemyObjects[5].transform.position);
        }
    }
}
