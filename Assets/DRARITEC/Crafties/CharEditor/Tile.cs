/*
 * Spawns a copy of a tile prefab under an overlay root at a tool's transform, eases it 0.2 units
 * toward the world origin, and passes touches to a TileDragAssistant that moves, scales and
 * rotates the copy. When the assistant moves the copy it raises Drag, and Tile reacts by marking
 * itself dragged, killing the intro tween, setting the copy's depth to 10 and raising Modified.
 * TileShaderAssistant, a component expected on the copy, swaps its UITexture shader between a
 * default and a drag shader, and ignores repeated StartDrag or StopDrag calls. On Deactivate an
 * undragged copy animates back and is destroyed, while a dragged copy stays where it was left.
 */
namespace DRARITEC.Crafties.CharEditor
{
    using System;
    using DG.Tweening;
    using UnityEngine;

    class Tile: ITextureEditorTool {
        /// <summary>
        /// World distance the copy is pulled toward the origin on activation; a tool at (1,0,0)
        /// sends the copy to (0.8,0,0).
        /// </summary>
        private const float MoveDelta = 0.2f;

        public event Action Modified;

        /// <summary>
        /// Reset by Activate and set only in OnDrag, after the assistant has actually moved the
        /// copy; it chooses which path Deactivate takes.
        /// </summary>
        public bool Dragged { get; private set; }
        public ToolType ToolType { get; private set; }

        private readonly GameObject _prefab;
        private readonly GameObject _attachRoot;

        private GameObject _instance;
        private TileDragAssistant _assistant;

        private Vector3 _startPos;
        private int _startDepth;

        private Tweener _startTweener;

        public Tile(GameObject prefab, GameObject attachRoot, ToolType toolType) {
            _prefab = prefab;
            _attachRoot = attachRoot;
            ToolType = toolType;
        }

        /// <summary>
        /// tileNumber is not read here. Both the prefab and some child of transform must carry a
        /// UITexture, because the copy takes that child's depth so it draws at the tool's level.
        /// </summary>
        public void Activate(Transform transform, int tileNumber = -1) {
            Debug.Log("Prefab: " + (null == _prefab ? "null" : "not null"));
            Debug.Log("_attachRoot: " + (null == _attachRoot ? "null" : "not null"));

            Dragged = false;

            _startPos = transform.position;

            _instance = GameObject.Instantiate(_prefab);
            // Assigning transform.parent keeps the world pose, so position and rotation are set
            // again afterwards, and localScale is reset to one relative to the attach root.
            _instance.transform.parent = _attachRoot.transform;
            _instance.transform.position = transform.position;
            _instance.transform.rotation = transform.rotation;
            _instance.transform.localScale = Vector3.one;
            _instance.GetComponent<UITexture>().depth = 
                transform.GetComponentInChildren<UITexture>().depth;

            _assistant = new TileDragAssistant(_instance);
            _assistant.Drag += OnDrag;

            _startDepth = _instance.GetComponent<UITexture>().depth;

            var toolPos = transform.position;
            // For a tool at the origin, normalized is zero and the copy does not move.
            Vector3 moveDelta = toolPos.normalized * MoveDelta;

            // The tweener is kept so that OnDrag and Deactivate can kill it while it runs;
            // otherwise it would keep moving the copy against the user's drag.
            _startTweener = _instance.transform.DOMove(toolPos - moveDelta, 
                                                       0.6f);
        }

        /// <summary>
        /// Runs for every frame in which the assistant moves the copy, not only for the first one.
        /// </summary>
        private void OnDrag() {
            Dragged = true;

            if (! _startTweener.IsComplete())
                _startTweener.Kill();

            _instance.GetComponent<UITexture>().depth = 10;

            if (null != Modified)
                Modified();
        }

