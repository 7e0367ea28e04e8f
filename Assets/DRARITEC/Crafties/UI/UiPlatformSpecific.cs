/*
 * Activates the iOS/Android UI variant and deactivates the Windows Phone one on Awake, with no
 * platform check in the code.
 */
using DRARITEC.Crafties.Audio;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.UI
{
    using UnityEngine;
    using Unity.Platform;

    internal class UiPlatformSpecific : SceneObject
    {
        [SerializeField]
        private GameObject _windowsPhone;

        [SerializeField]
        private GameObject _iosAndroid;

        public override void Awake()
        {
            _iosAndroid.SetActive(true);
            _windowsPhone.SetActive(false);
        }
    }
}
