/*
 * Tags a GameObject with a TileType set in the Inspector.
 */
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelTileContainer : MonoBehaviour
    {
        public TileType _tileType;

        private void Start()
        {
        }
    }
}
