/*
 * Keeps a character's body pose and animator flags in step. SetBodyState records the pose, writes
 * its number to the animator and then tells listeners, while SetEvent and UnsetEvent switch named
 * bools through the handler. The handler is built on first use, and Update advances it only once
 * it exists.
 */
using System;
using System.Collections.Generic;
using DRARITEC.Unity.AnimationUtils;
using UnityEngine;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// Drives a character's Animator: body states from _bodyStates, events as animator bools, and
    /// state handlers through Handler, which is updated every frame.
    /// </summary>
    public class HandLessCharAnimationController : MonoBehaviour
    {
        private const string BodyStateParameter = "BodyState";

        [SerializeField]
        private List<CharacterBodyState> _bodyStates = new List<CharacterBodyState> { CharacterBodyState.Stand };

        private AnimatorStateHandler _handler;

        public event Action<HandLessCharAnimationController, CharacterBodyState> OnBodyStateChangedCallback;

        public CharacterBodyState BodyState { get; private set; }

        public AnimatorStateHandler Handler
        {
            get
            {
                // Built lazily from the first Animator under this object, so any member that
                // touches Handler creates it.
                if (_handler == null)
                {
                    _handler = new AnimatorStateHandler(GetComponentInChildren<Animator>());
                }
                return _handler;
            }
        }

        /// <summary>
        /// True when this character's animator has the pose.
        /// </summary>
        public bool HasBodyState(CharacterBodyState state)
        {
            // Only reports; SetBodyState does not check this list before setting a pose.
            return _bodyStates.Contains(state);
        }

        public void SetBodyState(CharacterBodyState state)
        {
            BodyState = state;
            // The enum's ordinal is written, so Fishing sends 2; the callback fires even when the
            // state is unchanged.
            Handler.Animator.SetInteger(BodyStateParameter, (int)state);
            if (OnBodyStateChangedCallback != null)
            {
                OnBodyStateChangedCallback(this, state);
            }
        }

        public void SetEvent(string eventName)
        {
            Handler[eventName] = true;
        }

        public void UnsetEvent(string eventName)
        {
            Handler[eventName] = false;
        }

        protected virtual void Update()
        {
            if (_handler != null)
            {
                _handler.Update();
            }
        }
    }
}
