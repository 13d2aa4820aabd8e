/*
 * Pop-up offering to unlock the song whose id is in the static songid. The id must be set before
 * the object starts, because Start looks the song up to build the title. Unlock_Click asks for a
 * reward video, passing the song's list item transform when one exists. Both buttons clear songid
 * before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UnlockPushSong : PopupUI
{
    public static string songid;
    public Text title;


    public static UnlockPushSong instance;

    // Use this for initialization
    void Start()
    {
        instance = this;
        // Wraps the song name in a color tag and puts it in place of {0} in the localized text.
        title.text = LocalizationManager.instance.GetLocalizedValue("PERRMANENTLY_UNLOCK").Replace("{0}", "<color='#00E031'>" + RemoteFilesData.instance.songList[songid].name + "</color>");
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.UNLOCK_PUSH_SONG);
    }

    public void Unlock_Click()
    {
        SoundManager.instance.PlayGameButton();
        // The item transform is passed only when the song list exists and holds this id; otherwise
        // null is passed.
        if (SongList.instance != null && songid != null && SongList.instance.items.ContainsKey(songid))
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songid].name, SongList.instance.items[songid].transform);
        }
        else
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, RemoteFilesData.instance.songList[songid].name, null);
        }
        AnalyticHelper.FireString("PushNewSong_Unlock");
        songid = null;
        Close();
    }

    public void Cancel()
    {
        songid = null;
        Close();
    }
}
