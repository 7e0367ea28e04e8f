// Stand-in for the UniAndroidPermission plug-in: the granted permissions come from ANDROID_PERMISSIONS_GRANTED (comma list of names; unset: all granted) or the host; a request answers on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs.Plugins;

public enum AndroidPermission
{
    CAMERA,
    WRITE_EXTERNAL_STORAGE,
}

public static class UniAndroidPermission
{
    static HashSet<AndroidPermission> granted;

    static HashSet<AndroidPermission> Granted
    {
        get
        {
            if (granted != null) return granted;
            var setting = Environment.GetEnvironmentVariable("ANDROID_PERMISSIONS_GRANTED");
            granted = new HashSet<AndroidPermission>();
            foreach (AndroidPermission p in Enum.GetValues(typeof(AndroidPermission)))
                if (setting == null || Array.Exists(setting.Split(','), n => string.Equals(n.Trim(), p.ToString(), StringComparison.OrdinalIgnoreCase)))
                    granted.Add(p);
            return granted;
        }
    }

    /// <summary>Host side: grants or revokes a permission, as the user does in the system settings.</summary>
    public static void HostSetPermitted(AndroidPermission permission, bool permitted)
    {
        if (permitted) Granted.Add(permission); else Granted.Remove(permission);
    }

    /// <summary>Host side: whether the user ticks "never ask again" when a request is denied.</summary>
    public static bool HostNeverAskAgain { get; set; }

    public static bool IsPermitted(AndroidPermission permission) { return Granted.Contains(permission); }

    /// <summary>Calls onAllow when the permission is granted, else onDeny(never ask again).</summary>
    public static void RequestPremission(AndroidPermission permission, Action onAllow = null, Action<bool> onDeny = null)
    {
        PluginRunner.Run(Answer(IsPermitted(permission), HostNeverAskAgain, onAllow, onDeny));
    }

    static IEnumerator Answer(bool allowed, bool neverAskAgain, Action onAllow, Action<bool> onDeny)
    {
        yield return null;
        if (allowed) onAllow?.Invoke();
        else onDeny?.Invoke(neverAskAgain);
    }
}
