using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in and the scripts keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's levels through the engine stand-in's host, as the start does.</summary>
static class Game
{
    public static void Start(int level = 0)
    {
        SceneMaster.spawnAt = 0;
        SceneMaster.doorPoint = 0;
        SceneMaster.lastInDoor = false;
        Host.Held.Clear();
        Host.Quitted = false;
        Application.dataPath = Directory.CreateTempSubdirectory().FullName;
        Levels.Register();
        Host.Load(level);
        Host.Step(5);
        Host.Sounds.Clear();
    }

    public static void Hold(int frames, params KeyCode[] keys)
    {
        Host.Held.Clear();
        Host.Held.UnionWith(keys);
        Host.Step(frames);
        Host.Held.Clear();
    }

    /// <summary>Runs toward x until the hero passes it, then lets go and waits until it stops.</summary>
    public static void WalkTo(float x)
    {
        var key = x > Hero.x ? Controls.c.right : Controls.c.left;
        for (int i = 0; i < 1000 && (key == Controls.c.right ? Hero.x < x : Hero.x > x); i++) Hold(1, key);
        Hold(30);
    }

    public static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Host.Step();
    }

    /// <summary>Runs the action and returns what the scripts printed meanwhile.</summary>
    public static string Log(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    public static Vector3 Hero => Player.player.tr.position;
    public static Vector2 Velocity => Player.player.rb.velocity;
    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static AudioSource Song(string name) => MusicMaster.MM.songs[MusicMaster.MM.GetSongIndex(name)].source;
}
