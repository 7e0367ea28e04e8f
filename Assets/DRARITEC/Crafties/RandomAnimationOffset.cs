/*
 * Sets the Animator's "offset" parameter to a random value in [0, 1] on Start.
 */
namespace DRARITEC.Crafties
{
    using UnityEngine;

    class RandomAnimationOffset : MonoBehaviour
    {
        public void Start()
        {
            var animator = GetComponent<Animator>();
            animator.SetFloat("offset", Random.value);
        }
    }
}
