using DRARITEC.Crafties.Banner;
using NodeCanvas.StateMachines;
using UnityDI;
using UnityDI.SceneObjectBinding;

#if UNITY_ANDROID || UNITY_IOS
using UnityEngine;
#endif

#if UNITY_ANDROID || UNITY_IOS

namespace DRARITEC.Crafties.Banner
{
    public class FakeBannerSystem : IBannerSystem
    {
        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }

        public void Init()
        {
        }

        public void ShowBannerIfPossible()
        {
            UiFsm.SendEvent("OnBannerClosed");
        }

        public void OnAgeConfirmed()
        {
        }
    }
}

#else


namespace DRARITEC.Crafties.Banner
{
    public class FakeBannerSystem : IBannerSystem
    {
        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }
        public void Init()
        {
        }

        public void ShowBannerIfPossible()
        {
            UiFsm.SendEvent("OnBannerClosed");
        }

        public void OnAgeConfirmed()
        {
        }
    }
}
#endif
