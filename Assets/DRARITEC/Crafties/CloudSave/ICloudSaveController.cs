namespace DRARITEC.Crafties.CloudSave
{
    /// <summary>
    /// A cloud backend for the save. LoadedData is the cloud copy once loaded, null until then or
    /// when there is none.
    /// </summary>
    public interface ICloudSaveController
    {
        CloudSavePrefs LoadedData { get; }

        void Init();

        /// <summary>
        /// Writes the loaded cloud copy over the local save.
        /// </summary>
        void OverrideLocalSaveFromCloud();

        void UploadLocalSaveToCloud(byte[] data);

        /// <summary>
        /// Fetches the cloud copy into LoadedData.
        /// </summary>
        void LoadSave();
    }
}
