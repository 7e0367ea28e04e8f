using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects
{
    /// <summary>
    /// The paint colour of an object: replaced by ApplyColor, mixed by ChangeColor.
    /// </summary>
    public class ColorContainer : MonoBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public void ApplyColor(Color color)
        {
            Color = color;
        }

        public void ChangeColor(Color color)
        {
            Color = ColorBlender.ColorBlender.Blend(Color, color);
        }
    }
}
