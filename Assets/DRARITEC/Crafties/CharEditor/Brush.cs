/*
 * Paints strokes by instantiating copies of a sprite prefab under attachRoot: a dot where a touch
 * begins, and a stretched, rotated segment between each later touch's previous and current
 * positions. Modified is raised once for every touch processed. SetColor tints the prefab's
 * sprite, so later copies take that color.
 */
using System;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    class Brush : ITextureEditorTool
    {
        private UISprite _sprite;
        private GameObject _prefab;
        private GameObject _attachRoot;
        private int _spriteSize;

        public ToolType ToolType
        {
            get;
            private set;
        }

        private Color _color = Color.red;

        //Constructor
        public Brush(GameObject prefab, GameObject attachRoot, ToolType toolType)
        {
            _prefab = prefab;
            // This is the prefab's own sprite, so changing its color changes the template that new
            // instances copy.
            _sprite = prefab.GetComponent<UISprite>();
            // The sprite height is used as the brush thickness.
            _spriteSize = _sprite.height;
            _attachRoot = attachRoot;

            ToolType = toolType;
        }

        public void Activate(Transform transform, int tileNumber = -1)
        {
            _sprite.color = _color;
        }

        public void Deactivate()
        {
        }

        public void SetColor(Color color)
        {
            _color = color;
            _sprite.color = color;
        }

        public event Action Modified;

        public void Interact(Touch3D[] touches)
        {
            if (touches == null)
                return;

            foreach (var t in touches)
            {
                if (t.Touch.TouchFirstFrame)
                {
                    Point(t.To);
                }
                else
                {
                    // Zero-length moves draw nothing but still raise Modified below.
                    if (t.From != t.To)
                    {
                        Line(t.From, t.To);
                    }
                }
                var tempHandler = Modified;
                if (tempHandler != null)
                {
                    tempHandler.Invoke();
                }
            }
        }

        private void Point(Vector3 pos)
        {
            var instance = GameObject.Instantiate(_prefab);

            // The instance is parented first and then given a world position, so touch positions
            // are in world space.
            instance.transform.parent = _attachRoot.transform;

            instance.transform.position = pos;
            instance.transform.localScale = Vector3.one;
        }

        private void Line(Vector3 from, Vector3 to)
        {
            var instance = GameObject.Instantiate(_prefab);
            UISprite lineSprite = instance.GetComponent<UISprite>();
            instance.transform.parent = _attachRoot.transform;
            instance.transform.localScale = Vector3.one;
            instance.transform.position = (from + to) / 2;

            // The length is measured in the instance's local space, so the width is in sprite
            // units even when the parent is scaled. For example, a local distance of 100 with a
            // brush size of 20 gives a width of 120.
            var localFrom = lineSprite.transform.InverseTransformPoint(from);
            var localTo = lineSprite.transform.InverseTransformPoint(to);

            // Adding one brush size lets consecutive segments overlap at their ends.
            lineSprite.width = (int)(localTo - localFrom).magnitude + _spriteSize;

            // Turns the sprite's +X axis to point along the stroke.
            lineSprite.transform.rotation = Quaternion.FromToRotation(Vector3.right, (to-from).normalized);
        }
    }
}
