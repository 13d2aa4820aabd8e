/*
 * Popup whose confirm button asks the song list, if open, to prepare the file selector.
 */
using UnityEngine;
using UnityEngine.UI;

public class PermissionNeeded : PopupUI {
    public static PermissionNeeded instance;

    void Awake() {
        instance = this;
    }

    public void Confirm() {
        if (SongList.instance != null) {
            SongList.instance.PrepareShowFileSelector();
        }
    }
}
