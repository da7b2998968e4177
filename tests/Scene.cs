using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Starts a scene as the player does, on fresh prefs, and runs its frames at once.</summary>
static class Scene
{
    public static void Start(string name, float seconds = 1, bool keepPrefs = false)
    {
        if (!keepPrefs) Environment.SetEnvironmentVariable("UNITY_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        Engine.Reset();
        Engine.onLog = null;
        Engine.onLoadScene = Scenes.Load;
        Scenes.Load(name);
        Player.Run(seconds);
    }

    /// <summary>Runs frames in real time until the condition holds (false after the seconds given).</summary>
    public static bool Until(Func<bool> condition, float seconds = 10)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Player.Run(Player.FrameTime);
            System.Threading.Thread.Sleep(10);
        }
        return true;
    }

    public static bool Shows(string text) => Player.Screen().Contains(text);

    public static bool Logged(string text) { lock (Engine.log) return Engine.log.Any(l => l.Contains(text)); }
}
