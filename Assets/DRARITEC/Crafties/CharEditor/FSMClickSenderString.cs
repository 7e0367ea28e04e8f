using NodeCanvas.StateMachines;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// An NGUI click on this object sends the event to the UI state machine with the object's name
    /// as the value, e.g. "OnCharSelected" with the character clicked.
    /// </summary>
    public class FSMClickSenderString : SceneObject
    {
        [UnityEngine.SerializeField]
        private string _eventName;

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { private get; set; }

        public void SetEventName(string eventName)
        {
            _eventName = eventName;
        }

        public void OnClick()
        {
            UiFsm.SendEvent(_eventName, name);
        }
    }
}
