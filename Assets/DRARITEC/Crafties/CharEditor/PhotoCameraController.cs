/*
 * Implements the photo camera tool. Activate adds the camera UI prefab under a UIRoot in the scene
 * and listens to its back and shot buttons. Back stops the live feed and removes the UI. Shot
 * freezes and saves the frame, moves the photo tile under _attachRoot so it outlives the UI, wraps
 * it in a TileDragAssistant that Interact forwards touches to, and raises Modified. IsActiveNow
 * keeps a second UI from opening while one is shown.
 */
using System;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    internal class PhotoCameraController : ITextureEditorTool
    {
        private readonly GameObject _prefab;
        private readonly GameObject _attachRoot;
        private GameObject _ui;
        private TileDragAssistant _assistant;
        private GameObject _photoTile;

        public event Action Modified;

        public PhotoCameraController(GameObject uiPrefab, GameObject attachRoot)
        {
            _prefab = uiPrefab;
            _attachRoot = attachRoot;
        }

        private bool IsActiveNow { get; set; }

        public ToolType ToolType
        {
            get { return ToolType.PhotoCamera; }
        }

        public void Activate(Transform transform = null, int tileNumber = -1)
        {
            if(IsActiveNow)
                return;
            
            // The transform and tileNumber parameters are not used by this tool.
            _ui = NGUITools.AddChild(GameObject.FindObjectOfType<UIRoot>().gameObject, _prefab);
            _photoTile = _ui.GetComponentInChildren<PhotoTexture>().gameObject;
            var view = _ui.GetComponentInChildren<PhotoCameraView>();

            view.BackButtonPressed += OnBackButtonPressed;
            view.ShotButtonPressed += OnShotButtonPressed;

            // Disposes the assistant of an earlier photo, so only the newest shot can be dragged.
            ClearAssistant();

            IsActiveNow = true;
        }

        public void Deactivate()
        {
            if (_ui != null)
            {
                UnityEngine.Object.Destroy(_ui);
                _ui = null;
                IsActiveNow = false;
            }
            ClearAssistant();
        }

        private void ClearAssistant()
        {
            if (_assistant != null)
            {
                _assistant.Dispose();
                _assistant = null;
            }
        }

        public void SetColor(UnityEngine.Color color)
        {
        }

        public void Interact(Touch3D[] touches)
        {
            if (_assistant != null)
            {
                _assistant.Interact(touches);
            }
        }

        private void OnBackButtonPressed()
        {
            _photoTile.GetComponentInChildren<PhotoTexture>().Stop();

            // Detaching takes the UI out of the hierarchy at once, since Destroy only takes effect
            // at the end of the frame.
            _ui.transform.parent = null;
            UnityEngine.Object.Destroy(_ui);
            _ui = null;
            IsActiveNow = false;
        }

        private void OnShotButtonPressed()
        {
            // Stop(true) freezes the current frame and also saves it to the gallery.
            _photoTile.GetComponentInChildren<PhotoTexture>().Stop(true);
            // The tile is reparented before _ui is destroyed, so the photo survives while the rest
            // of the UI goes.
            _photoTile.transform.parent = _attachRoot.transform;
            _assistant = new TileDragAssistant(_photoTile);

            UnityEngine.Object.Destroy(_ui);
            _ui = null;
            IsActiveNow = false;

            var handler = Modified;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
