using System;
using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Switch
{
    /// <summary>
    /// A switch with an open and a closed position, shown by the animator's bool "Closed";
    /// SwitchCallback reports each change.
    /// </summary>
    public class AnimationOpenCloseSwitch : InteractiveObjectController
    {
        [SerializeField]
        private bool _closed;

        public event Action<bool> SwitchCallback;

        public bool Closed
        {
            get { return _closed; }
        }

        public void Toggle()
        {
            _closed = !_closed;
            var animator = GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.SetBool("Closed", _closed);
            }
            if (SwitchCallback != null)
            {
                SwitchCallback(_closed);
            }
        }
    }
}
