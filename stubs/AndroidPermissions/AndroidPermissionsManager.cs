// Stand-in for the Android runtime permissions plug-in: it prints each request and grants it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PermissionResult
{
    public string permission;
    public bool permissionGranted;
    public bool neverAskAgain;
}

public class AndroidPermissionCallback
{
    internal readonly Action<PermissionResult[]> onResult;
    public AndroidPermissionCallback(Action<PermissionResult[]> onResult) { this.onResult = onResult; }
}

public static class AndroidPermissionsManager
{
    static HashSet<string> granted = new HashSet<string>();
    /// <summary>
    /// True only for permissions this stub granted earlier in the run, whereas the plug-in asks
    /// Android about the app's actual grants.
    /// </summary>
    public static bool IsPermissionGranted(string permission) => granted.Contains(permission);
    public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback)
    {
        var results = new List<PermissionResult>();
        foreach (var p in permissions)
        {
            Debug.Log("permission: request " + p + " granted");
            granted.Add(p);
            results.Add(new PermissionResult { permission = p, permissionGranted = true });
        }
        callback.onResult(results.ToArray());
    }
    public static void OpenAppSetting() => Debug.Log("permission: open app settings");
}
