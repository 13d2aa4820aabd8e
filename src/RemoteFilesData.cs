/*
 * Loads the saved list of imported songs in Awake and the server's songlist.json in Start; IsReady
 * waits on both that list and RemoteCfg. For a server song, IsNewData sets currentFileStatus, and
 * PrepareRemoteData then downloads the song and its note file, with GetProgress and GetError to
 * poll. LoadCurrentNoteData reads the note times into noteData, which GameController takes at its
 * first frame. Imported songs are keyed by their full file path and read in place, while server
 * songs are kept under persistentDataPath/songs. The list's version stamps each download, so a
 * newer list marks older copies for update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Persistent access to the song server (serverUrl, set in the scene): its song list, the download
/// of a song and its note file, the imported songs and the note data of the current song.
/// </summary>
public class RemoteFilesData : MonoBehaviour {
    /// <summary>
    /// Shape of songlist.json for JsonUtility; the field names must match the file's keys.
    /// </summary>
    [Serializable]
    private class SongListData {
        public int version;
        public Item[] songs;
    }

    public static RemoteFilesData instance;

    public string serverUrl;

    /// <summary>
    /// Keyed by Item.path; a path repeated in the list keeps its last entry.
    /// </summary>
    public Dictionary<string, Item> songList = new Dictionary<string, Item>();

    /// <summary>
    /// Keyed by the file's full path; AddLocal makes each such song OPEN and names it after its
    /// file.
    /// </summary>
    public Dictionary<string, Item> localSongList = new Dictionary<string, Item>();

    public FILE_DATA_STATUS currentFileStatus = FILE_DATA_STATUS.READY;

    public List<float> noteData = new List<float>();

    private bool ready;
    private int version;
    private float progress;
    private string error;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Paths are stored joined by '|'; empty parts, as from an unset key, are skipped.
            foreach (string path in PlayerPrefs.GetString("LocalSongs", string.Empty).Split('|').Where(p => p.Length > 0)) {
                AddLocal(path);
            }
        } else {
            Destroy(gameObject);
        }
    }

    private void Start() {
        StartCoroutine(LoadSongList());
    }

    IEnumerator LoadSongList() {
        using (WWW www = new WWW(serverUrl + "songlist.json")) {
            yield return www;
            // On failure ready stays false, so IsReady stays false until a later LoadSongList
            // succeeds.
            if (www.error != null) {
                Debug.LogError("Song list: " + www.error);
                yield break;
            }
            SongListData data = JsonUtility.FromJson<SongListData>(www.text);
            version = data.version;
            // The list is cleared only after a successful parse, so a failed reload keeps the old
            // list.
            songList.Clear();
            foreach (Item song in data.songs) {
                songList[song.path] = song;
            }
            ready = true;
        }
    }

    public bool IsReady() {
        // Needs both the song list and Remote Config to be loaded, or EndLoad to have been called.
        return ready && RemoteCfg.instance.IsLoaded();
    }

    public void LoadSongWithContentTool() {
        StartCoroutine(LoadSongList());
    }

    public static string GetLanguageData() {
        return Resources.Load<TextAsset>("Localization").text;
    }

    public static string LocalPath(string song) {
        return Path.Combine(Application.persistentDataPath, "songs", song);
    }

    public bool IsLocalSong(string path) {
        return localSongList.ContainsKey(path);
    }

    void AddLocal(string path) {
        localSongList[path] = new Item {
            path = path, name = Util.FileNameToTitle(Path.GetFileName(path)), type = SONGTYPE.OPEN.ToString()
        };
    }

    void SaveLocal() {
        // Only the keys are saved; names and types are rebuilt by AddLocal when they are loaded.
        PlayerPrefs.SetString("LocalSongs", string.Join("|", localSongList.Keys));
    }

    public void AddSongLocal(string path) {
        AddLocal(path);
        SaveLocal();
    }

    public void RemoveSongLocal(string path) {
        localSongList.Remove(path);
        SaveLocal();
    }

    /// <summary>
    /// True when the song or its note file is not downloaded, or is older than the list; sets the
    /// current file status to match (NEED_UPDATE keeps an older copy to fall back on).
    /// </summary>
    public bool IsNewData(string song) {
        // Both files must exist; if either one is missing, the song needs a full download.
        if (!File.Exists(LocalPath(song)) || !File.Exists(LocalPath(Util.SongToMidi(song)))) {
            currentFileStatus = FILE_DATA_STATUS.DOWNLOADING;
        } else if (PlayerPrefs.GetInt("version" + song, 0) < version) {
            currentFileStatus = FILE_DATA_STATUS.NEED_UPDATE;
        } else {
            currentFileStatus = FILE_DATA_STATUS.READY;
        }
        return currentFileStatus != FILE_DATA_STATUS.READY;
    }

    public void PrepareRemoteData(string song) {
        error = null;
        progress = 0;
        StartCoroutine(Download(song));
    }

    IEnumerator Download(string song) {
        string[] files = { song, Util.SongToMidi(song) };
        // Both files are held in memory and written only after both downloads succeed, so an error
        // leaves any older copy on disk untouched.
        byte[][] data = new byte[files.Length][];
        for (int i = 0; i < files.Length; i++) {
            using (WWW www = new WWW(serverUrl + files[i])) {
                while (!www.isDone) {
                    // Progress spans both files: halfway through the second of two files gives (1
                    // + 0.5) / 2 = 0.75.
                    progress = (i + www.progress) / files.Length;
                    yield return null;
                }
                if (www.error != null) {
                    error = www.error;
                    // Stops without writing, changing the status or stamping the version, and
                    // progress stays where it was.
                    yield break;
                }
                data[i] = www.bytes;
            }
        }
        for (int i = 0; i < files.Length; i++) {
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath(files[i])));
            File.WriteAllBytes(LocalPath(files[i]), data[i]);
        }
        // Stamped only after both writes, so IsNewData then counts this copy as current for this
        // list version.
        PlayerPrefs.SetInt("version" + song, version);
        progress = 1;
        currentFileStatus = FILE_DATA_STATUS.READY;
    }

    public float GetProgress() {
        return progress;
    }

    public string GetError() {
        return error;
    }

    /// <summary>Reads the current song's note file: one note time in seconds a line.</summary>
    public void LoadCurrentNoteData() {
        string song = CoreData.instance.GetCurrentSong().path;
        // An imported song's note file is looked for beside the song itself, and a server song's
        // note file under the songs folder.
        string file = IsLocalSong(song) ? Util.SongToMidi(song) : LocalPath(Util.SongToMidi(song));
        // Each call makes a new list, so a list taken earlier (as GameController does) is not
        // changed; a missing file leaves noteData empty.
        noteData = new List<float>();
        if (File.Exists(file)) {
            foreach (string line in File.ReadAllLines(file)) {
                float time;
                // Lines that do not parse, such as blank ones, are skipped; the times are neither
                // sorted nor checked.
                if (float.TryParse(line.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out time)) {
                    noteData.Add(time);
                }
            }
        }
    }
}
