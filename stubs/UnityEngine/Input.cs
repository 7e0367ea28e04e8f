// Stand-in for Unity's Input (touches, mouse, keys, gyro): holds what the host set for the next frame (EngineHost.SetTouches, PressKey, ...).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        Escape = 27, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        internal Quaternion attitudeSet;
        public bool enabled { get; set; }
        /// <summary>What the host set while enabled; all zero before that (no reading yet) or when disabled.</summary>
        public Quaternion attitude => enabled ? attitudeSet : default(Quaternion);
    }

    public static class Input
    {
        internal static readonly List<Touch> touchList = new List<Touch>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches => touchList.Take(multiTouchEnabled ? int.MaxValue : 1).ToArray();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static Vector3 mousePosition { get; internal set; }
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }
}
