namespace DRARITEC.IAP
{
    /// <summary>
    /// The clock handed to IAPManager.Init: the device's own time. Nothing reads it yet.
    /// </summary>
    public class DefaultTimeProvider
    {
    }
}
