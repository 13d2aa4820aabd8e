using UnityEngine;
using UnityEngine.UI;

/// <summary>The developer panel; it is destroyed on close, which clears instance.</summary>
public class DevInfo : PopupUI {
    public static DevInfo instance;

    public Text info;

    private void Start() {
        info.text = Application.identifier + " V" + Application.version + "\n" + Application.platform
            + "\n" + Application.persistentDataPath + "\n" + RemoteFilesData.instance.serverUrl
            + "\nSongs: " + RemoteFilesData.instance.songList.Count + " + " + RemoteFilesData.instance.localSongList.Count;
    }
}
