/*
 * Factory that returns a new native UI adapter, called by DRARITECPromocodesMain.Init.
 */
using DRARITEC.Promo.NativeUI;

namespace DRARITEC.Promo
{
    public static class NativeUiBuilder
    {
        public static IUserInterface CreateNativeUiInstance()
        {
            return new NativeUserInterface();
        }
    }
}
