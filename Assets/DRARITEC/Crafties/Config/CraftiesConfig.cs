/*
 * Inspector-tuned distances exposed read-only; FreeVersion is a constant true whatever the scene
 * holds.
 */
namespace DRARITEC.Crafties.Config
{
    using UnityEngine;
    
    public class CraftiesConfig : MonoBehaviour
    {
        public float DragDistance { get { return _dragDistance; } }
        public float MaxSceneDepth { get { return _maxSceneDepth; } }
        public float ClosestObjectDistance { get { return _closestObjectDistance; } }

        public static bool FreeVersion { get { return true; } } 

        [SerializeField] private float _dragDistance = 5;
        [SerializeField] private float _maxSceneDepth = 5;
        [SerializeField] private float _closestObjectDistance = 4.3f;
    }
}
