namespace DRARITEC.Promo
{
    /// <summary>
    /// The promo code screens: the code input and the result message.
    /// </summary>
    public interface IUserInterface
    {
        void ShowMessagePopup(ServerResponse response);

        void ShowPromocodesEnterWindow();
    }
}
