using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Sways the objects held in its slots as if they floated (in water, under the shower).
    /// </summary>
    public class FloatingSlotAnimator : MonoBehaviour
    {
    }
}
