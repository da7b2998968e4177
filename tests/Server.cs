/*
 * Starts the node server once per test collection on a port derived from the process id and
 * publishes its address in GAME_SERVER. The constructor then polls /ping until the server answers.
 * The collection definition shares this fixture with every test in the "server" collection, and
 * disposing kills the node process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

/// <summary>The stand-in server, started once for the tests that talk to it, on a port of its own.</summary>
public sealed class Server : IDisposable
{
    readonly Process node;
    public readonly string Address;

    public Server()
    {
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        // Gives a port from 3100 to 3899. For example, process id 12345 gives 12345 % 800 = 345,
        // so port 3445.
        int port = 3100 + Environment.ProcessId % 800;
        var start = new ProcessStartInfo("node", Path.Combine(root, "stubs/server/server.js")) { RedirectStandardOutput = true };
        start.Environment["PORT"] = "" + port;
        start.Environment["BOT_WAIT"] = "3";
        start.Environment["VERSAO_MINIMA"] = "1";
        start.Environment["TEMPO_DESAFIO"] = "5";
        node = Process.Start(start);
        Address = "http://127.0.0.1:" + port;
        // Players started later in this process read this variable, and OtherPlayer copies it to
        // its child process.
        Environment.SetEnvironmentVariable("GAME_SERVER", Address);
        using var client = new HttpClient();
        // Tries up to 100 times, 100 ms apart. Any HTTP answer returns at once, while a failed
        // connection surfaces as AggregateException from Wait.
        for (int i = 0; i < 100; i++)
        {
            try { client.GetAsync("http://127.0.0.1:" + port + "/ping").Wait(); return; }
            catch (AggregateException) { Thread.Sleep(100); }
        }
    }

    public void Dispose() { node.Kill(); node.WaitForExit(); }
}

/// <summary>
/// Tests marked [Collection("server")] share one Server instance.
/// </summary>
[CollectionDefinition("server")]
public class ServerCollection : ICollectionFixture<Server> { }
