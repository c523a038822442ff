/*
 * Plays server messages into a connected game and checks how NetworkEffectManager spawns, moves,
 * animates and removes effects. A spawn message holds one or more records of nine typed fields,
 * and each new effect is looked up by its id in PlayerEffects or EnemyEffects. Spawns are shifted
 * forward by the smoothed round-trip time, so the test first waits until one has been measured.
 */
using System.Diagnostics;
using DarkRift.Client.Unity;
using UnityEngine;
using Xunit;

public class EffectTests
{
    [Fact]
    public void EffectsSpawnByPresetAheadByTheRoundTripMoveAnimateRollAndDespawn()
    {
        using (Game game = Game.Connected())
        {
            Assert.True(game.RunUntil(() => UnityClient.Instance.Client.RoundTripTime.SmothedRtt > 0, 3));
            float rtt = UnityClient.Instance.Client.RoundTripTime.SmothedRtt;

            // Two records: a fireball flying east from (64, 66), ice spikes standing at (60, 60).
            game.ServerSays("SpawnPlayerEffect u:1 i:10 f:64 f:66 f:0 f:1 f:4 f:0 i:0 u:3 i:11 f:60 f:60 f:1 f:0 f:0 f:0 i:0");
            Assert.Contains("68", game.Logs);
            EffectBehaviour fireball = NetworkEffectManager.Instance.PlayerEffects[10];
            EffectBehaviour spikes = NetworkEffectManager.Instance.PlayerEffects[11];
            Assert.StartsWith("Fireball", fireball.name);
            Assert.StartsWith("Ice Spikes", spikes.name);
            // The record's first two floats become x and z, with the effect raised to y 0.5.
            Assert.Equal(new Vector3(60, 0.5f, 60), spikes.transform.position);
            Assert.Equal(0.5f, fireball.transform.position.y);
            Assert.Equal(66, fireball.transform.position.z);
            // Pushed ahead by the round trip, then moving on at 4 units a second.
            Assert.InRange(fireball.transform.position.x, 64 + 4 * rtt, 64 + 4 * rtt + 4 * 0.2f);
            float x = fireball.transform.position.x;
            Stopwatch clock = Stopwatch.StartNew();
            game.Frames(30);
            // Movement is timed against a Stopwatch: at 4 units a second, 0.5 s of frames should
            // add 2 units, within 0.3.
            Assert.Equal(4 * clock.Elapsed.TotalSeconds, fireball.transform.position.x - x, 0.3);

            // The sprite is a billboard rolled to the heading (0, 1), standing around the effect.
            SpriteRenderer sprite = Game.ChildOf<SpriteRenderer>(fireball);
            Assert.Equal(90, Game.ChildOf<BillboardSprite>(fireball).ZRotation);
            Assert.Equal(90, sprite.transform.rotation.eulerAngles.z, 1);
            Assert.StartsWith("fireball_", sprite.sprite.name);
            // A name other than fireball_0 shows the animation has moved past its first frame.
            Assert.NotEqual("fireball_0", sprite.sprite.name);

            game.ServerSays("DespawnPlayerEffect i:10");
            // Unity's overloaded equality makes a destroyed object compare equal to null, though
            // the reference is still held.
            Assert.True(fireball == null);
            Assert.False(NetworkEffectManager.Instance.PlayerEffects.ContainsKey(10));

            // A record for a known id is skipped; the records after it still spawn.
            game.ServerSays("SpawnPlayerEffect u:0 i:11 f:0 f:0 f:1 f:0 f:0 f:0 i:0 u:0 i:13 f:62 f:62 f:1 f:0 f:0 f:0 i:0");
            Assert.Same(spikes, NetworkEffectManager.Instance.PlayerEffects[11]);
            Assert.Equal(new Vector3(62, 0.5f, 62), NetworkEffectManager.Instance.PlayerEffects[13].transform.position);

            // Enemy effects keep their own table, so the same id can stand in both.
            game.ServerSays("SpawnEnemyEffect u:0 i:11 f:62 f:62 f:1 f:0 f:0 f:0 i:0");
            EffectBehaviour slash = NetworkEffectManager.Instance.EnemyEffects[11];
            Assert.StartsWith("Slash", slash.name);
            Assert.Same(spikes, NetworkEffectManager.Instance.PlayerEffects[11]);
            // The same skip rule holds in the enemy table: the known id 11 keeps slash and the new
            // id 12 spawns.
            game.ServerSays("SpawnEnemyEffect u:0 i:11 f:0 f:0 f:1 f:0 f:0 f:0 i:0 u:0 i:12 f:61 f:61 f:1 f:0 f:0 f:0 i:0");
            Assert.Same(slash, NetworkEffectManager.Instance.EnemyEffects[11]);
            Assert.Equal(new Vector3(61, 0.5f, 61), NetworkEffectManager.Instance.EnemyEffects[12].transform.position);
            game.ServerSays("DespawnEnemyEffect i:11");
            game.ServerSays("DespawnEnemyEffect i:12");
            Assert.Empty(NetworkEffectManager.Instance.EnemyEffects);

            // The record stops after four fields, so the spawn is rejected and logged as
            // malformed.
            game.ServerSays("SpawnPlayerEffect u:1 i:12 f:64 f:66");
            Assert.Contains("Received malformed spawn packet. 14", game.Logs);
        }
    }
}
