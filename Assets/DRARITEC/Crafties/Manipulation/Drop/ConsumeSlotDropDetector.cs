using System;
using System.Linq;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Interfaces;
using DRARITEC.Crafties.Manipulation.StatesContainers;

namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// A slot that consumes what it holds when its owner's IConsumeDecision agrees (or always,
    /// without one). AcceptEnabled closes it to new objects. Consuming applies the held item's
    /// state change keyed by this slot's name (From: a current state of the item, or "" for an
    /// item without states); an item the change does not keep (KeepSecond, DestroyBoth) is eaten
    /// (IEatable) or despawned.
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

            return base.Accept(movableObject, out position, info);
        }

        /// <summary>
        /// A new object is consumed at once, so Accepted reports it consumed.
        /// </summary>
        protected override void OnAttached()
        {
            Consume();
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
            var movableObject = AttachedMovableObject;
            var containers = movableObject.GetIOControllerChildrens<StatesContainer>().ToArray();
            var change = movableObject.GetStateChangesWith(name).FirstOrDefault(sc => containers.Length == 0
                ? string.IsNullOrEmpty(sc.From)
                : containers.Any(c => c.CheckCondition(sc.From)));
            if (change == null)
            {
                return;
            }

            foreach (var container in containers.Where(c => c.CheckCondition(change.From)))
            {
                if (string.IsNullOrEmpty(change.To) || container.IsPossibleState(change.To))
                {
                    container.ChangeState(change.To, true);
                }
            }
            change.Sound.Play(transform);

            if (OnConsumed != null)
            {
                OnConsumed(movableObject);
            }

            if (change.KeepStatus == StateChangeKeepStatus.KeepSecond || change.KeepStatus == StateChangeKeepStatus.DestroyBoth)
            {
                var eatable = movableObject.GetComponentInChildren<IEatable>();
                if (eatable != null)
                {
                    eatable.OnEat();
                }
                else
                {
                    DestroyAttachedObject();
                }
            }
        }
    }
}
