using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Starts a scene as the player does, on fresh prefs, and runs its frames at once.</summary>
static class Scene
{
    public static void Start(string name, float seconds = 1)
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        Engine.Reset();
        Engine.onLog = null;
        Engine.onLoadScene = Scenes.Load;
        Scenes.Load(name);
        Player.Run(seconds);
    }

    public static bool Logged(string text) { lock (Engine.log) return Engine.log.Any(l => l.Contains(text)); }
}
