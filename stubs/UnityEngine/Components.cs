// Stand-in for Unity's time, input, screen, camera and the value-only components (sprites, animator,
// audio, light): they keep what the game sets and draw or play nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float timeScale = 1, fixedDeltaTime = 0.02f, deltaTime, time, unscaledTime;
        public static int frameCount;

        /// <summary>
        /// Every frame advances by exactly 0.02 s of unscaled time, times timeScale for scaled
        /// time, whereas Unity measures the real time between frames.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledTime += 0.02f;
            deltaTime = 0.02f * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1; fixedDeltaTime = 0.02f; deltaTime = time = unscaledTime = 0; frameCount = 0;
        }
    }

    public enum KeyCode { None, Space, Return, Escape, C, R, T, V, Mouse0 }

    // Keys, mouse button 0, mouse position and acceleration, all set by the host.
    public static partial class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown;
        public static Vector3 mousePosition;
        public static Vector3 acceleration = new Vector3(0, 0, -1);

        /// <summary>
        /// A pressed key counts as both held and just pressed only for the frame it is pressed in,
        /// since EndFrame clears it, whereas Unity's GetKey stays true for as long as the key is
        /// held.
        /// </summary>
        public static bool GetKey(KeyCode k) => k == KeyCode.Mouse0 ? mouseHeld : down.Contains(k);
        public static bool GetKeyDown(KeyCode k) => k == KeyCode.Mouse0 ? mouseDown : down.Contains(k);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static void Press(KeyCode k) => down.Add(k);
        public static void Touch(Vector3 screenPoint)
        {
            mousePosition = screenPoint;
            mouseDown |= !mouseHeld;
            mouseHeld = true;
        }
        public static void Release() => mouseHeld = false;

        internal static void EndFrame() { down.Clear(); mouseDown = false; }
        internal static void Reset() { EndFrame(); mouseHeld = false; mousePosition = Vector3.zero; acceleration = new Vector3(0, 0, -1); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 540 by 960 in this stub, whereas Unity reports the current window or display
        /// size.
        /// </summary>
        public const int width = 540, height = 960;
        public static int sleepTimeout;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// Always an unrotated orthographic mapping, whereas Unity uses the camera's own projection
        /// and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), Vector3.forward);

        internal bool Sees(Vector3 w, float margin)
        {
            Vector3 c = transform.position;
            return Mathf.Abs(w.x - c.x) <= HalfWidth + margin && Mathf.Abs(w.y - c.y) <= orthographicSize + margin;
        }
    }

    public partial class Renderer : Component
    {
        public bool enabled = true;
    }

    public partial class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;

        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                Vector3 s = transform.lossyScale;
                return enabled && gameObject.activeInHierarchy && cam != null && cam.Sees(transform.position, 0.5f * System.Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
            }
        }
    }

    public partial class Sprite : Object { }

    // Keeps its bools and the triggers set on it.
    public partial class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) { triggers.Remove(name); triggers.Add(name); }
    }

    public partial class AudioSource : Behaviour
    {
        float level = 1;
        // Unity keeps the volume within 0..1.
        public float volume { get => level; set => level = Mathf.Clamp01(value); }
        public float pitch = 1;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public static class AudioListener { public static float volume = 1; }

    public partial class Light : Behaviour
    {
        public float intensity = 1;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }
}
