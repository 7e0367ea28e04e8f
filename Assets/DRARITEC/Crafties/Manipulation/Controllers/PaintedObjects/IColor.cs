using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects
{
    /// <summary>
    /// An item that carries a paint colour.
    /// </summary>
    public interface IColor
    {
        Color Color { get; }
    }
}
