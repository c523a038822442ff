using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

/// <summary>
/// The example's scene with its Settings files in a temporary folder and, unless told otherwise,
/// the server stand-in on a free loopback port named in Config.xml.
/// </summary>
sealed class Game : IDisposable
{
    public readonly GameServer.Server Server;
    readonly StringWriter serverLog = new StringWriter();
    readonly List<string> logs = new List<string>();
    readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    Vector3 mouse = new Vector3(960, 540, 0);

    public Game(bool withServer = true)
    {
        Directory.CreateDirectory(Path.Combine(folder, "Settings"));
        Application.dataPath = Path.Combine(folder, "Data");
        Application.logMessageReceived += OnLog;
        if (withServer)
        {
            Server = new GameServer.Server(0, TextWriter.Synchronized(serverLog));
            Server.Start();
            Write("Config.xml", new ConfigSettings { Address = "127.0.0.1", Port = (ushort)Server.Port });
            Write("UserSettings.xml", new UserSettings { CharacterName = "Tester" });
        }
    }

    /// <summary>A game that has connected and holds its own player.</summary>
    public static Game Connected(Action beforeStart = null)
    {
        Game game = new Game();
        ExampleScene.Build();
        beforeStart?.Invoke();
        Assert.True(game.RunUntil(() => NetworkPlayerManager.Instance.PlayerObjects.Count == 1 && CameraOrbit.Instance.enabled, 6));
        return game;
    }

    public PlayerObject Own => NetworkPlayerManager.Instance.PlayerObjects.Values.Single(p => p.ClientControlled);

    /// <summary>The component of type T on a child of the given object.</summary>
    public static T ChildOf<T>(Component parent) where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Single(c => c.transform.parent == parent.transform);

    public string ServerLog { get { lock (serverLog) return serverLog.ToString(); } }

    public string[] Logs { get { lock (logs) return logs.ToArray(); } }

    /// <summary>Lines the server printed that start with the given words.</summary>
    public string[] Printed(string start) => ServerLog.Split('\n').Where(l => l.StartsWith(start)).ToArray();

    /// <summary>A value named in one of the server's printed lines, e.g. x=64.5.</summary>
    public static float Value(string line, string name) =>
        float.Parse(Regex.Match(line, "\\b" + name + "=(-?[0-9.E+-]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);

    public void Write<T>(string file, T settings)
    {
        using (Stream stream = File.Create(Path.Combine(folder, "Settings", file)))
        {
            new XmlSerializer(typeof(T)).Serialize(stream, settings);
        }
    }

    public T Read<T>(string file)
    {
        using (Stream stream = File.OpenRead(Path.Combine(folder, "Settings", file)))
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }

    /// <summary>Runs frames until the condition holds; false when the time runs out first.</summary>
    public bool RunUntil(Func<bool> done, float seconds = 3)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Frames(1);
        }
        return true;
    }

    /// <summary>Runs frames with the keys and buttons held and the mouse where it was last put.</summary>
    public void Frames(int count, params KeyCode[] held)
    {
        for (int i = 0; i < count; i++)
        {
            Input.SetState(held, mouse, 0);
            PlayerLoop.RunFrame();
        }
    }

    public void MouseAt(float x, float y) => mouse = new Vector3(x, y, 0);

    public void Scroll(float value)
    {
        Input.SetState(new KeyCode[0], mouse, value);
        PlayerLoop.RunFrame();
    }

    /// <summary>Sends a line as if typed on the server's console and waits until the game has read it.</summary>
    public void ServerSays(string line)
    {
        Assert.True(Server.Send(line));
        Frames(6);
    }

    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (logs) logs.Add(condition);
    }

    public void Dispose()
    {
        PlayerLoop.NewScene();
        Application.logMessageReceived -= OnLog;
        Server?.Stop();
        Directory.Delete(folder, true);
    }
}
