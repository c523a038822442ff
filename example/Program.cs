// Unity's part of the example, not the game: builds the scene, then runs the player loop with the
// keyboard and mouse read from standard input, one line each:
//   <frames> [held keys or buttons...] [mouse=X,Y] [scroll=V]
// e.g. "30 W D" or "1 Mouse0 mouse=960,400". Keys and buttons are KeyCode names (W, Space, Alpha3,
// Mouse0 for the left button, Mouse1 for the right); the mouse stays where it was last put. The
// program ends when input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        ExampleScene.Build();

        Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !int.TryParse(words[0], out int frames))
            {
                Console.WriteLine("Expected: <frames> [held keys or buttons...] [mouse=X,Y] [scroll=V]");
                continue;
            }

            List<KeyCode> held = new List<KeyCode>();
            float scroll = 0;
            for (int i = 1; i < words.Length; i++)
            {
                if (words[i].StartsWith("mouse="))
                {
                    string[] xy = words[i].Substring(6).Split(',');
                    mouse = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                }
                else if (words[i].StartsWith("scroll="))
                {
                    scroll = float.Parse(words[i].Substring(7), CultureInfo.InvariantCulture);
                }
                else if (Enum.TryParse(words[i], true, out KeyCode key))
                {
                    held.Add(key);
                }
                else
                {
                    Console.WriteLine("Unknown key " + words[i]);
                }
            }

            for (int i = 0; i < frames && !Application.QuitRequested; i++)
            {
                Input.SetState(held, mouse, scroll);
                PlayerLoop.RunFrame();
            }
        }

        // Ending the scene destroys its objects, which closes the connection.
        PlayerLoop.NewScene();
    }
}
