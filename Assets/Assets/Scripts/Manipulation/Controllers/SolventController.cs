using UnityEngine;

namespace Assets.Scripts.Manipulation.Controllers
{
    /// <summary>
    /// Marks an item as solvent, which clears the paint of surfaces that allow it.
    /// </summary>
    public class SolventController : MonoBehaviour
    {
    }
}
