namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// How an item behaves when it is put in water: it sinks, or it floats with or without the
    /// water effect.
    /// </summary>
    public enum FloatMethod
    {
        Sink,
        FloatInWater,
        FloatInWaterWithoutEffect
    }
}
