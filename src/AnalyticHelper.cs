/*
 * Sends analytics events to Firebase Analytics. Awake keeps one persistent instance across scenes
 * and destroys any later copy. Every public method ends in Log, which turns name/value pairs into
 * Firebase parameters with string values. The only instance state is currentLocation, which
 * SetCurrentLocation stores while logging a location event.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;

/// <summary>Persistent: sends each game event to Analytics, with the screen the player is on.</summary>
public class AnalyticHelper : MonoBehaviour {
    public static AnalyticHelper instance;

    public LOCATION_NAME currentLocation;

    private void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
    }

    public void SetCurrentLocation(LOCATION_NAME location, bool popup = false) {
        currentLocation = location;
        Log("location", ("name", location), ("popup", popup));
    }

    static void Log(string name, params (string, object)[] parameters) {
        // Each value is sent through ToString, and a null value becomes an empty string. For
        // example, ("count", 3) becomes the parameter count with the value "3".
        FirebaseAnalytics.LogEvent(name, parameters.Select(p => new Parameter(p.Item1, p.Item2 == null ? string.Empty : p.Item2.ToString())).ToArray());
    }

    public static void ButtonClick(FIRE_EVENT e, Dictionary<string, object> parameters = null) {
        FireEvent(e, parameters);
    }

    public static void FireString(string name) {
        Log(name);
    }

    public static void FireEvent(FIRE_EVENT e, Dictionary<string, object> parameters = null) {
        // A null dictionary logs the event with no parameters, and the event name is the enum
        // member's name.
        Log(e.ToString(), (parameters ?? new Dictionary<string, object>()).Select(p => (p.Key, p.Value)).ToArray());
    }

    public static void NeedMore(string action) {
        Log("NeedMore", ("action", action));
    }

    public static void Fad(Click_Impression action) {
        // The prefix is joined to the enum member's name, so Click_Impression.click logs
        // fad_click.
        Log("fad_" + action);
    }

    public static void Rad(Click_Impression action, VIDEOREWARD type, string itemName) {
        Log("rad_" + action, ("type", type), ("item_name", itemName));
    }

    public static void Bad(Click_Impression action) {
        Log("bad_" + action);
    }

    public static void Rank_View(FIRE_EVENT e, string boardID) {
        Log(e.ToString(), ("board", boardID));
    }

    public static void Lucky_Spin(int count) {
        Log("Lucky_Spin", ("count", count));
    }

    public static void IAP_Impression() {
        Log("IAP_Impression");
    }

    public static void IAP_Click(string productID, string price, string originalPrice) {
        Log("IAP_Click", ("product", productID), ("price", price), ("original_price", originalPrice));
    }

    public static void Currency_Income(Income_Type type, int amount) {
        Log("Currency_Income", ("type", type), ("amount", amount));
    }
}
