/*
 * Manages at most two tiles: the current one, which receives touches, and the previous one, which
 * was replaced by the latest Activate but is still shown. After each touch frame,
 * CheckActivatedTile reads the gesture and decides whether to keep the new tile, drop the previous
 * one, or restore it. Modified from the current tile is forwarded, and the handler moves to
 * whichever tile becomes current.
 */
namespace DRARITEC.Crafties.CharEditor
{
    using System;
    using DRARITEC.Crafties.UserInput;
    using UnityEngine;

    class TilesTool : ITextureEditorTool
    {
        public event Action Modified;

        public ToolType ToolType { get; private set; }

        /// <summary>
        /// Threshold on the Vector2 distance (z dropped) between the first and last single-touch
        /// positions; a release below it discards the new tile and restores the previous one.
        /// </summary>
        private const float DistanceDeactive = 0.2f;
        private readonly GameObject[] _tilePrefabs;
        private readonly GameObject _overlayRoot;

        private Tile _currentTile;
        private Tile _previousTile;

        /// <summary>
        /// Recorded only while a previous tile exists; Activate clears the start point so that each
        /// new tile measures a fresh gesture.
        /// </summary>
        private Vector2? _startPositionTile;
        private Vector2? _currentPositionTile;

        public TilesTool(GameObject[] tiles, GameObject overlayRoot)
        {
            _tilePrefabs = tiles;
            _overlayRoot = overlayRoot;
            ToolType = ToolType.Tiles;
        }

        /// <summary>
        /// tileNumber indexes _tilePrefabs and must be in range. The old current tile is kept as
        /// previous, with its Modified handler detached; an older previous tile is deactivated.
        /// </summary>
        public void Activate(Transform transform, int tileNumber)
        {
            if (null != _previousTile)
                _previousTile.Deactivate();
            _previousTile = _currentTile;
            if (null != _previousTile)
            {
                _previousTile.Modified -= OnModified;
            }

            _currentTile = new Tile(_tilePrefabs[tileNumber], _overlayRoot, ToolType);
            _currentTile.Modified += OnModified;
            _currentTile.Activate(transform);

            _startPositionTile = null;
        }

        public void Deactivate()
        {
            if (null != _previousTile)
                _previousTile.Deactivate();
            if (null != _currentTile)
                _currentTile.Deactivate();
        }

        public void SetColor(Color color) { }

        /// <summary>
        /// The tile handles the frame first, so Dragged already reflects this frame when
        /// CheckActivatedTile reads it.
        /// </summary>
        public void Interact(Touch3D[] touches)
        {
            if (null != _currentTile)
            {
                _currentTile.Interact(touches);
                CheckActivatedTile(touches);
            }
        }

        private void OnModified()
        {
            if (null != Modified)
                Modified();
        }

        /// <summary>
        /// On release, a gesture shorter than 0.2 (for example from (0,0) to (0.1,0)) swaps back to
        /// the previous tile; a longer one deactivates the previous tile and keeps the new one.
        /// With several touches and no previous tile, a dragged current tile touched by the first
        /// finger is deactivated and cleared, and Interact then does nothing until the next
        /// Activate.
        /// </summary>
        private void CheckActivatedTile(Touch3D[] touches)
        {
            if (null == touches || 0 == touches.Length)
            {
                if (_startPositionTile != null && _currentPositionTile != null && _previousTile != null)
                {
                    if (Vector2.Distance(_startPositionTile.Value, _currentPositionTile.Value) < DistanceDeactive)
                    {
                        ChangeCurrentTileToPrevious();
                    }
                    else
                    {
                        _previousTile.Deactivate();
                        _previousTile = null;
                    }
                }
                return;
            }

            if (null != touches && 1 == touches.Length)
            {
                if (_previousTile != null)
                {
                    if (_startPositionTile == null)
                    {
                        _startPositionTile = touches[0].To;
                    }
                    _currentPositionTile = touches[0].To;
                }
                return;
            }

            if (null != touches && touches.Length > 1)
            {
                if (_previousTile == null && TouchInTileCount(touches, _currentTile) > 0 && _currentTile.Dragged)
                {
                    _currentTile.Deactivate();
                    _currentTile.Modified -= OnModified;
                    _currentTile = null;
                    return;
                }

                if (TouchInTileCount(touches, _previousTile) > 0 && TouchInTileCount(touches, _currentTile) > 0 && _currentTile.Dragged)
                {
                    ChangeCurrentTileToPrevious();
                }
            }
        }

        /// <summary>
        /// Callers only reach this with a previous tile set; the current tile's Deactivate either
        /// sends it back or leaves it in place, depending on whether it was dragged.
        /// </summary>
        private void ChangeCurrentTileToPrevious()
        {
            _currentTile.Deactivate();
            _currentTile.Modified -= OnModified;
            _currentTile = _previousTile;
            _currentTile.Modified += OnModified;

            _previousTile = null;
        }

        /// <summary>
        /// Counts leading touches that start inside the UITexture rectangle of the object returned
        /// by GetTileGO, measured in that object's local space, and stops at the first touch
        /// outside; [in, out, in] gives 1, so a result above 0 means the first touch hit.
        /// </summary>
        private int TouchInTileCount(Touch3D[] touches, Tile tile)
        {
            int touchInTile = 0;
            if(null != tile)
            {
                float width = tile.GetTileGO().GetComponent<UITexture>().width;
                float height = tile.GetTileGO().GetComponent<UITexture>().height;

                foreach (var touch in touches)
                {
                    var touchInLocalTileSpace = tile.GetTileGO().transform.InverseTransformPoint(touch.From);

                    if (touchInLocalTileSpace.x > width / 2 || touchInLocalTileSpace.x < -width / 2 ||
                        touchInLocalTileSpace.y > height / 2 || touchInLocalTileSpace.y < -height / 2)
                        break;
                    touchInTile++;
                }
            }

            return touchInTile;
        }
    }
}
