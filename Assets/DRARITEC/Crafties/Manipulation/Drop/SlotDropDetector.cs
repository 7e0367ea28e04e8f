using System;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Spawn;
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

        [Dependency]
        public MovableObjectSpawner Spawner { private get; set; }

        public event Action<SlotDropDetector, MovableObject> OnSlotAcceptCallback;

        public MovableObject AttachedMovableObject { get; private set; }

        /// <summary>
        /// Looked up no higher than the movable object the slot is part of, so a seated character's
        /// hand does not ask the seat's owner.
        /// </summary>
        private ISlotAcceptor Acceptor
        {
            get
            {
                var acceptor = GetComponentInParent<ISlotAcceptor>();
                var owner = GetComponentInParent<MovableObject>();
                return acceptor == null || owner == null || ((Component)acceptor).transform.IsChildOf(owner.transform) ? acceptor : null;
            }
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
                OnAttached();
                OnAccepted(movableObject);
            }
            return result;
        }

        /// <summary>
        /// What the slot does with an object once it holds it, before Accepted is raised.
        /// </summary>
        protected virtual void OnAttached()
        {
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

        /// <summary>
        /// The held object is despawned, and the slot is free at once.
        /// </summary>
        public void DestroyAttachedObject()
        {
            if (AttachedMovableObject != null)
            {
                Spawner.Despawn(AttachedMovableObject);
                AttachedMovableObject = null;
            }
        }
    }
}
