using System;
using System.Collections.Generic;
using DRARITEC.Crafties.Audio;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelTiles : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _tilesGoList;

        public event Action<TileType, Transform> OnChangeTile;

        public void Start()
        {
            foreach (var tileGo in _tilesGoList)
            {
                // Handlers go on in Start and off in OnDisable, so re-enabling without a new Start
                // leaves tiles unsubscribed.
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
            Sound.TextureApply.Play();
        }
    }
}
