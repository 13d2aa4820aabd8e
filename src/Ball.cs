using UnityEngine;

/// <summary>The player's ball, in the material of the chosen ball.</summary>
public class Ball : MonoBehaviour {
    public static Ball b;

    public MeshRenderer mr;

    private void Awake() {
        b = this;
    }

    private void Start() {
        mr.sharedMaterial = Util.GetBallMaterial(CoreData.GetSelectedBall());
    }
}
