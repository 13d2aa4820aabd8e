// The start: it does the engine's part (scenes, prefabs, frames) and takes typed commands.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    readonly TextWriter output;
    /// <summary>
    /// Name of the last scene reported; it starts null, so the first SceneChange call always prints
    /// a scene line.
    /// </summary>
    string scene;

    public static int Main(string[] args)
    {
        var player = new Player(args, Console.Out);
        string line;
        // Reads until end of input or until Do returns false for "quit"; either way Main exits
        // with 0.
        while ((line = Console.ReadLine()) != null)
            if (!player.Do(line)) break;
        return 0;
    }

    /// <summary>Options: --backend DIR, --songs ADDRESS, --data DIR, --android.</summary>
    public Player(string[] args, TextWriter output)
    {
        this.output = output;
        // The engine gets the same writer, so its output and the command replies interleave in one
        // stream.
        Engine.Out = output;
        string backend = Option(args, "--backend") ?? FindBackend();
        // Set before the songs default, because that default is built from Backend.Dir.
        StandIn.Backend.Dir = Path.GetFullPath(backend);
        string songs = Option(args, "--songs") ?? Path.Combine(StandIn.Backend.Dir, "songs");
        // A bare path becomes a file URI ending in a slash; for example, a relative "songs" turns
        // into the absolute file URI of that folder plus "/". A value that already has a scheme is
        // kept and only gains a trailing slash when it is passed to Register.
        if (!songs.Contains("://")) songs = new Uri(Path.GetFullPath(songs) + "/").AbsoluteUri;
        Application.persistentDataPath = Path.GetFullPath(Option(args, "--data") ?? "data");
        if (args.Contains("--android")) Application.platform = RuntimePlatform.Android;
        Scenes.Register(songs.EndsWith("/") ? songs : songs + "/");
        // The Loading scene is loaded during construction, so the SceneChange call that follows
        // reports it before any command runs.
        Engine.Run(() => Engine.LoadNow("Loading"));
        SceneChange();
    }

    static string Option(string[] args, string name)
    {
        int i = Array.IndexOf(args, name);
        // Returns null when the flag is absent or is the last argument, which lets the caller's
        // default apply.
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
    }

    static string FindBackend()
    {
        // Walks up from the working directory first, then from the app's base directory, and
        // returns the first ancestor that holds stubs/backend; if none does, the relative
        // "backend" is used.
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "backend"))) return Path.Combine(dir.FullName, "stubs", "backend");
        return "backend";
    }

    /// <summary>Runs one typed command; false once the player should end.</summary>
    public bool Do(string line)
    {
        // Splits into at most three parts: the command, its first argument, and the untouched
        // rest, which click reads as "METHOD ARG".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        switch (parts[0])
        {
            case "frames": Frames(int.Parse(parts[1])); break;
            // Converts seconds to whole frames by rounding; for example, with a frame time of
            // 0.02, "wait 0.5" steps 25 frames.
            case "wait": Frames((int)Math.Round(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) / Engine.FrameTime)); break;
            // Rejoins the arguments, so a path containing a space still reaches Target whole.
            case "show": Show(parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null); break;
            case "click": Engine.Run(() => Click(parts[1], parts.Length > 2 ? parts[2] : null)); break;
            case "touch": Input.Touch(float.Parse(parts[1]), float.Parse(parts[2])); output.WriteLine("touch: " + parts[1] + " " + parts[2]); break;
            case "release": Input.Release(); output.WriteLine("release"); break;
            case "pause": Engine.Run(() => Engine.SendToAll("OnApplicationPause", true)); output.WriteLine("paused"); break;
            case "resume": Engine.Run(() => Engine.SendToAll("OnApplicationPause", false)); output.WriteLine("resumed"); break;
            case "prefs": foreach (var p in PlayerPrefs.All.OrderBy(p => p.Key)) output.WriteLine("pref: " + p.Key + " = " + p.Value); break;
            case "quit": output.WriteLine("quit"); return false;
            default: output.WriteLine("unknown command: " + parts[0]); break;
        }
        // Reports a scene switch caused by any command, including commands that ran no frames.
        SceneChange();
        return true;
    }

    void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Step();
            // Checked after every frame, so a scene switch is reported at the frame it happened
            // rather than once after the whole batch.
            SceneChange();
        }
    }

    /// <summary>
    /// "#" followed by a number selects an active object by the instance ID that Show prints; any
    /// other text goes to GameObject.Find. Both give null when nothing matches.
    /// </summary>
    public static GameObject Target(string target) => target.StartsWith("#")
        ? Engine.ActiveObjects().FirstOrDefault(g => g.GetInstanceID().ToString() == target.Substring(1))
        : GameObject.Find(target);

    /// <summary>Presses TARGET's own button, or the one at or under it whose wired call is METHOD (with ARG).</summary>
    void Click(string target, string rest)
    {
        var go = Target(target);
        if (go == null) { output.WriteLine("click: no object " + target); return; }
        var words = rest?.Split(' ', 2);
        string method = words?[0], arg = words?.Length > 1 ? words[1] : null;
        // Without METHOD the target itself must carry the Button. With METHOD, the press goes to
        // the first Button among Engine.ActiveObjects(go) whose call matches, and whose argument
        // matches as well when ARG is given.
        var button = method == null ? go.GetComponent<Button>()
            : Engine.ActiveObjects(go).Select(g => g.GetComponent<Button>())
                .FirstOrDefault(b => b != null && b.call == method && (arg == null || b.argument == arg));
        if (button == null)
        {
            output.WriteLine(method == null ? "click: " + go.name + " is no button" : "click: no button under " + go.name + " calls " + rest);
            return;
        }
        // Echoes the pressed button and its wired call, so the log shows which handler ran.
        output.WriteLine("click: " + button.name + (button.call == null ? "" : " " + button.call + (button.argument == null ? "" : " " + button.argument)));
        button.Press();
    }

    void SceneChange()
    {
        string now = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (now != scene) output.WriteLine("scene: " + now);
        scene = now;
    }

    /// <summary>
    /// Counts ancestors recursively: a root object has depth 0 and its child has depth 1.
    /// </summary>
    static int Depth(Transform t) => t.parent == null ? 0 : Depth(t.parent) + 1;

    void Show(string path)
    {
        var root = path == null ? null : Target(path);
        if (path != null && root == null) { output.WriteLine("show: no object " + path); return; }
        foreach (var go in Engine.ActiveObjects(root))
        {
            // Indentation is relative to the chosen root; for example, a root at depth 2 and an
            // object at depth 4 give depth 2, which is four spaces.
            int depth = Depth(go.transform) - (root == null ? 0 : Depth(root.transform));
            string line = new string(' ', depth * 2) + "#" + go.GetInstanceID() + " " + go.name;
            var text = go.GetComponent<Text>();
            // Newlines are escaped so each object stays on one output line.
            if (text != null && text.text != "") line += " \"" + text.text.Replace("\n", "\\n") + "\"";
            var image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) line += " [" + image.sprite.name + "]";
            output.WriteLine(line);
        }
    }
}
