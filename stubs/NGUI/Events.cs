// Stand-in for NGUI's input side (EventDelegate, UIEventListener, UICamera), plus NGUIHost, through which the host clicks, presses, drags and types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>A call kept in a list (button clicks, tween ends): a delegate, or a target and method name (serialized, so copies made by Instantiate call their own target).</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;

    public EventDelegate() { }
    public EventDelegate(Callback call) { mCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (!mTarget || string.IsNullOrEmpty(mMethodName)) return false;
        var m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (m == null) { Debug.LogError("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()"); return false; }
        m.Invoke(mTarget, null);
        return true;
    }

    /// <summary>Runs each entry once; an entry removed by an earlier one in the same pass is skipped.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray())
            if (list.Contains(d)) d.Execute();
    }

    public override bool Equals(object obj)
    {
        var d = obj as EventDelegate;
        if (d == null) return false;
        if (mCallback != null || d.mCallback != null) return Equals(mCallback, d.mCallback);
        return ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName;
    }

    public override int GetHashCode() { return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode(); }
}

/// <summary>Turns the messages NGUI sends to an object into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public ObjectDelegate onDrop;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

/// <summary>The camera that takes UI input. Disabling every UICamera in the scene stops UI input. The statics describe the current touch;
/// each frame they follow the touch (or the held mouse) as NGUI does, and keep the last one's once it has lifted.</summary>
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject pressed;
        public GameObject dragged;
    }

    public static Camera currentCamera;
    public static Vector2 lastTouchPosition;
    public static GameObject hoveredObject;
    public static MouseOrTouch currentTouch;
    internal static int inputSources;

    public static int CountInputSources() { return inputSources; }

    /// <summary>hoveredObject becomes the top widget under the touch that takes events (one with a collider, below the UIRoot), else the
    /// scene's main camera. UI units are screen pixels from the screen's centre, scaled as UIRoot scales them.</summary>
    void Update()
    {
        if (Input.touchCount > 0) lastTouchPosition = Input.GetTouch(0).position;
        else if (Input.GetMouseButton(0)) lastTouchPosition = Input.mousePosition;
        else return;
        currentCamera = GetComponent<Camera>();
        var root = GetComponentInParent<UIRoot>();
        var widget = root == null ? null : FindObjectsOfType<UIWidget>()
            .Where(w => w.isActiveAndEnabled && w.GetComponent<Collider>() != null && w.transform.IsChildOf(root.transform) && Contains(root, w))
            .OrderByDescending(w => w.depth).FirstOrDefault();
        var scene = Camera.main;
        hoveredObject = widget != null ? widget.gameObject : scene != null ? scene.gameObject : null;
    }

    static bool Contains(UIRoot root, UIWidget w)
    {
        float units = root.activeHeight / (float)Screen.height;
        var p = new Vector2((lastTouchPosition.x - Screen.width / 2f) * units, (lastTouchPosition.y - Screen.height / 2f) * units);
        var a = root.transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(-w.width / 2f, -w.height / 2f, 0f)));
        var b = root.transform.InverseTransformPoint(w.transform.TransformPoint(new Vector3(w.width / 2f, w.height / 2f, 0f)));
        return p.x >= Mathf.Min(a.x, b.x) && p.x <= Mathf.Max(a.x, b.x) && p.y >= Mathf.Min(a.y, b.y) && p.y <= Mathf.Max(a.y, b.y);
    }
}

/// <summary>Host side: the touches a player makes on NGUI objects, sent as the messages NGUI sends (OnClick, OnPress, OnDragStart, OnDrag, OnDragEnd, OnDrop).
/// Each returns false, sending nothing, when the object is missing or inactive, or when the scene has UICameras and all are disabled.</summary>
public static class NGUIHost
{
    /// <summary>A tap: OnClick on the object (UIButton runs its onClick list, UIToggle flips, UIEventListener.onClick, scripts' OnClick).</summary>
    public static bool Click(GameObject go)
    {
        if (!Begin(go, go)) return false;
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>Types text into the object's UIInput, in place of what it held.</summary>
    public static bool Type(GameObject go, string text)
    {
        if (!Begin(go, go)) return false;
        go.GetComponent<UIInput>().value = text;
        return true;
    }

    public static bool Press(GameObject go, bool pressed)
    {
        if (!Begin(go, go)) return false;
        if (pressed) UICamera.currentTouch = new UICamera.MouseOrTouch { pos = UICamera.lastTouchPosition, pressed = go };
        UICamera.inputSources = pressed ? 1 : 0;
        go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    public static bool DragStart(GameObject go)
    {
        if (!Begin(go, go)) return false;
        UICamera.currentTouch = new UICamera.MouseOrTouch { pos = UICamera.lastTouchPosition, pressed = go, dragged = go };
        if (UICamera.inputSources == 0) UICamera.inputSources = 1;
        go.SendMessage("OnDragStart", SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>Moves the touch by delta (screen pixels) over hovered, and sends OnDrag(delta) to the dragged object.</summary>
    public static bool Drag(GameObject go, Vector2 delta, GameObject hovered)
    {
        if (!Begin(go, hovered)) return false;
        UICamera.lastTouchPosition += delta;
        UICamera.currentTouch.pos = UICamera.lastTouchPosition;
        go.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    /// <summary>Lets go over surface: OnDragEnd to the dragged object, then OnDrop(dragged) to surface (if any).</summary>
    public static bool DragEnd(GameObject go, GameObject surface)
    {
        if (!Begin(go, surface)) return false;
        go.SendMessage("OnDragEnd", SendMessageOptions.DontRequireReceiver);
        if (surface != null) surface.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
        UICamera.inputSources = 0;
        return true;
    }

    static bool Begin(GameObject go, GameObject hovered)
    {
        if (!go || !go.activeInHierarchy) return false;
        var cameras = Object.FindObjectsOfType<UICamera>();
        var on = cameras.FirstOrDefault(c => c.enabled);
        if (cameras.Length > 0 && on == null) return false;
        if (on != null) UICamera.currentCamera = on.GetComponent<Camera>();
        UICamera.hoveredObject = hovered;
        if (UICamera.currentTouch == null) UICamera.currentTouch = new UICamera.MouseOrTouch();
        UICamera.currentTouch.pos = UICamera.lastTouchPosition;
        return true;
    }
}
