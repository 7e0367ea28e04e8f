/*
 * Checks or requests an Android runtime permission one frame after the call and reports the result
 * to the UI state machine as one of three events: "Allowed", "Denied" or "AlwaysDenied". A check
 * only reads the current state. A request shows the system prompt, and when the user picks
 * never-ask-again it stores a PlayerPrefs flag, so later checks report "AlwaysDenied" without
 * prompting. UiFsm must be injected before any of these calls run.
 */
namespace DRARITEC.Crafties.Permissions
{
    using System;
    using System.Collections;
    using NodeCanvas.StateMachines;
    using UnityDI;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;

    public class AndroidPermissionHelper : SceneObject
    {
        /// <summary>
        /// Key prefix for the never-ask flag; the permission's string form is appended, giving one
        /// PlayerPrefs key per permission.
        /// </summary>
        private const string NeverAsk = "NeverAskFor";

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { private get; set; }

        public void CheckExternalStoragePermission()
        {
            // The work is deferred through a coroutine, so the FSM gets the result on a later
            // frame and not from inside the call that triggered it.
            this.CallNextFrame(() => this.CheckPermissionInternal(AndroidPermission.WRITE_EXTERNAL_STORAGE));
        }

        public void CheckCameraPermission()
        {
            this.CallNextFrame(() => this.CheckPermissionInternal(AndroidPermission.CAMERA));
        }

        public void RequestExternalStoragePermission()
        {
            this.CallNextFrame(() => this.RequestPermissionInternal(AndroidPermission.WRITE_EXTERNAL_STORAGE));
        }

        public void RequestCameraPermission()
        {
            this.CallNextFrame(() => this.RequestPermissionInternal(AndroidPermission.CAMERA));
        }

        private void CheckPermissionInternal(AndroidPermission permission)
        {
            if (UniAndroidPermission.IsPermitted(permission))
            {
                Debug.Log("Permission " + permission + " is already allowed");
                this.UiFsm.SendEvent("Allowed");
            }
            else if (AndroidPermissionHelper.NeverAskFor(permission))
            {
                Debug.Log("Permission " + permission + " is denied forever");
                this.UiFsm.SendEvent("AlwaysDenied");
            }
            else
            {
                Debug.Log("Permission " + permission + " is denied");
                this.UiFsm.SendEvent("Denied");
            }
        }

        private void CallNextFrame(Action action)
        {
            this.StartCoroutine(this.CallNextFrameInternal(action));
        }

        private IEnumerator CallNextFrameInternal(Action action)
        {
            // Yielding null suspends until the next frame, and then the action runs.
            yield return null;
            action();
        }

        private void RequestPermissionInternal(AndroidPermission permission)
        {
            Debug.Log("Requesting permission " + permission);
            // Both callbacks capture the permission and send the same events as the check path, so
            // the UI treats a check result and a request result alike.
            UniAndroidPermission.RequestPremission(
                permission,
                () =>
                {
                    Debug.Log("User granted permission " + permission);
                    this.UiFsm.SendEvent("Allowed");
                },
                (always) =>
                {
                    // True means the user chose never-ask-again; the flag is saved before the
                    // event is sent, so a check triggered by that event already sees it.
                    if (always)
                    {
                        Debug.Log("User disallowed permission " + permission + " with NeverAskAgain");
                        AndroidPermissionHelper.SetNeverAskFor(permission);
                        this.UiFsm.SendEvent("AlwaysDenied");
                    }
                    else
                    {
                        Debug.Log("User disallowed permission " + permission);
                        this.UiFsm.SendEvent("Denied");
                    }
                });
        }

        private static bool NeverAskFor(AndroidPermission perm)
        {
            return PlayerPrefs.HasKey(NeverAsk + perm);
        }

        private static void SetNeverAskFor(AndroidPermission perm)
        {
            PlayerPrefs.SetInt(NeverAsk + perm, 1);
        }
    }
}
