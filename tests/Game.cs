using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A player started in this process on a fresh data folder and a copy of the backend, with every
/// static of the engine, the stand-ins and the game as it was before the first test.
/// </summary>
public class Game
{
    static Dictionary<FieldInfo, object> statics;
    public readonly string Data, Backend;
    public Player Player;
    readonly StringWriter output = new StringWriter();

    public Game(Dictionary<string, string> prefs = null, bool home = true)
    {
        Reset();
        string root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Data = Path.Combine(root, "data");
        Backend = Path.Combine(root, "backend");
        Copy(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "backend"), Backend);
        Directory.CreateDirectory(Data);
        var all = new Dictionary<string, string>();
        if (home) { all["Intro"] = "0"; all["DailyGiftDate"] = DateTime.Now.ToString("yyyy-MM-dd"); }
        foreach (var p in prefs ?? new Dictionary<string, string>()) all[p.Key] = p.Value;
        File.WriteAllLines(Path.Combine(Data, "prefs.txt"), all.Select(p => p.Key + "\t" + p.Value));
    }

    /// <summary>Starts the player (more options may follow) and runs the first second.</summary>
    public Game Start(params string[] options)
    {
        Player = new Player(new[] { "--data", Data, "--backend", Backend }.Concat(options).ToArray(), output);
        Do("wait 1");
        return this;
    }

    /// <summary>Runs commands, one a line, and answers what they printed.</summary>
    public string Do(string commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var line in commands.Split('\n')) Player.Do(line);
        return output.ToString().Substring(from);
    }

    /// <summary>Presses the button at or under the object whose wired call is method, as the player's `click #id METHOD [ARG]`.</summary>
    public string Click(GameObject target, string method, object arg = null) =>
        Do("click #" + target.GetInstanceID() + " " + method + (arg == null ? "" : " " + arg));

    /// <summary>Starts again on the same data folder and backend, as a new run of the program.</summary>
    public Game Restart()
    {
        Reset();
        return Start();
    }

    public static GameObject Row(string song) => SongList.instance.items[song];

    /// <summary>Serves the backend's songs over http on this machine, each file after its delay in ms; answers the address.</summary>
    public string SlowSongServer(Dictionary<string, int> delays)
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string address = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(address);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(async () =>
                {
                    string name = context.Request.Url.AbsolutePath.Trim('/');
                    await Task.Delay(delays.GetValueOrDefault(name));
                    string file = Path.Combine(Backend, "songs", name);
                    if (File.Exists(file)) context.Response.OutputStream.Write(File.ReadAllBytes(file));
                    else context.Response.StatusCode = 404;
                    context.Response.Close();
                });
            }
        });
        return address;
    }

    /// <summary>Runs frames in real time until done (10 s at most), as answers from a server take it.</summary>
    public void Until(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Do("frames 1");
            Thread.Sleep(10);
        }
    }

    public string Output => output.ToString();
    public string Pref(string key) => PlayerPrefs.GetString(key, null);
    public int IntPref(string key) => PlayerPrefs.GetInt(key, 0);

    public static T Find<T>(string path) where T : Component => GameObject.Find(path)?.GetComponent<T>();
    public static string Text(string path) => Find<UnityEngine.UI.Text>(path)?.text;
    public static bool Active(string path) => GameObject.Find(path) != null;

    static void Copy(string from, string to)
    {
        foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            File.Copy(file, file.Replace(from, to));
    }

    static IEnumerable<FieldInfo> StaticFields() =>
        new[] { typeof(Engine).Assembly, typeof(CoreData).Assembly, typeof(Player).Assembly }
            .SelectMany(a => a.GetTypes())
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsInitOnly && !f.IsLiteral);

    static object Fresh(object value) =>
        value is ICollection && value.GetType().IsGenericType ? Activator.CreateInstance(value.GetType(), value) : value;

    static void Reset()
    {
        statics ??= StaticFields().ToDictionary(f => f, f => Fresh(f.GetValue(null)));
        foreach (var s in statics) s.Key.SetValue(null, Fresh(s.Value));
    }
}
