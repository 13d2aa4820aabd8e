using System;
using System.Collections;
using UnityEngine;

/// <summary>The home screen's music and the song previews of the song list.</summary>
public class GroundMusic : MonoBehaviour {
    public AudioSource source;
    public AudioClip homeMusic;

    public void PlayMusic() {
        if (Configuration.instance.MusicIsOn()) {
            source.clip = homeMusic;
            source.Play();
        }
    }

    public void StopMusic(bool smooth = true) {
        StopAllCoroutines();
        source.Stop();
    }

    /// <summary>Fetches the song from the song server (or its file) and plays it as a preview.</summary>
    public void PlayMusicOnline(string songID) {
        StopMusic(false);
        StartCoroutine(LoadPreview(songID));
    }

    IEnumerator LoadPreview(string songID) {
        SongItem.loadingImg.SetActive(true);
        string url = RemoteFilesData.instance.IsLocalSong(songID) ? new Uri(songID).AbsoluteUri : RemoteFilesData.instance.serverUrl + songID;
        using (WWW www = new WWW(url)) {
            yield return www;
            SongItem.loadingImg.SetActive(false);
            if (www.error == null) {
                source.clip = www.GetAudioClip();
                source.Play();
            }
        }
    }
}
