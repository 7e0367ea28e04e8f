namespace DRARITEC.Unity.Platform
{
    /// <summary>
    /// The device the game runs on and the settings chosen for it.
    /// </summary>
    public class Device
    {
        private static Device _instance;

        private Device()
        {
            Settings = new DeviceSettings();
        }

        public static Device Instance
        {
            get { return _instance ?? (_instance = new Device()); }
        }

        public DeviceSettings Settings { get; private set; }
    }

    public class DeviceSettings
    {
        /// <summary>
        /// Frame rate the game runs at; -1 is Unity's default, the platform's own rate.
        /// </summary>
        public int TargetFPS = -1;
    }
}