        /// <summary>
        /// A null assistant means the tile was never activated or was already deactivated, so
        /// repeat calls do nothing.
        /// </summary>
        public void Deactivate() {
            if (null == _assistant)
                return;

            // For an undragged copy the assistant is detached right away, so touches stop reaching
            // it while it animates back. The lambda keeps its own references to dispose it and
            // destroy the copy after the return tween, even if the tile is activated again.
            if (! Dragged) {
                // Switches the copy to the drag shader for the return animation; Dispose in the
                // completion callback switches it back just before the copy is destroyed.
                _assistant.StartDrag();

                if (! _startTweener.IsComplete())
                    _startTweener.Kill();

                TileDragAssistant assistant = _assistant;
                GameObject instance = _instance;
                _assistant.Drag -= OnDrag;
                _assistant = null;

                // _startPos is the tool position captured in Activate, so the copy slides back
                // over 0.6 s to where it appeared.
                _instance.transform.DOMove(_startPos, 0.6f).
                    OnComplete(() => {
                        assistant.Drag -= OnDrag;
                        assistant.Dispose();

                        GameObject.Destroy(instance);
                    });

                return;
            }

            // A dragged copy is not destroyed: Dispose only restores the default shader, and the
            // copy stays under the attach root.
            _assistant.Dispose();
            _assistant.Drag -= OnDrag;
            _assistant = null;
        }

        public void SetColor(Color color)
        {
            
        }

        /// <summary>
        /// Touches are dropped once Deactivate has cleared the assistant.
        /// </summary>
        public void Interact(Touch3D[] touches) {
            if (null == _assistant)
                return;

            _assistant.Interact(touches);
        }

        /// <summary>
        /// Returns the prefab passed to the constructor, not the spawned copy.
        /// </summary>
        public GameObject GetTileGO()
        {
            return _prefab;
        }
    }

    /// <summary>
    /// Turns touch frames into moves, scales and rotations of one copy. The width and height are
    /// read once, in UITexture units, and are compared with positions in the copy's local space.
    /// </summary>
    class TileDragAssistant: IDisposable {
        public event Action Drag;

        private readonly GameObject _tile;

        private float _width;
        private float _height;

        public TileDragAssistant(GameObject tile) {
            _tile = tile;
            _width = _tile.GetComponent<UITexture>().width;
            _height = _tile.GetComponent<UITexture>().height;
        }

        public void Dispose() {
            if (null != _tile) 
                StopDrag();
        }

        public void StartDrag() {
            _tile.GetComponent<TileShaderAssistant>().StartDrag();
        }

        public void StopDrag() {
            _tile.GetComponent<TileShaderAssistant>().StopDrag();
        }

        /// <summary>
        /// A frame with no touches ends the drag and restores the default shader. If any touch
        /// starts outside the rectangle centred on the local origin (for width 100, local x beyond
        /// ±50), the whole frame is ignored and the shader is left as it is.
        /// </summary>
        public void Interact(Touch3D[] touches) {
            if (null == touches || 0 == touches.Length) {
                StopDrag();

                return;
            }
            
            foreach (var touch in touches) {
                var testLocal = _tile.transform.InverseTransformPoint(touch.From);
                if (testLocal.x > _width / 2 || testLocal.x < -_width / 2 ||
                    testLocal.y > _height / 2 || testLocal.y < -_height / 2)
                    return;
            }

            // Runs on every accepted frame; TileShaderAssistant's guard makes repeated calls
            // harmless.
            StartDrag();

            // Single touch: move the tile.
            if (1 == touches.Length) {
                var touch = touches[0];
                // A touch that has not moved does not count as a drag, so a plain tap never sets
                // Tile.Dragged.
                if (touch.From != touch.To) {
                    _tile.transform.position += touch.To - touch.From;
                    NotifyDrag();
                }

                return;
            }
            
            // Move midpoint to the new position.
            var move = CalcMove(touches[0], touches[1]);
            if (0 < move.sqrMagnitude) {
                _tile.transform.position += move;
                NotifyDrag();
            }
            
            // Scale around origin.
            var scale = _tile.transform.localScale * CalcScale(touches[0], touches[1]);
            // A change that would take any axis to 10 or more is rejected in full; shrinking has
            // no lower limit.
            if (scale.x < 10 && scale.y < 10 && scale.z < 10) {
                _tile.transform.localScale = scale;
            }
            
            // Rotate around local Z axis.
            Vector3 center; float angle;
            if (CalcRotation(touches[0], touches[1], out center, out angle))
                _tile.transform.RotateAround(center, Vector3.forward, angle);
        }

