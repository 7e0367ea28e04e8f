/*
 * Cloud saving switched off: every method does nothing and LoadedData stays null, so
 * CloudSaveManager skips its cloud comparisons.
 */
namespace DRARITEC.Crafties.CloudSave
{
    class CloudSaveControllerDisabled: ICloudSaveController
    {
        public CloudSavePrefs LoadedData { get; private set; }
        public void Init()
        {}

        public void OverrideLocalSaveFromCloud()
        {}

        public void UploadLocalSaveToCloud(byte[] data)
        {}

        public void LoadSave()
        {}
    }
}
