/*
 * Keeps one instance across scenes, destroying any later copy, and plays each clip once through
 * one shared AudioSource. It checks Configuration's sound setting at each call, so a change to
 * that setting applies at once.
 */
using UnityEngine;

/// <summary>Persistent: the game's sound effects, silent while sound is off.</summary>
public class SoundManager : MonoBehaviour {
    public static SoundManager instance;

    public AudioSource source;
    public AudioClip buttonClip, coinsClip, checkPointClip, buyClip;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    void Play(AudioClip clip) {
        if (Configuration.instance.SoundIsOn()) {
            source.PlayOneShot(clip);
        }
    }

    public void PlayGameButton() {
        Play(buttonClip);
    }

    public void PlayCoins() {
        Play(coinsClip);
    }

    public void PlayCheckPoint() {
        Play(checkPointClip);
    }

    public void PlayBuy() {
        Play(buyClip);
    }
}
