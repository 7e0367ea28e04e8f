namespace DRARITEC.Crafties.Banner
{
    /// <summary>
    /// A source of banners or ads shown between screens. Every show ends with the UI state
    /// machine receiving "OnBannerClosed".
    /// </summary>
    public interface IBannerSystem
    {
        void Init();

        void ShowBannerIfPossible();

        /// <summary>
        /// Called when the parental age check has been passed.
        /// </summary>
        void OnAgeConfirmed();
    }
}
