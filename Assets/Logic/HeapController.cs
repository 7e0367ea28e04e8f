using UnityEngine;

namespace Logic
{
    /// <summary>
    /// A heap of earth that is dug up (Empty) or filled.
    /// </summary>
    public class HeapController : MonoBehaviour
    {
        [SerializeField]
        private HeapState _heapState;

        public HeapState HeapState
        {
            get { return _heapState; }
            set { _heapState = value; }
        }
    }

    public enum HeapState
    {
        Empty,
        Full
    }
}
