/*
 * Runs a second copy of the player program, Player.dll with the Dama scene, as its own process. Do
 * writes command lines to it, and its output lines collect in a buffer under a lock. WaitFor
 * searches only past the end of its last match, so successive waits find successive occurrences.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>A second player: the player program in a process of its own, driven by typed lines.</summary>
sealed class OtherPlayer : IDisposable
{
    readonly Process process;
    readonly StringBuilder output = new StringBuilder();
    /// <summary>
    /// Offset in output just past the last text WaitFor found.
    /// </summary>
    int read;

    public OtherPlayer(string facebookUser = "")
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + " Dama")
        { RedirectStandardInput = true, RedirectStandardOutput = true };
        // A prefs file of its own keeps this player's saved login apart from the in-process
        // player's.
        start.Environment["UNITY_PREFS"] = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        // Copies the server address that Server set for this test process.
        start.Environment["GAME_SERVER"] = Environment.GetEnvironmentVariable("GAME_SERVER");
        start.Environment["FACEBOOK_USER"] = facebookUser;
        process = Process.Start(start);
        // Output events arrive on another thread, so appends and reads share the lock on output.
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
    }

    public void Do(params string[] lines)
    {
        foreach (var line in lines) process.StandardInput.WriteLine(line);
        // Flushing hands the lines to the child at once, without waiting for the buffer to fill.
        process.StandardInput.Flush();
    }

    /// <summary>Waits until the output since the last wait holds the text.</summary>
    public bool WaitFor(string text, float seconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            lock (output)
            {
                // Starting at read means a text matched before cannot satisfy the next wait. For
                // example, two waits for the same turn change need two occurrences.
                int at = output.ToString().IndexOf(text, read, StringComparison.Ordinal);
                if (at >= 0) { read = at + text.Length; return true; }
            }
            Thread.Sleep(50);
        }
        return false;
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
    }
}
