using System;
using UnityEngine;

namespace Logic
{
    /// <summary>
    /// Something that opens and closes, such as the shower; OnOpen reports each opening.
    /// </summary>
    public class OpenCloseController : MonoBehaviour
    {
        [SerializeField]
        private bool _isOpened;

        public event Action<OpenCloseController> OnOpen;

        public bool IsOpened
        {
            get { return _isOpened; }
        }

        public void SetOpened(bool opened)
        {
            _isOpened = opened;
            if (opened && OnOpen != null)
            {
                OnOpen(this);
            }
        }
    }
}
