using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects
{
    /// <summary>
    /// The colour a paint item carries.
    /// </summary>
    public class PaintColor : MonoBehaviour, IColor
    {
        [SerializeField] private Color _color = Color.white;

        public Color Color
        {
            get { return _color; }
        }
    }
}
