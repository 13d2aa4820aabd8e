using Firebase.Database;
using UnityEngine;

/// <summary>Persistent: the root of the Realtime Database, null until it is ready.</summary>
public class FirebaseSDK : MonoBehaviour {
    public static FirebaseSDK instance;

    public DatabaseReference db;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    private void Start() {
        db = FirebaseDatabase.DefaultInstance.RootReference;
    }
}
