// Shared by the tests: a fresh world, PlayerPrefs in a temporary file, the host's commands stepping
// frames directly, what the game printed, and the remote config served on loopback.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
    static readonly TextWriter console = Console.Out;
    protected readonly StringWriter Out = new StringWriter();

    static Play() { Scenes.RegisterAll(); }

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid()));
        Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:9");
        Environment.SetEnvironmentVariable("UTIME_URL", null);
        Console.SetOut(Out);
        Engine.Reset();
    }

    public void Dispose() => Console.SetOut(console);

    protected void Start(string scene, params string[] intPrefs)
    {
        foreach (string p in intPrefs) PlayerPrefs.SetInt(p.Split('=')[0], int.Parse(p.Split('=')[1]));
        Commands.Load(scene);
    }

    protected void Do(params string[] lines) { foreach (string l in lines) Commands.Run(l); }

    // Steps frames until done, for at most `seconds` of game time.
    protected static bool Until(Func<bool> done, float seconds = 60)
    {
        float end = Time.time + seconds;
        while (!done() && Time.time < end) Commands.Frame();
        return done();
    }

    // Steps frames a millisecond apart until an answer over HTTP has come, for at most ten seconds.
    protected static bool Answered(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10) { Commands.Frame(); Thread.Sleep(1); }
        return done();
    }

    protected bool Dies(float seconds = 60) => Until(() => Obj("Player") == null, seconds);
    protected static GameObject Obj(string name) => Engine.Named(name);
    protected static T Get<T>(string name) => Engine.Named(name).GetComponent<T>();
    protected static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    protected static int Int(string key) => PlayerPrefs.GetInt(key, -99);
    protected static GameObject Spawn(string prefab, float x, float y) => UnityEngine.Object.Instantiate(Engine.Prefabs[prefab], new Vector3(x, y, 0), Quaternion.identity);
    protected string Printed => Out.ToString();
    protected int Count(string printed) => Regex.Matches(Printed, Regex.Escape(printed)).Count;

    static string web;
    // The remote config (stubs/web) served by python3's http.server on a free loopback port.
    protected static string Web
    {
        get
        {
            if (web != null) return web;
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.csproj"))) dir = Path.GetDirectoryName(dir);
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory {Path.Combine(dir, "stubs", "web")}")
                { RedirectStandardError = true, RedirectStandardOutput = true });
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            for (int i = 0; i < 100; i++)
                try { new TcpClient("127.0.0.1", port).Dispose(); break; } catch (SocketException) { Thread.Sleep(100); }
            return web = "http://127.0.0.1:" + port;
        }
    }
}
