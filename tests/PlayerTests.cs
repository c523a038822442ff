using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using DarkRift;
using DarkRift.Client;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void OwnSpawnIsControllableFollowedByTheCameraAndItsNameReachesTheServer()
    {
        using (Game game = Game.Connected())
        {
            PlayerObject own = game.Own;
            Assert.NotNull(own.GetComponent<PlayerController>());
            Assert.Same(own.transform, CameraOrbit.Instance.Target);
            // The own player spawns at (64, 0, 64) with unit scale.
            Assert.Equal(new Vector3(64, 0, 64), own.transform.position);
            Assert.Equal(Vector3.one, own.transform.localScale);

            // A newcomer is told of the players already there, with the name the server holds.
            string name = null;
            // A second raw client joins, so the server sends it a spawn for the game's player.
            using (DarkRiftClient other = new DarkRiftClient())
            {
                other.MessageReceived += (sender, e) =>
                {
                    using (Message message = e.GetMessage())
                    using (DarkRiftReader reader = message.GetReader())
                    {
                        // Tag 2 is SpawnPlayer; the game is client 1.
                        if (message.Tag != 2 || reader.ReadUInt16() != 1) return;
                        // Skips four 4-byte fields ahead of the name, then reads characters to the
                        // end of the message.
                        for (int i = 0; i < 4 + 4 + 4 + 4; i++) reader.ReadByte();
                        string read = "";
                        while (reader.Position < reader.Length) read += reader.ReadChar();
                        name = read;
                    }
                };
                other.Connect(IPAddress.Loopback, game.Server.Port);
                Assert.True(game.RunUntil(() => name != null));
            }
            // Tester is the CharacterName the Game wrote into UserSettings.xml.
            Assert.Equal("Tester", name);
        }
    }

    [Fact]
    public void OtherPlayersSpawnAskForTheirNameTakeNameUpdatesAndDespawn()
    {
        using (Game game = Game.Connected())
        {
            // Index 7 is not the game's own client, so this player gets no PlayerController; its
            // last float of 1 gives a scale of 2.
            game.ServerSays("SpawnPlayer u:9 i:7 f:60 f:62 f:1 s:Bob");
            PlayerObject other = NetworkPlayerManager.Instance.PlayerObjects[7];
            Assert.False(other.ClientControlled);
            Assert.Null(other.GetComponent<PlayerController>());
            Assert.Equal("Bob", other.Name);
            Assert.Equal(new Vector3(2, 2, 2), other.transform.localScale);
            // Spawning another player makes the game ask the server for that player's name by
            // index.
            Assert.Contains(game.Printed("received UpdatePlayerName"), l => l.EndsWith("index=7"));

            game.ServerSays("UpdatePlayerName i:7 s:Alice");
            Assert.Equal("Alice", other.Name);

            game.ServerSays("DespawnPlayer i:7 l:0 f:0 f:0 b:0");
            Assert.False(NetworkPlayerManager.Instance.PlayerObjects.ContainsKey(7));
            // other == null uses Unity's overloaded equality, which is true once the object has
            // been destroyed.
            Assert.True(other == null);
        }
    }

    [Fact]
    public void CombatTextIsRedOverThePlayerAndGoneAfterThreeQuarterSeconds()
    {
        using (Game game = Game.Connected())
        {
            // Combat text for the own client, index 1, with a value of 25.
            game.ServerSays("SpawnPlayerCombatText i:1 i:0 i:25");
            TMPro.TextMeshProUGUI text = Object.FindObjectOfType<Assets.Scripts.CombatText>().GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal("25", text.text);
            Assert.Equal(Color.red, text.color);
            // The text appears about 0.6 above the player at (64, 0, 64).
            Assert.InRange(Vector3.Distance(text.transform.position, new Vector3(64, 0.6f, 64)), 0, 0.3f);

            // At the 60 fps target, 50 frames take about 0.83 s, just past three quarters of a
            // second.
            game.Frames(50);
            Assert.Null(Object.FindObjectOfType<Assets.Scripts.CombatText>());
        }
    }

    [Fact]
    public void SpawnPacketsOfTheWrongLengthAreDroppedWithAWarning()
    {
        using (Game game = Game.Connected())
        {
            // In the warnings' byte counts a u field is 2 bytes and an i or f field is 4, so u:9
            // i:7 f:60 is 10.
            game.ServerSays("SpawnPlayer u:9 i:7 f:60");
            // These are the fields of a valid spawn with a 17-character name: 2 + 4 * 4 + 17 = 35
            // bytes, and it is rejected too, while Bob at 21 bytes is accepted in another test.
            game.ServerSays("SpawnPlayer u:9 i:7 f:60 f:62 f:1 s:ABCDEFGHIJKLMNOPQ");
            Assert.Single(NetworkPlayerManager.Instance.PlayerObjects);
            Assert.Contains("Received malformed spawn packet. 10", game.Logs);
            Assert.Contains("Received malformed spawn packet. 35", game.Logs);
        }
    }

    [Fact]
    public void HeldKeyMovesAtOnceSendsAtMostSixteenInputsASecondAndEndsNearTheServer()
    {
        using (Game game = Game.Connected())
        {
            PlayerObject own = game.Own;
            // One frame with D already moves the player east without waiting for the server, and z
            // is untouched.
            game.Frames(1, KeyCode.D);
            Assert.True(own.transform.position.x > 64);
            Assert.Equal(64, own.transform.position.z);

            Stopwatch clock = Stopwatch.StartNew();
            game.Frames(59, KeyCode.D);
            // The wall time D was held, measured here, bounds both the input count and the
            // distance.
            double held = clock.Elapsed.TotalSeconds;
            // Idle frames let the last inputs and the server's replies arrive before the logs are
            // read.
            game.Frames(20);
            string[] inputs = game.Printed("received MovePlayer");
            // At most 16 inputs for each second held, plus two of slack, and at least 8.
            Assert.InRange(inputs.Length, 8, (int)(held * 16) + 2);
            Assert.All(inputs, l => Assert.Equal(1, Game.Value(l, "headingX")));

            float serverX = Game.Value(game.Printed("sent MovePlayer").Last(), "x");
            // The client may be ahead of the server's last reported x by up to 0.8, but never
            // behind it.
            Assert.InRange(own.transform.position.x - serverX, 0, 0.8f);
            // Bounds the server's x at 4.5 units per second held, allowing 0.25 s less or 0.1 s
            // more; for example, held = 1 s gives 67.375 to 68.95.
            Assert.InRange(serverX, 64 + 4.5 * (held - 0.25), 64 + 4.5 * (held + 0.1));
        }
    }

    [Fact]
    public void OtherPlayersSnapOrWalkToServerPositions()
    {
        using (Game game = Game.Connected())
        {
            game.ServerSays("SpawnPlayer u:9 i:7 f:60 f:60 f:0.5");
            Transform other = NetworkPlayerManager.Instance.PlayerObjects[7].transform;

            // b:0 places the player on the spot, which is visible right after ServerSays.
            game.ServerSays("MovePlayer i:7 l:0 f:62 f:60 b:0");
            Assert.Equal(new Vector3(62, 0, 60), other.position);

            // b:1 makes the player walk, and sending without waiting lets the test see it midway
            // after six frames.
            Assert.True(game.Server.Send("MovePlayer i:7 l:0 f:62 f:63 b:1"));
            game.Frames(6);
            Assert.InRange(other.position.z, 60.01f, 62.9f);
            game.Frames(60);
            Assert.Equal(new Vector3(62, 0, 63), other.position);
        }
    }

    [Fact]
    public void ClicksSendAbilitiesAtTheGroundPointWithCooldownAndNotInFreeCamera()
    {
        using (Game game = Game.Connected())
        {
            // The camera starts at the player and eases to its place behind it.
            game.MouseAt(960, 400);
            game.Frames(100);
            RaycastHit hit;
            // The ray through the click point has to hit ground within 50 units; this hit is the
            // point the first ability should target.
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(960, 400, 0)), out hit, 50f));

            game.Frames(1, KeyCode.Mouse0);
            game.Frames(1);
            // A second left click, two frames after the first.
            game.Frames(1, KeyCode.Mouse0);
            game.Frames(10);
            game.Frames(1, KeyCode.Mouse1);
            game.Frames(10);
            game.Frames(1, KeyCode.Alpha3);
            game.Frames(1, KeyCode.Space);
            game.Frames(10);
            game.Frames(1, KeyCode.Mouse0);
            game.Frames(6);

            string[] used = game.Printed("received UsePlayerAbility");
            // Only three of the six presses reach the server, carrying actions 1, 0 and 2 in that
            // order.
            Assert.Equal(new[] { 1f, 0f, 2f }, used.Select(l => Game.Value(l, "action")));
            Assert.Equal(hit.point.x, Game.Value(used[0], "x"), 2);
            Assert.Equal(hit.point.z, Game.Value(used[0], "z"), 2);
            // The point below screen centre lands at a z lower than the player's 64.
            Assert.True(hit.point.z < 64);
        }
    }
}
