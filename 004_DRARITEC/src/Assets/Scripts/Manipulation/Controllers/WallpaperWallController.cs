using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace Assets.Scripts.Manipulation.Controllers
{
    /// <summary>
    /// A wall that takes wallpaper items dropped on its painted surface.
    /// </summary>
    public class WallpaperWallController : MonoBehaviour
    {
        public void WallPaperAccept(MovableObject movableObject)
        {
        }
    }
}
