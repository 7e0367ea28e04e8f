/*
 * Makes the most recently started handler the only one that reacts to Escape, the Android back
 * key. In Start it disables every other enabled handler and remembers them. Each frame, on Escape,
 * it sends OnClick to its own UIButton. When it is destroyed it re-enables the handlers it
 * disabled, so the handlers behave like a stack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    [RequireComponent(typeof(UIButton))]
    class AndroidBackButtonHandler : MonoBehaviour
    {
        private List<AndroidBackButtonHandler> _lowerHandlers = new List<AndroidBackButtonHandler>();

        public void Start()
        {
            var handlers = FindObjectsOfType<AndroidBackButtonHandler>();
            foreach (var handler in handlers)
            {
                if (handler == this || !handler.enabled)
                {
                    continue;
                }
                handler.enabled = false;
                _lowerHandlers.Add(handler);
            }
        }

        public void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Android back button pressed");
                GetComponent<UIButton>().SendMessage("OnClick");
            }
        }

        public void OnDestroy()
        {
            foreach (var handler in _lowerHandlers)
                handler.enabled = true;
        }
    }
}
