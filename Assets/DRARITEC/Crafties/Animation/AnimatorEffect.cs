using System;
using System.Collections;
using UnityEngine;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// The effect of a spell: plays its Animator's state and calls onFinished once the state has
    /// played through.
    /// </summary>
    public class AnimatorEffect : MonoBehaviour, IEffect
    {
        [SerializeField] private string _state;

        public void Play(Action onFinished)
        {
            var animator = GetComponent<Animator>();
            animator.Play(_state, 0, 0f);
            StartCoroutine(WaitPlayed(animator, onFinished));
        }

        private IEnumerator WaitPlayed(Animator animator, Action onFinished)
        {
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            onFinished();
        }
    }
}
