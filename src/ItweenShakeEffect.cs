using System;
using UnityEngine;

/// <summary>Shakes the hourly gift while it is ready.</summary>
public class ItweenShakeEffect : MonoBehaviour {
    /// <summary>True once 30 minutes have passed since the hourly gift was taken.</summary>
    public static bool isShake() {
        return (DateTime.Now - DateTime.Parse(Configuration.GetGiftTime("hourlygift_time"))).TotalSeconds >= 1800;
    }
}
