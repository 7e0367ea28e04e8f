using DRARITEC.Crafties.Animation;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// The point of a character that its hint bubble points at.
    /// </summary>
    public class HintTarget : MonoBehaviour
    {
        public Vector3 GetPosition(HandLessCharAnimationController animationController)
        {
            return transform.position;
        }
    }
}
