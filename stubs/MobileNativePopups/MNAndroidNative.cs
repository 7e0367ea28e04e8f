// Stand-in for Mobile Native Popups' C# bridge to its Java side (MNAndroidNative, MNProxyPool): calls go by Java class name through the AndroidJavaClass stand-in.
using System.Collections.Generic;
using UnityEngine;

public static class MNAndroidNative
{
    const string Manager = "com.stansassets.mnp.NativePopupsManager";

    public static void showMessage(string title, string message, string actions, MNAndroidDialogTheme theme)
    {
        MNProxyPool.CallStatic(Manager, "ShowMessage", title, message, actions, (int)theme);
    }

    public static void ShowPreloader(string title, string message, MNAndroidDialogTheme theme)
    {
        MNProxyPool.CallStatic(Manager, "ShowPreloader", title, message, (int)theme);
    }

    public static void HidePreloader()
    {
        MNProxyPool.CallStatic(Manager, "HidePreloader");
    }
}

public static class MNProxyPool
{
    static readonly Dictionary<string, AndroidJavaClass> classes = new Dictionary<string, AndroidJavaClass>();

    public static void CallStatic(string className, string methodName, params object[] args)
    {
        AndroidJavaClass javaClass;
        if (!classes.TryGetValue(className, out javaClass)) classes[className] = javaClass = new AndroidJavaClass(className);
        javaClass.CallStatic(methodName, args);
    }
}
