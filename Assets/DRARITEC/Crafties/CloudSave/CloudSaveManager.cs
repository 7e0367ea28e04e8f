/*
 * A scene object kept across scene loads that chooses between local and cloud data by comparing
 * the cloud "SaveDate" int with values in PlayerPrefs. StartLoad may replace local data with the
 * cloud copy, while SceneExitLoad either uploads the local save or sets ShowLoadPopup when the
 * cloud copy is newer than the scene-entry value.
 */
namespace DRARITEC.Crafties.CloudSave
{
    using DRARITEC.Generic.Extensions;
    using UnityDI;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;

    public class CloudSaveManager : SceneObject
    {
        [Dependency]
        public ICloudSaveController CloudSaveController { get; set; }

        public CloudSaveManager() { }

        public bool ShowLoadPopup { get; set; }

        public override void Awake()
        {
            base.Awake();
            DontDestroyOnLoad(gameObject);
        }

        public void StartLoad()
        {
            var cloudData = CloudSaveController.LoadedData;
            if(null == cloudData)
                return;

            // On the first launch the flag is stored and the popup is requested instead of
            // comparing dates.
            var firstLaunch = PlayerPrefs.GetString("FirstLaunch");
            if (firstLaunch.IsEmpty())
            {
                ShowLoadPopup = true;
                PlayerPrefs.SetString("FirstLaunch", "true");
                return;
            }

            int cloudSaveDate;
            // If the key is missing, cloudSaveDate stays 0, so an undated cloud save never wins; a
            // cloud value of 5 against a local 3 triggers the override.
            cloudData.IntDictionary.TryGetValue("SaveDate", out cloudSaveDate);

            int localSaveDate = PlayerPrefs.GetInt("SaveDate");

            if (cloudSaveDate > localSaveDate)
                OvverideData();
        }

        public void SceneExitLoad() {
            var cloudData = CloudSaveController.LoadedData;
            if (null == cloudData)
            {
                Save();
                return;
            }
            // Defaults to 0 when the key is absent, so any dated cloud save then counts as newer.
            int sceneEnterData = PlayerPrefs.GetInt("SceneEnterData");
            int cloudSaveDate;
            cloudData.IntDictionary.TryGetValue("SaveDate", out cloudSaveDate);
            if (cloudSaveDate > sceneEnterData)
                ShowLoadPopup = true;
            else
                Save();
        }

        public void OvverideData() {
            CloudSaveController.OverrideLocalSaveFromCloud();
        }

        public void Save()
        {
            CloudSaveController.UploadLocalSaveToCloud(CloudSaveHelper.PrepareDataToSave());
        }

        public void Load() 
        {
           CloudSaveController.LoadSave();
        }
    }
}
