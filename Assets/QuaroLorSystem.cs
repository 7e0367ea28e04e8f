using DRARITEC.Crafties.Banner;
using DRARITEC.Crafties.UI;
using QuaroLor;
using NodeCanvas.StateMachines;
using System;
using UnityDI;

public class QuaroLorSystem
#if UNITY_BANNER_PLATFORM
    : IParentalControl, IBannerSystem
{

    public QuaroLorMain BannerSystem;

    [Dependency]
    public UIController UiController { private get; set; }

    [Dependency("UiFsm")]
    public FSMOwner UiFsm { protected get; set; }

    public void Init()
    {
        BannerSystem = QuaroLorMain.Instance;
        QuaroLorMain.Instance.BannerClosed += OnBannerClosed;
    }

    public void ShowBannerIfPossible()
    {
        bool showed = BannerSystem.ShowBannerIfPossible(this);

        if (!showed)
        {
            OnBannerClosed();
        }
    }

    public event Action AgeConfirmed;
    public void OnAgeConfirmed()
    {
        var tempHandler = AgeConfirmed;

        if (tempHandler != null)
        {
            tempHandler.Invoke();
        }
    }

    public void ShowParentalControl()
    {
        UiFsm.SendEvent("OnTap");
    }

    private void OnBannerClosed()
    {
        UiFsm.SendEvent("OnBannerClosed");
    }
#else
{
#endif

}
