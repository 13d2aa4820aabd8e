// Stand-in for Unity's value types, static services (Time, Application, Screen, Input, Debug,
// Random, PlayerPrefs, Resources, JsonUtility) and the plain components the scripts touch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        /// <summary>
        /// Equal within a fixed 1e-5 here, while Unity scales its tolerance with the size of the
        /// two values.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
        public static int Clamp(int v, int min, int max) => Math.Clamp(v, min, max);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        /// <summary>
        /// Each frame advances by Engine.FrameTime, so deltaTime is a fixed step and
        /// realtimeSinceStartup counts frames, not the wall clock as in Unity.
        /// </summary>
        internal static void NextFrame()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }
    public enum SystemLanguage { English, Vietnamese, Indonesian, Unknown }
    public enum VerticalWrapMode { Truncate, Overflow }

    public static class Application
    {
        public static string productName = "Music Ball";
        public static string identifier = "com.musicgame.ball";
        public static string version = "1.0.0";
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string persistentDataPath = "data";
        /// <summary>
        /// Prints the address instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Engine.Out.WriteLine("OpenURL: " + url);
        public static bool CanStreamedLevelBeLoaded(string scene) => Engine.scenes.ContainsKey(scene);
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class Input
    {
        static bool held;
        static int downFrame = -1;
        public static Vector3 mousePosition;
        /// <summary>
        /// Only button 0 is modelled: any other button always reads as up here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == downFrame;
        public static bool GetMouseButton(int button) => button == 0 && held;
        /// <summary>The player's touch: the button goes down in the next frame.</summary>
        public static void Touch(float x, float y) { mousePosition = new Vector3(x, y); held = true; downFrame = Time.frameCount + 1; }
        public static void Release() => held = false;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Out.WriteLine("log: " + message);
        public static void LogWarning(object message) => Engine.Out.WriteLine("warning: " + message);
        public static void LogError(object message) => Engine.Out.WriteLine("error: " + message);
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    /// <summary>Kept in a file under persistentDataPath, written on every change, so it lasts between runs.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string File => Path.Combine(Application.persistentDataPath, "prefs.txt");
        public static Dictionary<string, string> All
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (var line in System.IO.File.ReadAllLines(File))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                }
                return values;
            }
        }
        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, All.Select(p => p.Key + "\t" + p.Value));
        }
        public static int GetInt(string key, int defaultValue = 0) => All.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => All.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { All[key] = value.ToString(); Write(); }
        /// <summary>
        /// A newline in the value is stored as a space here, because each key is one line of the
        /// file; Unity keeps the string as given.
        /// </summary>
        public static void SetString(string key, string value) { All[key] = value.Replace("\n", " "); Write(); }
        public static void DeleteKey(string key) { if (All.Remove(key)) Write(); }
        /// <summary>
        /// Does nothing here, since every setter already writes the file; Unity writes its prefs to
        /// disk only here or on quit.
        /// </summary>
        public static void Save() { }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>The folder TextAssets are read from (src/Resources, copied beside the program).</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out var a)) return a as T;
            if (typeof(T) == typeof(TextAsset))
                foreach (var ext in new[] { ".csv", ".txt", ".json" })
                    if (System.IO.File.Exists(Path.Combine(Folder, path + ext)))
                        return new TextAsset { name = path, text = System.IO.File.ReadAllText(Path.Combine(Folder, path + ext)) } as T;
            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public class Texture2D : Object
    {
        [NonSerialized] Color[] pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * width + x + i];
            return r;
        }
        public void SetPixel(int x, int y, Color c) => pixels[y * width + x] = c;
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect, pivot and pixelsPerUnit are ignored here; Unity cuts and places the sprite by
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, name = texture.name };
        public static Sprite Named(string name) => new Sprite { name = name };
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    [Serializable]
    public class Gradient { }

    [Serializable]
    public class AnimationCurve
    {
        public float[] times = new float[0], values = new float[0];
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) =>
            new AnimationCurve { times = new[] { t0, t1 }, values = new[] { v0, v1 } };
        /// <summary>
        /// Interpolates straight between neighbouring keys here, where Unity curves along each
        /// key's tangents. Example: keys (0,0) and (2,10) give 5 at t = 1.
        /// </summary>
        public float Evaluate(float t)
        {
            if (times.Length == 0) return 0;
            if (t <= times[0]) return values[0];
            for (int i = 1; i < times.Length; i++)
                if (t <= times[i]) return values[i - 1] + (values[i] - values[i - 1]) * (t - times[i - 1]) / (times[i] - times[i - 1]);
            return values[values.Length - 1];
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }
    public class MeshRenderer : Renderer { }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Returns true without playing anything here, unlike Unity, which answers whether a clip
        /// could be played.
        /// </summary>
        public bool Play() => true;
        public void Stop() { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name) => new AudioClip { name = name };
    }

    /// <summary>Plays nothing: it prints what it is asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [NonSerialized] bool playing;
        public void Play() { playing = true; Engine.Out.WriteLine("audio: play " + clip?.name); }
        public void Stop() { if (playing) Engine.Out.WriteLine("audio: stop " + clip?.name); playing = false; }
        public void PlayOneShot(AudioClip sound) => Engine.Out.WriteLine("audio: " + sound?.name);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => (listeners ??= new List<UnityAction>()).Add(call);
        public void RemoveAllListeners() => listeners?.Clear();
        public void Invoke() { foreach (var l in (listeners ?? new List<UnityAction>()).ToList()) l(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static string active;
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            Engine.loads.Add(op);
            return op;
        }
        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
    }
}
