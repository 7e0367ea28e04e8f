/*
 * Turns a press on any listed tile object into an OnChangeTile event carrying that tile's
 * PanelTileContainer type and its transform, then plays the texture-apply sound. Each tile's press
 * handler is added when the panel is enabled and removed when it is disabled.
 */
using System;
using System.Collections.Generic;
using DRARITEC.Crafties.Audio;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelTiles : MonoBehaviour
    {
        /// <summary>
        /// Each entry needs a PanelTileContainer, because OnTilePressed reads its _tileType
        /// directly.
        /// </summary>
        [SerializeField]
        private List<GameObject> _tilesGoList;

        public event Action<TileType, Transform> OnChangeTile;

        public void OnEnable()
        {
            foreach (var tileGo in _tilesGoList)
            {
                // Handlers go on in OnEnable and off in OnDisable, so a re-enabled panel applies
                // tiles again.
                UIEventListener.Get(tileGo).onPress += OnTilePressed;
            }
        }


        public void OnDisable()
        {
            foreach (var tileGo in _tilesGoList)
            {
                UIEventListener.Get(tileGo).onPress -= OnTilePressed;
            }
        }


        private void OnTilePressed(GameObject go, bool state)
        {
            // Only press-down applies a tile.
            if(!state)
                return;

            if (OnChangeTile != null)
                OnChangeTile(go.GetComponent<PanelTileContainer>()._tileType, go.transform);
            // The sound plays even when no listener is subscribed.
            Sound.TextureApply.Play();
        }
    }
}
