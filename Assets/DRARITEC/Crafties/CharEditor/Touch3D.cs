/*
 * Pairs an input touch with its start and end positions, which the tile hit tests treat as world
 * points.
 */
namespace DRARITEC.Crafties.CharEditor
{
    using DRARITEC.Crafties.UserInput;
    using UnityEngine;

    class Touch3D
    {
        public DRARITEC.Crafties.UserInput.Touch Touch { get; set; }
        public Vector3 From { get; set; }
        public Vector3 To { get; set; }

        public Touch3D()
        {
        }
    }
}
