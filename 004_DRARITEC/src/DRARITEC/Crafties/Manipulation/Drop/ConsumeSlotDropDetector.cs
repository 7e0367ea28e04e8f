using System;
using DRARITEC.Crafties.Manipulation.Controllers;

namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// A slot that consumes what it holds when its owner's IConsumeDecision agrees (or always,
    /// without one). AcceptEnabled closes it to new objects.
    /// </summary>
    public class ConsumeSlotDropDetector : SlotDropDetector
    {
        private bool _acceptEnabled = true;

        public event Action<MovableObject> OnConsumed;

        public bool AcceptEnabled
        {
            get { return _acceptEnabled; }
            set { _acceptEnabled = value; }
        }

        public override SlotAcceptResult Accept(MovableObject movableObject, out UnityEngine.Vector3 position, AcceptInfo info)
        {
            if (!AcceptEnabled && info.AcceptType == AcceptType.UserAccept)
            {
                position = transform.position;
                return SlotAcceptResult.DontAccept;
            }

            var result = base.Accept(movableObject, out position, info);
            if (result == SlotAcceptResult.Accept)
            {
                Consume();
            }
            return result;
        }

        public void Consume()
        {
            var movableObject = AttachedMovableObject;
            if (movableObject == null)
            {
                return;
            }

            var decision = GetComponentInParent<IConsumeDecision>();
            if (decision == null || decision.NeedToConsume(this, movableObject))
            {
                ConsumeProcess();
            }
        }

        protected virtual void ConsumeProcess()
        {
            if (OnConsumed != null)
            {
                OnConsumed(AttachedMovableObject);
            }
        }
    }
}
