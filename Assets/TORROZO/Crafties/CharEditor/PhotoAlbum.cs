/*
 * Implements the Android photo album tool through the Prime31 Etcetera plugin. Activate subscribes
 * to the chooser's result events and opens the album prompt. On success, the handlers are removed,
 * the image is loaded into a texture, and it is placed as a tile under _attachRoot, resized to the
 * image's aspect ratio. The tile is wrapped in a TileDragAssistant that Interact forwards touches
 * to, and Modified is then raised. Cancelling only removes the handlers, and Deactivate clears
 * _activated so a late result is ignored.
 */
using System;
using DRARITEC.Crafties.CharEditor;
using Prime31;
using UnityEngine;

namespace TORROZO.Crafties.CharEditor
{
    class PhotoAlbum : ITextureEditorTool
    {
        readonly GameObject _prefab;
        readonly GameObject _attachRoot;
        TileDragAssistant _assistant;
        private bool _activated;

        public PhotoAlbum(GameObject prefab, GameObject attachRoot)
        {
            _prefab = prefab;
            _attachRoot = attachRoot;
        }

        public ToolType ToolType
        {
            get { return ToolType.PhotoAlbum; }
        }

        public void Activate(UnityEngine.Transform transform, int tile = -1)
        {
            // _activated is set before the prompt opens; OnImageSelected and OnTextureLoaded check
            // it to ignore results that arrive after Deactivate.
            _activated = true;
            // Subscribed on each Activate and removed by RemoveAction on either result, so each
            // prompt's outcome is handled once.
            EtceteraAndroidManager.albumChooserCancelledEvent += OnCancelled;
            EtceteraAndroidManager.albumChooserSucceededEvent += OnImageSelected;
            EtceteraAndroid.promptForPictureFromAlbum("temp");
        }

        public void Deactivate()
        {
            _activated = false;
            if (_assistant != null)
            {
                _assistant.Dispose();
                _assistant = null;
            }
        }

        public void SetColor(Color color)
        {}

        public void Interact(Touch3D[] touches)
        {
            if (_assistant != null)
            {
                _assistant.Interact(touches);
            }
        }

        private void OnImageSelected(string path)
        {
            Debug.Log("Album image selected: " + path);
            // Unsubscribes before the _activated check, so a result that arrives after Deactivate
            // still detaches the handlers.
            RemoveAction();

            if (!_activated)
                return;
            var tex = EtceteraAndroid.textureFromFileAtPath(path);
            OnTextureLoaded(tex);
            var handler = Modified;
            if (handler != null)
            {
                handler();
            }
        }

        void OnLoadTextureFailed(string errorMessage)
        {
            Debug.LogError("Load texture failed: " + errorMessage);
        }

        void OnTextureLoaded(Texture2D tex)
        {
            if(!_activated)
                return;
            Debug.Log("Texture loaded: (" + tex.width + "x" + tex.height + ")");
            GameObject tile = UnityEngine.Object.Instantiate(_prefab);
            UITexture uiTexture = tile.GetComponentInChildren<UITexture>();
            uiTexture.mainTexture = tex;
            // recalc tile size to fit texture ratio
            if (tex.width > tex.height)
            {
                float ratio = (float)tex.width / tex.height;
                uiTexture.width = (int)(ratio * uiTexture.height);
            }
            else
            {
                float ratio = (float)tex.height / tex.width;
                uiTexture.height = (int)(ratio * uiTexture.width);
            }
            tile.transform.parent = _attachRoot.transform;
            // Places the tile at world x and y of zero while keeping its z, so it sits in the
            // plane of the existing content.
            tile.transform.position = new Vector3(0, 0, tile.transform.position.z);
            tile.transform.localScale = Vector3.one;

            // Interact forwards touches to this assistant, which lets the new tile be dragged.
            _assistant = new TileDragAssistant(tile);
        }

        private void OnCancelled()
        {
            Debug.Log("Select texture cancelled");
            RemoveAction();
        }

        private void RemoveAction()
        {
            EtceteraAndroidManager.albumChooserCancelledEvent -= OnCancelled;
            EtceteraAndroidManager.albumChooserSucceededEvent -= OnImageSelected;
        }

        public event Action Modified;
    }
}
