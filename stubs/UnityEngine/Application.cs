// Stand-in for Unity's Application, SceneManager, PlayerPrefs (kept in a file) and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Fixed to true in this stub, whereas Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string bundleIdentifier => "com.example.horde";
        public static string loadedLevelName => Engine.LoadedScene;
        public static int loadedLevel => Engine.SceneOrder.FindIndex(s => s == Engine.LoadedScene);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => LoadLevel(Engine.SceneOrder[index]);
        /// <summary>
        /// Only prints the URL, whereas Unity opens it with the system.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
        /// <summary>
        /// Only prints and sets QuitRequested for the host, whereas Unity's Quit shuts the player
        /// down.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("[quit]");
            Engine.QuitRequested = true;
        }
    }

    // Kept in the file named by the setting PLAYERPREFS, written on each Set.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p != ""
            ? p : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "prefs");

        public static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 3))
                values[f[0]] = f[1] == "i" ? int.Parse(f[2]) : f[1] == "f" ? float.Parse(f[2], CultureInfo.InvariantCulture)
                    : (object)f[2].Replace("\\n", "\n").Replace("\\t", "\t");
        }

        static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            // Unity writes PlayerPrefs to disk only on Save or on quitting, not on each Set.
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" +
                Convert.ToString(kv.Value, CultureInfo.InvariantCulture).Replace("\t", "\\t").Replace("\n", "\\n")));
        }

        static T Get<T>(string key, T fallback) => Values.TryGetValue(key, out object v) && v is T t ? t : fallback;

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        // For the host's `prefs` command: every key as KEY=VALUE, sorted.
        public static IEnumerable<string> All() => Values.OrderBy(kv => kv.Key, StringComparer.Ordinal)
            .Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
    }

    // A real HTTP GET in the background; the setting WWW_HOST replaces the scheme and host of every URL.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text, error;
        public bool isDone;

        public WWW(string url)
        {
            string host = Environment.GetEnvironmentVariable("WWW_HOST");
            if (!string.IsNullOrEmpty(host)) url = host.TrimEnd('/') + new Uri(url).PathAndQuery;
            Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage r = await client.GetAsync(url);
                    if (r.IsSuccessStatusCode) text = await r.Content.ReadAsStringAsync();
                    else error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                isDone = true;
            });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // isLoaded is false while the scene is being unloaded.
    public struct Scene
    {
        public bool isLoaded;
    }

    public static class SceneManager
    {
        // Loads at the end of the frame; names match case-insensitively.
        public static void LoadScene(string name) => Engine.PendingScene = name;
    }
}
