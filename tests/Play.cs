// Shared by the job tests: a fresh world, PlayerPrefs in a temporary file, the host's commands stepping
// frames directly, and what the game printed.
using System;
using System.IO;
using System.Linq;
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
        Console.SetOut(Out);
        Engine.Reset();
    }

    public void Dispose() => Console.SetOut(console);

    protected void Start(string scene, params string[] firstPrefs)
    {
        foreach (string p in firstPrefs) PlayerPrefs.SetInt(p.Split('=')[0], int.Parse(p.Split('=')[1]));
        Commands.Load(scene);
    }

    protected void Do(params string[] lines) { foreach (string l in lines) Commands.Run(l); }
    protected static GameObject Obj(string name) => Engine.Named(name);
    protected static T Get<T>(string name) => Engine.Named(name).GetComponent<T>();
    protected static string Show(string name) => Commands.Show(Engine.Named(name));
    protected static int Int(string key) => PlayerPrefs.GetInt(key, -99);
    protected string Printed => Out.ToString();
}
