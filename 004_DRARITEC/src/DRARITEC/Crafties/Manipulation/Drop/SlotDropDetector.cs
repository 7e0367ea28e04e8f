using System;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Statistics;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// A place on an interactive object that holds one movable object. The owner's ISlotAcceptor,
    /// if any, decides what it takes; without one it takes anything.
    /// </summary>
    public class SlotDropDetector : InteractiveDropObject
    {
        [Dependency]
        public StatsCollector Stats { private get; set; }

        public event Action<SlotDropDetector, MovableObject> OnSlotAcceptCallback;

        public MovableObject AttachedMovableObject { get; private set; }

        private ISlotAcceptor Acceptor
        {
            get { return GetComponentInParent<ISlotAcceptor>(); }
        }

        /// <summary>
        /// Offers the object to the slot; position is where an accepted object goes.
        /// </summary>
        public virtual SlotAcceptResult Accept(MovableObject movableObject, out Vector3 position, AcceptInfo info)
        {
            position = transform.position;
            var acceptor = Acceptor;
            var result = SlotAcceptResult.Accept;
            if (acceptor != null)
            {
                if (info.AcceptType == AcceptType.ForceAccept)
                {
                    acceptor.OnForceAccept(movableObject, this);
                }
                else
                {
                    result = acceptor.OnSlotAccept(movableObject, this);
                }
            }

            if (result == SlotAcceptResult.Accept)
            {
                AttachedMovableObject = movableObject;
                movableObject.transform.SetParent(transform, true);
                if (info.AcceptType == AcceptType.UserAccept)
                {
                    Stats.SlotUsed(this, movableObject);
                }
                if (OnSlotAcceptCallback != null)
                {
                    OnSlotAcceptCallback(this, movableObject);
                }
                OnAccepted(movableObject);
            }
            return result;
        }

        /// <summary>
        /// The held object leaves the slot, and the owner is told.
        /// </summary>
        public virtual void Reject()
        {
            var movableObject = AttachedMovableObject;
            if (movableObject == null)
            {
                return;
            }

            FakeReject();
            var acceptor = Acceptor;
            if (acceptor != null)
            {
                acceptor.OnSlotRejected(movableObject, this);
            }
        }

        /// <summary>
        /// The held object leaves the slot without the owner being told.
        /// </summary>
        public void FakeReject()
        {
            if (AttachedMovableObject != null && AttachedMovableObject.transform.parent == transform)
            {
                AttachedMovableObject.transform.SetParent(null, true);
            }
            AttachedMovableObject = null;
        }

        public void DestroyAttachedObject()
        {
            if (AttachedMovableObject != null)
            {
                Destroy(AttachedMovableObject.gameObject);
                AttachedMovableObject = null;
            }
        }
    }
}
