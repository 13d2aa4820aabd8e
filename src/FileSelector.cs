/*
 * Lists the readable folders and mp3 files of a directory as buttons, starting at the Android
 * external storage path. Clicking a folder replaces the rows with that folder's contents, and Up
 * moves to a readable parent. Clicking a file adds it as a local song and charges the remote
 * upload price when the song list's button type is 3. It then rebuilds the song list and closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Browses the device storage for an mp3 to import; the import is paid as the song list's upload
/// button says. It is destroyed on close, which clears instance.
/// </summary>
public class FileSelector : PopupUI {
    public static FileSelector instance;

    public Text folderText;
    public GameObject item;
    public RectTransform container;

    private string folder;
    private List<GameObject> rows = new List<GameObject>();

    private void Start() {
        Open(Util.GetAndroidExternalStoragePath());
    }

    void Open(string path) {
        folder = path;
        folderText.text = path;
        foreach (GameObject row in rows) {
            Destroy(row);
        }
        rows.Clear();
        // Readable subfolders come first, then files ending in .mp3 in any letter case, and each
        // group is sorted by full path.
        IEnumerable<string> entries = Directory.GetDirectories(path).Where(Util.CanReadDirectory).OrderBy(d => d)
            .Concat(Directory.GetFiles(path).Where(f => f.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f));
        float y = 0;
        foreach (string entry in entries) {
            GameObject row = Instantiate(item, item.transform.parent);
            row.SetActive(true);
            row.transform.Find("Text").GetComponent<Text>().text = Directory.Exists(entry) ? Path.GetFileName(entry) + "/" : Util.FileNameToTitle(Path.GetFileName(entry));
            // Rows are stacked down from the template's position, one SongList.itemHeight apart,
            // so the third row sits two item heights lower.
            row.GetComponent<RectTransform>().anchoredPosition += Vector2.down * y;
            string selected = entry;
            // Each listener captures its own copy of the path.
            row.GetComponent<Button>().onClick.AddListener(() => Select(selected));
            rows.Add(row);
            y += SongList.itemHeight;
        }
        // The container's height covers all rows plus 150 units of padding.
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y + 150);
    }

    public void Up() {
        SoundManager.instance.PlayGameButton();
        string parent = Util.GetParentFolder(folder);
        // A null or unreadable parent leaves the current listing unchanged.
        if (parent != null && Util.CanReadDirectory(parent)) {
            Open(parent);
        }
    }

    void Select(string path) {
        SoundManager.instance.PlayGameButton();
        if (Directory.Exists(path)) {
            Open(path);
            return;
        }
        RemoteFilesData.instance.AddSongLocal(path);
        if (SongList.instance.buttonType == 3) {
            TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song));
        }
        SongList.instance.BuidListNew();
        Close();
    }
}
