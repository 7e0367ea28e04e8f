using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using UnityEngine;

namespace Assets.Scripts.Manipulation.Controllers
{
    /// <summary>
    /// A wall that takes wallpaper items dropped on its painted surface: an item named as a state
    /// of one of the wall's StatesContainers is pasted, becoming that container's state; other items
    /// are ignored.
    /// </summary>
    public class WallpaperWallController : MonoBehaviour
    {
        public void WallPaperAccept(MovableObject movableObject)
        {
            var container = GetComponents<StatesContainer>().FirstOrDefault(c => c.IsPossibleState(movableObject.name));
            if (container != null)
            {
                container.ChangeState(movableObject.name, true);
            }
        }
    }
}
