using System;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// One tool of the character editor (pen, eraser, tiles, photo camera, photo album). The editor
    /// activates one tool at a time and feeds it the frame's touches.
    /// </summary>
    interface ITextureEditorTool
    {
        ToolType ToolType { get; }

        /// <summary>
        /// Fired when the tool has changed the picture.
        /// </summary>
        event Action Modified;

        /// <summary>
        /// transform is the panel button that chose the tool; tileNumber indexes the tile prefabs
        /// for the tiles tool and is -1 for the others.
        /// </summary>
        void Activate(Transform transform, int tileNumber = -1);

        void Deactivate();

        void SetColor(Color color);

        /// <summary>
        /// The touches of this frame in world space; null or empty when no finger is down.
        /// </summary>
        void Interact(Touch3D[] touches);
    }
}
