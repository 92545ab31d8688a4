using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. Loads level 0 and runs it frame by frame on typed commands, one a
/// line: "KEYS [FRAMES]" holds keys (left, right, up, down, dash, joined with +), "wait [FRAMES]"
/// holds none, "click NAME" presses an active button. Each command ends with a line of state.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Levels.Register();
        Host.Load(0);
        string line;
        while (!Host.Quitted && (line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "click" && words.Length == 2)
            {
                var button = GameObject.Find(words[1])?.GetComponent<Button>();
                if (button == null) { Console.WriteLine("no active button " + words[1]); continue; }
                try { button.onClick.Invoke(); }
                catch (Exception e) { Debug.LogError(e.Message); }
                Host.Step();
            }
            else
            {
                var keys = new List<KeyCode>();
                int frames = 1;
                if (words.Length > 2 || words.Length == 2 && !int.TryParse(words[1], out frames) || frames < 1
                    || words[0] != "wait" && !words[0].Split('+').All(k => Key(k, keys)))
                {
                    Console.WriteLine("unknown command: " + line + " (try: right 40, up, dash+up 2, wait 50, click Save)");
                    continue;
                }
                Host.Held.Clear();
                Host.Held.UnionWith(keys);
                Host.Step(frames);
                Host.Held.Clear();
            }
            Console.WriteLine(Status());
        }
    }

    static bool Key(string name, List<KeyCode> keys)
    {
        var c = Controls.c;
        var key = name switch { "left" => c.left, "right" => c.right, "up" => c.up, "down" => c.down, "dash" => c.dash, _ => KeyCode.None };
        keys.Add(key);
        return key != KeyCode.None;
    }

    static string Status()
    {
        var hero = Player.player;
        var songs = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => $"{s.clip.name} {s.volume:0.00}");
        string line = $"frame {Host.Frame} level {SceneManager.GetActiveScene().buildIndex} hero {(Vector2)hero.tr.position} vel {hero.rb.velocity}"
            + $" | playing: {string.Join(", ", songs)} | sounds: {string.Join(", ", Host.Sounds)}";
        Host.Sounds.Clear();
        return line;
    }
}
