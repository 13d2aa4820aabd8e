using UnityEngine;

/// <summary>Holds the song of the round.</summary>
public class Spawner : MonoBehaviour {
    public static Spawner s;

    public Item song;

    private void Awake() {
        s = this;
        song = CoreData.instance.GetCurrentSong();
    }
}
