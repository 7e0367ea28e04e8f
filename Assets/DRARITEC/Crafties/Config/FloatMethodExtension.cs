/*
 * Both water-floating methods, with or without effect, count as floating in water.
 */
namespace DRARITEC.Crafties.Config
{
    public static class FloatMethodExtension
    {
        public static bool IsFloatInWater(this FloatMethod floatMethod)
        {
            return floatMethod == FloatMethod.FloatInWater ||
                   floatMethod == FloatMethod.FloatInWaterWithoutEffect;
        }
    }
}
