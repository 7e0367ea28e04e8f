using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// While ApplyAlign is set, keeps its object aligned to the path it moves along.
    /// </summary>
    public class AlignHelper : MonoBehaviour
    {
        public bool ApplyAlign { get; set; }
    }
}
