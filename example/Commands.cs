// The typed commands of the start (see README): each turns into input, frames, or one line of output.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns typed command lines into simulated input, engine frames or one line of console output for
/// a scene built ahead of time. Run splits a line, looks up the named scene object, then dispatches
/// on the first word. Commands whose effect must be observed (key, tap, click, wait) step the
/// engine through Frame. Frame shares its static pacing state with every caller, so the real-time
/// deadline carries over from one command to the next. Load has to run before the first Run, so
/// that objects exist for lookup and Camera.main is set.
/// </summary>
public static class Commands
{
    // Paced: frames follow the wall clock at GAME_SPEED game seconds per real second.
    public static bool Pace;
    /// <summary>
    /// Falls back to 1 when GAME_SPEED is missing, not a number, zero or negative, so the division
    /// in Frame stays positive and finite; GAME_SPEED=2 gives 0.01 real seconds per frame.
    /// </summary>
    static readonly float speed = float.TryParse(Environment.GetEnvironmentVariable("GAME_SPEED"), NumberStyles.Float, CultureInfo.InvariantCulture, out float s) && s > 0 ? s : 1;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Real-clock second, on the stopwatch, before which the current paced frame must not finish.
    /// </summary>
    static double due;

    /// <summary>
    /// Invariant culture, so "0.5" parses the same in every locale; bad or missing text throws, and
    /// Run does not catch it.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Frame()
    {
        Engine.Step();
        if (!Pace) return;
        // Each frame is budgeted 0.02 game seconds. The Max keeps the deadline at most 0.1 s
        // behind the clock, so a stall is made up by a few unslept frames rather than an unbounded
        // burst. Example at speed 1: due 5.00 and clock 7.00 give due = 6.90 + 0.02 = 6.92, which
        // is already past, so there is no sleep.
        due = Math.Max(due, clock.Elapsed.TotalSeconds - 0.1) + 0.02 / speed;
        double wait = due - clock.Elapsed.TotalSeconds;
        if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
    }

    // Loads a scene and runs its first frame, so every Start has run before the first command.
    public static void Load(string scene)
    {
        Engine.LoadScene(scene);
        Frame();
    }

    static Vector3 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    // Returns false when the host should end.
    public static bool Run(string line)
    {
        // The count of 3 keeps everything after the second word in w[2], spaces included: "tilt 0
        // 1 -1" gives ["tilt", "0", "1 -1"]. A blank line gives no parts, and the host keeps
        // running.
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        // show, tap and click take the rest of the line as the name, which may hold spaces.
        string name = w.Length < 2 ? null : w[0] == "show" || w[0] == "tap" || w[0] == "click" ? line.Trim().Substring(w[0].Length).Trim() : w[1];
        // Null when there is no second word or no object carries that name; only the commands that
        // use named check for this.
        GameObject named = name == null ? null : Engine.Named(name);
        switch (w[0])
        {
            case "quit": return false;
            case "wait":
                // The 1e-4 slack stops float rounding in Time.time from adding one extra frame. A
                // quit request ends the wait early.
                float end = Time.time + F(w[1]);
                while (Time.time < end - 1e-4f && !Engine.QuitRequested) Frame();
                break;
            case "key":
                // Parsing ignores case, and an unknown key name throws. The one frame after Press
                // lets scripts see the key.
                Input.Press(Enum.Parse<KeyCode>(w[1], true));
                Frame();
                break;
            case "tap":
                if (named == null || !named.activeInHierarchy) { Console.WriteLine("[tap] no active " + name); break; }
                // The touch is held for exactly one frame. It is then released without a further
                // frame, so scripts see the release on the next stepped frame.
                Input.Touch(Screen(named.transform.position));
                Frame();
                Input.Release();
                break;
            case "touch":
                // Only the first token of the rest of the line is used as y, with z fixed at 0.
                // The touch stays down until release, and no frame runs here.
                Input.Touch(Screen(new Vector3(F(w[1]), F(w[2].Split(' ')[0]), 0)));
                break;
            case "release": Input.Release(); break;
            case "click":
                Button b = named?.GetComponent<Button>();
                // These are the same conditions a real click needs. A listener exception is
                // printed as an ERROR line rather than ending the host.
                if (b == null || !named.activeInHierarchy || !b.interactable) { Console.WriteLine("[click] " + name + " is not an active button"); break; }
                try { b.onClick.Invoke(); } catch (Exception e) { Console.WriteLine("ERROR " + e.Message); }
                Frame();
                break;
            // The name must be one word. All text after it becomes the field's text, and the field
            // is cleared when nothing follows.
            case "type": named.GetComponent<InputField>().text = w.Length > 2 ? w[2] : ""; break;
            case "slide": named.GetComponent<Slider>().value = F(w[2]); break;
            case "axis": CnInputManager.SetAxis(F(w[1]), F(w[2])); break;
            case "tilt":
                string[] v = w[2].Split(' ');
                Input.acceleration = new Vector3(F(w[1]), F(v[0]), F(v[1]));
                break;
            case "show": Console.WriteLine(named == null ? name + " not found" : Show(named)); break;
            case "prefs": foreach (string p in PlayerPrefs.All()) Console.WriteLine(p); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    public static string Show(GameObject g)
    {
        string s = $"{g.name} active={g.activeInHierarchy} pos={g.transform.position}";
        // Only the first component found is reported: Text, then InputField, then Slider.
        string text = g.GetComponent<Text>()?.text ?? g.GetComponent<InputField>()?.text ?? g.GetComponent<Slider>()?.value.ToString(CultureInfo.InvariantCulture);
        if (text != null) s += $" text=\"{text.Replace("\n", "\\n")}\"";
        SpriteRenderer sr = g.GetComponent<SpriteRenderer>();
        Graphic gr = g.GetComponent<Graphic>();
        // A SpriteRenderer wins over a UI Graphic. Only an Image adds a sprite name.
        if (sr != null) s += $" color={sr.color} sprite={sr.sprite?.name ?? "none"}";
        else if (gr != null) s += $" color={gr.color}" + (gr is Image im ? $" sprite={im.sprite?.name ?? "none"}" : "");
        Camera cam = g.GetComponent<Camera>();
        // Lists only enabled image effects, so effects added disabled do not appear until a script
        // turns them on.
        if (cam != null) s += $" color={cam.backgroundColor} clear={cam.clearFlags} effects=[" +
            string.Join(",", g.GetComponents<Behaviour>().Where(b => b.enabled && b.GetType().Namespace == "UnityStandardAssets.ImageEffects").Select(b => b.GetType().Name)) + "]";
        AudioSource au = g.GetComponent<AudioSource>();
        if (au != null) s += $" volume={au.volume:0.00} pitch={au.pitch:0.00}";
        Animator a = g.GetComponent<Animator>();
        if (a != null) s += " bools={" + string.Join(",", a.bools.Select(kv => kv.Key + "=" + kv.Value)) + "} triggers=[" + string.Join(",", a.triggers) + "]";
        return s;
    }
}
