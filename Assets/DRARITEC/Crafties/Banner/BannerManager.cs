using DRARITEC.Crafties.Banner;
using System;
using UnityDI.SceneObjectBinding;

#if UNITY_BANNER_PLATFORM
using NodeCanvas.StateMachines;
using UnityDI;
using UnityEngine;
#endif

namespace DRARITEC.Crafties.Banner
{
    public class BannerManager : SceneObject
    {
#if UNITY_BANNER_PLATFORM

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }

        [Dependency]
        public IBannerSystem BannerSystem { private get; set; }

        private bool _firstRun;
        private int _showBannerCallCounter;
        private readonly string _firstRunKey = "BannerManager_FirstRun_Key";

        public override void Awake()
        {
            base.Awake();
            BannerSystem.Init();
            DontDestroyOnLoad(this);
            if (PlayerPrefs.HasKey(_firstRunKey))
            {
                PlayerPrefs.SetInt(_firstRunKey, 0);
            }
            else
            {
                PlayerPrefs.SetInt(_firstRunKey, 1);
            }
            _firstRun = Convert.ToBoolean(PlayerPrefs.GetInt(_firstRunKey));
        }

        public void ShowBannerIfPossible()
        {
            _showBannerCallCounter++;
            if (TimeToShowBanner)
            {
                BannerSystem.ShowBannerIfPossible();
            }
            else
            {
                UiFsm.SendEvent("OnBannerClosed");
            }
        }

        private bool TimeToShowBanner
        {
            get { return !_firstRun && !(_showBannerCallCounter == 1); }
        }

        public void OnAgeConfirmed()
        {
            BannerSystem.OnAgeConfirmed();
        }

#endif

    }
}
