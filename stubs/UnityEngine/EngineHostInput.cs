// Not a Unity type: the host's side of the input, device, animator and async-operation stand-ins (what a player or the device would do),
// and the engine's end-of-frame step for them (per-frame input state cleared, animator/audio time advanced, finished operations completed).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        sealed class Operation { public Func<bool> ready; public Action finish; }
        static readonly List<Operation> operations = new List<Operation>();

        static EngineHost() { ResetDevices(); }

        // ---- Input, for the next frame ----
        /// <summary>Replaces the touches on screen. A touch without a delta gets the move from the same finger's last position.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            var last = Input.touchList.ToDictionary(t => t.fingerId, t => t.position);
            Input.touchList.Clear();
            foreach (var t in touches)
            {
                var n = t;
                if (n.deltaPosition == Vector2.zero && last.TryGetValue(n.fingerId, out var p)) n.deltaPosition = n.position - p;
                Input.touchList.Add(n);
            }
        }
        public static void PressKey(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
        public static void ReleaseKey(KeyCode key) { Input.held.Remove(key); }
        public static void SetGyroAttitude(Quaternion attitude) => Input.gyro.attitudeSet = attitude;

        // ---- Animator ----
        public static AnimatorStateInfo MakeAnimatorState(string fullPath, float normalizedTime = 0f, string tag = "", float length = 1f, bool loop = false) =>
            new AnimatorStateInfo(fullPath, tag, length, loop) { normalizedTime = normalizedTime };
        /// <summary>Sets a layer's current state and the state it is in transition to (null: none). Missing layers are added.</summary>
        public static void SetAnimatorState(Animator animator, int layer, AnimatorStateInfo current, AnimatorStateInfo? next = null)
        {
            while (animator.layers.Count <= layer) animator.layers.Add(new Animator.Layer { name = "Layer " + animator.layers.Count });
            animator.layers[layer].current = current;
            animator.layers[layer].next = next;
        }

        // ---- Devices ----
        /// <summary>Cameras WebCamTexture.devices lists; from UNITY_WEBCAM_DEVICES ("Back,Front:front"; "none"), default one back-facing camera.</summary>
        public static List<WebCamDevice> WebCamDevices { get; } = new List<WebCamDevice>();
        /// <summary>The picture a playing WebCamTexture shows (scaled to its size); null: a test gradient.</summary>
        public static Texture2D WebCamFrame { get; set; }
        public static int WebCamRotationAngle { get; set; }
        public static bool WebCamVerticallyMirrored { get; set; }
        /// <summary>Clip names started by AudioSource.Play/PlayOneShot/PlayClipAtPoint, in order.</summary>
        public static IList<string> PlayedClips { get; } = new List<string>();
        /// <summary>Paths given to Handheld.PlayFullScreenMovie, and the Handheld.Vibrate count.</summary>
        public static IList<string> PlayedMovies { get; } = new List<string>();
        public static int Vibrations { get; internal set; }

        /// <summary>Completes an operation at the end of the first frame in which it is ready (on the main thread).</summary>
        internal static void AddOperation(Func<bool> ready, Action finish) { lock (operations) operations.Add(new Operation { ready = ready, finish = finish }); }

        static void FinishFrame()
        {
            foreach (var c in Objects.ToArray().SelectMany(g => g.components.ToArray()))
                if (c is Behaviour b && b.isActiveAndEnabled)
                {
                    if (b is Animator a) a.Advance(Time.deltaTime);
                    else if (b is AudioSource s) s.Advance(Time.deltaTime);
                }
            Input.down.Clear();
            Input.touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < Input.touchList.Count; i++)
                Input.touchList[i] = new Touch { fingerId = Input.touchList[i].fingerId, position = Input.touchList[i].position, phase = TouchPhase.Stationary };
            Operation[] due;
            lock (operations) { due = operations.Where(o => o.ready()).ToArray(); operations.RemoveAll(due.Contains); }
            foreach (var o in due) o.finish();
        }

        static void ResetDevices()
        {
            lock (operations) operations.Clear();
            Input.touchList.Clear(); Input.held.Clear(); Input.down.Clear();
            Input.mousePosition = Vector3.zero;
            Input.multiTouchEnabled = true;
            Input.gyro.enabled = false; Input.gyro.attitudeSet = default(Quaternion);
            WebCamDevices.Clear();
            var setting = Environment.GetEnvironmentVariable("UNITY_WEBCAM_DEVICES");
            if (string.IsNullOrEmpty(setting)) WebCamDevices.Add(new WebCamDevice("Back Camera", false));
            else if (setting != "none")
                foreach (var d in setting.Split(','))
                    WebCamDevices.Add(new WebCamDevice(d.Split(':')[0], d.EndsWith(":front")));
            WebCamFrame = null; WebCamRotationAngle = 0; WebCamVerticallyMirrored = false;
            PlayedClips.Clear(); PlayedMovies.Clear(); Vibrations = 0;
        }
    }
}
