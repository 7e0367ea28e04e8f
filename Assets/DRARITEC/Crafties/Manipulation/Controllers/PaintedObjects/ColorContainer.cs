/*
 * Keeps an object's paint colour as plain fields and writes it to and reads it from
 * invariant-culture text, so a saved colour reads back the same on any device locale.
 */
using System.Globalization;
using System.Linq;
using DRARITEC.Crafties.State;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects
{
    /// <summary>
    /// The paint colour of an object: replaced by ApplyColor, mixed by ChangeColor, and saved with
    /// the object's states as "r;g;b;a".
    /// </summary>
    public class ColorContainer : MonoBehaviour, IStateSerializable
    {
        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private UniqueId _uniqueId = new UniqueId();

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public UniqueId UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        public string State
        {
            get
            {
                // The "R" round-trip format with the invariant culture parses back to the same
                // float, so opaque white saves as "1;1;1;1".
                return string.Join(";", new[] { _color.r, _color.g, _color.b, _color.a }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)).ToArray());
            }
            set
            {
                // The value needs at least four numbers: only the first four are used, and fewer
                // makes the indexing below throw.
                var parts = value.Split(';').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                _color = new Color(parts[0], parts[1], parts[2], parts[3]);
            }
        }

        public void ApplyColor(Color color)
        {
            Color = color;
        }

        public void ChangeColor(Color color)
        {
            // The current colour is blended with the new one, so repeated calls keep mixing rather
            // than replacing.
            Color = ColorBlender.ColorBlender.Blend(Color, color);
        }
    }
}
