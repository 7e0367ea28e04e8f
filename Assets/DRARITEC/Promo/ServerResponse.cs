namespace DRARITEC.Promo
{
    /// <summary>
    /// Outcome of one promo code activation.
    /// </summary>
    public enum ServerResponse
    {
        PromoNotFound,
        PromoAlredyActivated,
        PromoEmpty,
        NoInternet,
        PromoServerError,
        PromoNotValidScheme,
        PromoSuccessfullyActivated
    }
}
