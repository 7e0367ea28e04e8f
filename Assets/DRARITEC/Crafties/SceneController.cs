/*
 * Keeps one persistent controller that switches scenes asynchronously and saves or restores
 * per-scene state for the listed gameplay scenes. SwitchScene saves the scene being left and
 * starts an async load. After the load it restores that scene's saved state, reports the scene
 * start to statistics, switches the music, sends "OnLevelWasLoaded" to the UI FSM and enables
 * purchases a second later. Saves on pause or quit are skipped while a load runs and for ten
 * frames after it.
 */
namespace DRARITEC.Crafties
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Audio;
    using DRARITEC.Crafties.InApp;
    using DRARITEC.Crafties.Statistics;
    using NodeCanvas.StateMachines;
    using State;
    using UnityDI;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class SceneController : SceneObject
    {
        /// <summary>
        /// True while an async load runs. _levelLoadingRelax then counts down ten Update frames
        /// after loading ends, and pause or quit saves are skipped until it reaches zero.
        /// </summary>
        public bool _levelLoading;
        public int _levelLoadingRelax;
        private string _currentScene;

        /// <summary>
        /// Only these scenes have serialized state; any other scene loads without saving or
        /// restoring anything.
        /// </summary>
        private readonly List<string> _gameplayScenes = new List<string>
        {
            "LOC_Forest",
            "LOC_Kitchen",
            "LOC_AriRoom",
            "LOC_RepairRoom",
            "LOC_Garden",
            "LOC_Island",
        };

        [Dependency]
        public MusicController MusicController { private get; set; }

        [Dependency]
        public IStateSerializer StateSerializer { private get; set; }

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }

        [Dependency]
        public StatsCollector StatsCollector { private get; set; }

        [Dependency]
        public InAppPurchaseManager InAppManager { protected get; set; }

        public string CurrentScene
        {
            get { return this._currentScene; }
        }

        public override void Awake()
        {
            base.Awake();
            // Survives scene loads, which the load coroutine needs because it runs across the
            // scene change it started.
            DontDestroyOnLoad(this);
            // The serializer receives the gameplay list here, before any Save or Load can happen.
            this.StateSerializer.Init(this._gameplayScenes);
        }

        public void SwitchScene(string scene)
        {
            // Switching to the current scene does nothing. _currentScene starts null, so the first
            // switch always loads and skips the save, because the list has no null entry.
            if (this._currentScene != scene)
            {
                if (this._gameplayScenes.Contains(this._currentScene))
                {
                    this.StateSerializer.Save(this._currentScene);
                }

                this.LoadLevel(scene);
            }
        }

        private void LoadLevel(string levelToLoad)
        {
            this._levelLoading = true;
            this._levelLoadingRelax = 10;
            this.StartCoroutine(this.LoadLevelCoroutine(levelToLoad));
        }

        public IEnumerator LoadLevelCoroutine(string levelToLoad)
        {
            // Set before the load finishes, so CurrentScene already names the target during
            // loading; TrySaveState checks _levelLoading so it does not save in that window.
            this._currentScene = levelToLoad;
            yield return SceneManager.LoadSceneAsync(levelToLoad);
            
            if (this._gameplayScenes.Contains(this._currentScene))
            {
                this.StateSerializer.Load(this._currentScene);
            }

            this.StatsCollector.SceneStart(levelToLoad);
            this.OnLevelLoaded();
        }

        public void ResetAllScenes()
        {
            this.StateSerializer.Reset();
        }

        private void OnLevelLoaded()
        {
            this.MusicController.SwitchTo(this._currentScene);
            this.UiFsm.SendEvent("OnLevelWasLoaded");

            this._levelLoading = false;

            if (this._gameplayScenes.Contains(_currentScene))
            {
                // сохранение даты входа на локацию.
                var currentDateTime = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                // Whole seconds since the Unix epoch in UTC, truncated by the int cast.
                PlayerPrefs.SetInt("SceneEnterData", currentDateTime);
            }

            var deleyTime = 1.0f;
            // Called by method name after one second. This class only ever sets CanStartPurchase
            // to true.
            Invoke ("ActivatePurchaces", deleyTime);
        }

        //Активация покупок после загрузки сцен.  
        void ActivatePurchaces ()
        {
            Debug.Log ("[InAppManager] purchases activated");
            InAppManager.CanStartPurchase = true;
        }



        private void Update()
        {
            if (!this._levelLoading && this._levelLoadingRelax > 0)
            {
                // Counts down only once loading has finished; ten Update calls after a load it
                // reaches 0 and stays there.
                this._levelLoadingRelax--;
            }
        }

        private void OnApplicationQuit()
        {
            this.TrySaveState();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                this.TrySaveState();
            }
        }

        private void TrySaveState()
        {
            // All three conditions must hold, so a pause during a load or just after it leaves the
            // last saved state in place.
            if (!this._levelLoading && this._levelLoadingRelax == 0 && this._gameplayScenes.Contains(this._currentScene))
            {
                this.StateSerializer.Save(this._currentScene);
            }
        }
    }
}
