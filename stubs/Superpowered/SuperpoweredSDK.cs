// Stand-in for the Superpowered audio player: it decodes nothing; it keeps the loaded file, the
// play state and a position that runs with real time while playing, and names the device storage
// folder (backend/storage).
using System.IO;
using UnityEngine;

public class SuperpoweredSDK
{
    static SuperpoweredSDK sdk;
    public static SuperpoweredSDK instance => sdk ??= new SuperpoweredSDK();

    string file;
    bool playing;
    double position, since;

    double Now => Time.realtimeSinceStartup * 1000.0;

    public void LoadMusic(string path)
    {
        file = File.Exists(path) ? path : null;
        playing = false;
        position = 0;
        Debug.Log("superpowered: load " + path + (file == null ? " (missing)" : ""));
    }
    public bool IsReady() => file != null;
    public void UpdateMusicLength() { }
    public void SetVolume(float volume) { }
    public void SetPosition(double ms) { position = ms; since = Now; }
    public double GetPosition() => playing ? position + Now - since : position;
    public void SmoothPlay(float fadeSeconds)
    {
        if (playing) return;
        playing = true;
        since = Now;
        Debug.Log("superpowered: play " + Path.GetFileName(file) + " at " + (int)position + " ms");
    }
    public void Pause()
    {
        if (!playing) return;
        position = GetPosition();
        playing = false;
        Debug.Log("superpowered: pause at " + (int)position + " ms");
    }
    public string AndroidSdCardPath() => Path.GetFullPath(StandIn.Backend.Path("storage"));
}