        private void NotifyDrag() {
            if (null != Drag)
                Drag();
        }

        /// <summary>
        /// Move and rotation exclude each other by the dot product: a positive dot means the
        /// fingers move together (move), a negative one means they move apart or around (rotation),
        /// and exactly zero triggers neither. Starts closer than about 0.032 units are also
        /// rejected. Example: moves (1,0)-&gt;(0,1) and (-1,0)-&gt;(0,-1) around centre (0,0) give
        /// 90 and -270 degrees, and Max picks 90.
        /// </summary>
        private bool CalcRotation(Touch3D touch1, Touch3D touch2, 
                                  out Vector3 center, out float angle) {
            // Check if touches are moved in opposite directions compared to the 
            // initial position.
            var dir1 = touch1.To - touch1.From;
            var dir2 = touch2.To - touch2.From;
            if (0 < Vector3.Dot(dir1, dir2) || 
                ((touch1.From - touch2.From).sqrMagnitude < 0.001f)) {
                center = Vector3.zero;
                angle = 0;
                return false;
            }
            
            // Calculate the initial and final angles.
            center = (touch1.From + touch2.From) / 2.0f;
            var angle1 = CalcAngleBetween(center, touch1.From, touch1.To);
            var angle2 = CalcAngleBetween(center, touch2.From, touch2.To);
            angle = System.Math.Max(angle1, angle2);

            return true;
        }

        /// <summary>
        /// Signed difference of two atan2 angles in degrees, using x and y only; it is not wrapped,
        /// so the result lies between -360 and 360.
        /// </summary>
        private float CalcAngleBetween(Vector3 start, Vector3 end1, Vector3 end2) {
            var dir0 = end1 - start;
            var dir1 = end2 - start;
            var atan0 = Mathf.Atan2(dir0.y, dir0.x);
            var atan1 = Mathf.Atan2(dir1.y, dir1.x);
            return (atan1 - atan0) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Example: moves (2,0,0) and (1,1,0) have dot 2, so both shift by their average,
        /// (1.5,0.5,0).
        /// </summary>
        private Vector3 CalcMove(Touch3D touch1, Touch3D touch2) {
            var dir1 = touch1.To - touch1.From;
            var dir2 = touch2.To - touch2.From;

            // Check if dir1 is in the same direction as dir2.
            if (0 >= Vector3.Dot(dir1, dir2))
                return Vector3.zero;

            return (dir1 + dir2) / 2.0f;
        }

        /// <summary>
        /// Ratio of the end distance to the start distance; fingers moving from 2 apart to 3 apart
        /// give 1.5.
        /// </summary>
        private float CalcScale(Touch3D touch1, Touch3D touch2) {
            var startDist = Vector3.Distance(touch1.From, touch2.From);
            // Avoid division by zero.
            if (startDist <= 1e-6f)
                return 1;
            
            var stopDist = Vector3.Distance(touch1.To, touch2.To);
            return stopDist / startDist;
        }
    }
    
    /// <summary>
    /// Caches the UITexture on the first StartDrag and sets the default shader first. StopDrag
    /// returns early until a StartDrag has happened, so it never reaches a null texture.
    /// </summary>
    class TileShaderAssistant: MonoBehaviour {
        [SerializeField] private Shader _defaultShader;
        [SerializeField] private Shader _dragShader;

        public bool Drag { get; private set; }

        private UITexture _texture;

        public void StartDrag() {
            if (Drag)
                return;

            if (null == _texture) {
                _texture = GetComponent<UITexture>();
                _texture.shader = _defaultShader;
            }

            Debug.Log("Start drag. Using shader: " + _dragShader.name);

            _texture.shader = _dragShader;

            Drag = true;
        }

        public void StopDrag() {
            if (! Drag)
                return;

            Debug.Log("Stop drag. Using shader: " + _defaultShader.name);

            _texture.shader = _defaultShader;

            Drag = false;
        }
    }
}
