/*
 * Checks that the player loop paces frames to the target frame rate set through Settings, and that
 * MessageHandler quits when no client is set.
 */
using System.Diagnostics;
using UnityEngine;
using Xunit;

public class SceneTests
{
    [Fact]
    public void TheLoopRunsAtTheFrameRateThatSettingsApplies()
    {
        using (Game game = new Game(withServer: false))
        {
            ExampleScene.Build();
            game.Frames(2);
            Assert.Equal(60, Application.targetFrameRate);
            Stopwatch clock = Stopwatch.StartNew();
            game.Frames(30);
            // 30 frames at 60 fps should take about 0.5 s.
            Assert.InRange(clock.Elapsed.TotalSeconds, 0.45, 0.65);

            Settings.Instance.TargetFramerate = 30;
            // One frame lets the new rate take effect; after that, 15 frames at 30 fps again take
            // about 0.5 s.
            game.Frames(1);
            clock.Restart();
            game.Frames(15);
            Assert.InRange(clock.Elapsed.TotalSeconds, 0.45, 0.65);
        }
    }

    [Fact]
    public void MessageHandlerQuitsWhenTheSceneHasNoClient()
    {
        using (Game game = new Game(withServer: false))
        {
            PlayerLoop.NewScene();
            // A MessageHandler on its own, with no client assigned, logs an error naming
            // EnemySpawner and asks to quit on its first frame.
            new GameObject("Messages").AddComponent<MessageHandler>();
            PlayerLoop.LoadScene();
            PlayerLoop.RunFrame();

            Assert.Contains("Client unassigned in EnemySpawner.", game.Logs);
            Assert.True(Application.QuitRequested);
        }
    }
}
