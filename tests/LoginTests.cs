/*
 * Covers the login flow with the Game harness: default settings written on a first start, logging
 * in with a randomized name, giving up when no server answers, and the ping and fps labels.
 * Settings files live in the Game's temporary folder, so each test starts from only what it writes
 * there.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    [Fact]
    public void FirstStartWritesDefaultSettings()
    {
        using (Game game = new Game(withServer: false))
        {
            ExampleScene.Build();
            // With no Settings files written, one frame is enough for the defaults to be created.
            PlayerLoop.RunFrame();

            ConfigSettings config = game.Read<ConfigSettings>("Config.xml");
            Assert.Equal("127.0.0.1", config.Address);
            Assert.Equal(4296, config.Port);
            Assert.False(game.Read<UserSettings>("UserSettings.xml").RandomizeName);
        }
    }

    [Fact]
    public void LoginConnectsWithARandomNameSavesItAndEnablesTheCamera()
    {
        using (Game game = new Game())
        {
            // Overwrites the UserSettings the Game wrote and asks for a random name in place of
            // Nobody.
            game.Write("UserSettings.xml", new UserSettings { CharacterName = "Nobody", RandomizeName = true });
            ExampleScene.Build();
            PlayerLoop.RunFrame();
            // The camera stays off until the connection is made.
            Assert.False(CameraOrbit.Instance.enabled);

            Assert.True(game.RunUntil(() => game.Logs.Contains("Connected."), 5));
            Assert.True(CameraOrbit.Instance.enabled);
            // Reads the private static list of names by reflection, to check that the chosen name
            // came from it.
            string[] names = (string[])typeof(LoginManager).GetField("names", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string name = LoginManager.Instance.DisplayName;
            Assert.Contains(name, names);
            UserSettings saved = game.Read<UserSettings>("UserSettings.xml");
            Assert.Equal(name, saved.CharacterName);
            // Logging in saves the chosen name and fills in LastLogin.
            Assert.False(string.IsNullOrEmpty(saved.LastLogin));
        }
    }

    [Fact]
    public void WithNothingListeningLoginGivesUpAndTheCameraStaysOff()
    {
        using (Game game = new Game(withServer: false))
        {
            // FreePort briefly opens and closes a listener to get a port that was free, so the
            // connection attempt should find nothing there.
            game.Write("Config.xml", new ConfigSettings { Address = "127.0.0.1", Port = (ushort)Game.FreePort() });
            ExampleScene.Build();

            Assert.True(game.RunUntil(() => game.Logs.Contains("Could not connect to server."), 6));
            Assert.False(CameraOrbit.Instance.enabled);
            Assert.DoesNotContain("Connected.", game.Logs);
        }
    }

    [Fact]
    public void PingTextShowsTheRoundTripAndFpsTextTheFrameCount()
    {
        using (Game game = Game.Connected())
        {
            Text[] texts = Object.FindObjectsOfType<Text>();
            Text ping = texts.Single(t => t.name == "Ping");
            Text fps = texts.Single(t => t.name == "FPS");

            // The ping label is a number followed by " ms", and the loop waits until it shows a
            // round trip above zero.
            Assert.True(game.RunUntil(() => ping.text != null && float.Parse(ping.text.Replace(" ms", "")) > 0, 4));
            Assert.EndsWith(" fps", fps.text);
            Assert.True(int.Parse(fps.text.Replace(" fps", "")) > 0);
            Assert.Contains(game.Printed("received ClientPing ping"), l => l.Length > 0);
        }
    }
}
