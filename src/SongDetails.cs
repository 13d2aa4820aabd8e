/*
 * Detail pop-up for one song. It shows the song's name and either local-song controls or remote
 * info with an optional YouTube link. SetSong must run before Remove or ShowYouTube, which read
 * the stored song. Remove deletes the local copy and the song's saved best score and stars,
 * rebuilds the song list and closes. While a remote song is shown, UIController's song name label
 * is hidden, and Close shows it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SongDetails : PopupUI
{
    /// <summary>
    /// SetSong writes the same name into the first two entries, so the array needs at least two.
    /// </summary>
    public UnityEngine.UI.Text[] title;
    public GameObject songLocalContainer;
    public GameObject songRemoteContainer;
    public UnityEngine.UI.Text info;
    public GameObject youtubeButton;

    private Item song;

    public static SongDetails instance;

    private void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SONG_DETAILS);
    }

    public void SetSong(Item song)
    {
        this.song = song;
        title[0].text = song.name;
        title[1].text = song.name;
        if (RemoteFilesData.instance.IsLocalSong(song.path))
        {
            songLocalContainer.SetActive(true);
            songRemoteContainer.SetActive(false);
        }
        else
        {
            songLocalContainer.SetActive(false);
            songRemoteContainer.SetActive(true);
            if (UIController.ui != null)
            {
                UIController.ui.songName.gameObject.SetActive(false);
            }

            // Without a link the button is hidden and the info text moves up 120 units into its
            // space.
            if (string.IsNullOrEmpty(song.linkYoutube))
            {
                youtubeButton.SetActive(false);
                info.transform.localPosition = Util.SetPositionY(info.transform.localPosition, info.transform.localPosition.y + 120);
            }

            if (!string.IsNullOrEmpty(song.info))
            {
                // Turns the two-character sequence backslash-n in the data into real line breaks.
                info.text = song.info.Replace(@"\n", "\n");
            }
        }
        AnalyticHelper.FireEvent(FIRE_EVENT.Song_Details,
            new Dictionary<string, object>
            {
                { "item_name",song.name }
            });
    }

    public void Remove()
    {
        AnalyticHelper.FireEvent(FIRE_EVENT.LocalSong_Remove, null);
        RemoteFilesData.instance.RemoveSongLocal(song.path);
        // These keys use the same bestscore prefix that RateUs reads, so a removed song's score no
        // longer counts there.
        PlayerPrefs.DeleteKey("bestscore" + song.path);
        PlayerPrefs.DeleteKey("beststars" + song.path);
        SongList.instance.BuidListNew();
        Close();
    }

    public void Close()
    {
        base.Close();
        if (UIController.ui != null)
        {
            UIController.ui.songName.gameObject.SetActive(true); ;
        }
    }

    public void ShowYouTube()
    {
        if (!string.IsNullOrEmpty(song.linkYoutube))
        {
            AnalyticHelper.FireEvent(FIRE_EVENT.Song_YouTube,
                new Dictionary<string, object>
                {
                    { "item_name",song.name }
                });
            Application.OpenURL(song.linkYoutube);
        }
    }
}
