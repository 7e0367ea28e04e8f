/*
 * Implements the UI interface with methods that do nothing when called.
 */
namespace DRARITEC.Promo
{
    public class DummyNativeUi : IUserInterface
    {
        public void ShowMessagePopup(ServerResponse response)
        {
        }

        public void ShowPromocodesEnterWindow()
        {
        }
    }
}
