// The start: builds the GamePlay scene, runs about 60 frames a second, passes the keyboard to Input
// and draws the screen as text. F1, F2, ... click the active panel's buttons.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main()
    {
        GamePlay.Register();
        SceneManager.LoadScene("GamePlay");
        var pressed = new Dictionary<KeyCode, double>();
        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        Console.CursorVisible = false;
        Console.Write("\x1b[2J");
        while (!Engine.quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            while (Console.KeyAvailable)
            {
                ConsoleKey key = Console.ReadKey(true).Key;
                if (key >= ConsoleKey.F1 && key <= ConsoleKey.F12)
                {
                    GamePlay.current.Click(key - ConsoleKey.F1);
                    break;
                }
                if (Enum.TryParse(key == ConsoleKey.Spacebar ? "Space" : key.ToString(), out KeyCode code)) pressed[code] = now;
            }
            // A terminal tells only presses: a key is held while its presses keep coming.
            Engine.Frame((float)(now - last), pressed.Where(p => now - p.Value < 0.09).Select(p => p.Key).ToList());
            last = now;
            Console.Write("\x1b[H" + GamePlay.current.Draw().Replace("\n", "\x1b[K\n") + "\x1b[J");
            Thread.Sleep(16);
        }
        Console.Write("\x1b[2J\x1b[H");
        Console.CursorVisible = true;
    }
}
