using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.State;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// An object the player can drag. Its item rules come from the items config under its name.
    /// </summary>
    public class MovableObject : InteractiveObject, IStateSerializable
    {
        [SerializeField]
        private Transform _graphics;

        [SerializeField]
        private Transform _collision;

        [SerializeField]
        private InteractiveDropObject _interactionDrop;

        [SerializeField]
        private UniqueId _uniqueId = new UniqueId();

        private ItemType? _itemCurrentFlags;

        [Dependency]
        public IItemsConfig ItemsConfig { private get; set; }

        public event Action<MovableObject> OnDragStartedCallback;
        public event Action<MovableObject, DropInfo> OnDragFinishedCallback;
        public event Action<MovableObject> OnPlacedCallback;
        public event Action<InteractiveObject> InteractionComplete;

        public UniqueId UniqueId
        {
            get { return _uniqueId; }
            set { _uniqueId = value; }
        }

        public string State { get; set; }

        /// <summary>
        /// When set, a drag on this object grabs that object instead.
        /// </summary>
        public MovableObject RerouteMovableObject { get; set; }

        public bool PhysicsEnabled { get; private set; }

        /// <summary>
        /// The item's type flags, from the items config until set.
        /// </summary>
        public ItemType ItemCurrentFlags
        {
            get
            {
                if (_itemCurrentFlags == null)
                {
                    _itemCurrentFlags = ItemsConfig.GetItemInfo(name).Type;
                }
                return _itemCurrentFlags.Value;
            }
            set { _itemCurrentFlags = value; }
        }

        /// <summary>
        /// The visual root, which spawning and despawning scale.
        /// </summary>
        public ObjectPart Graphics
        {
            get { return new ObjectPart(_graphics != null ? _graphics : transform); }
        }

        public ObjectPart Collision
        {
            get { return new ObjectPart(_collision != null ? _collision : transform); }
        }

        /// <summary>
        /// Where other items are dropped on this one; its object is the "Put" cursor.
        /// </summary>
        public InteractiveDropObject InteractionDrop
        {
            get { return _interactionDrop; }
        }

        public IEnumerable<StateChange> GetStateChangesWith(string otherObjectName)
        {
            List<StateChange> changes;
            return ItemsConfig.GetItemInfo(name).StateChanges.TryGetValue(otherObjectName, out changes)
                ? changes
                : Enumerable.Empty<StateChange>();
        }

        public void EnablePhysics(bool enable)
        {
            PhysicsEnabled = enable;
        }

        /// <summary>
        /// The components T of this object and its children, leaving out those of movable objects
        /// held in its slots.
        /// </summary>
        public IEnumerable<T> GetIOControllerChildrens<T>()
        {
            return GetComponentsInChildren<T>(true)
                .Where(c => ((Component)(object)c).GetComponentInParent<MovableObject>() == this);
        }

        /// <summary>
        /// The saved components in a fixed order; index 0 is this object.
        /// </summary>
        public IEnumerable<IStateSerializable> IterateStateSerializable()
        {
            return new IStateSerializable[] { this }
                .Concat(GetIOControllerChildrens<IStateSerializable>().Where(c => c != (IStateSerializable)this));
        }

        public void OnDragStarted()
        {
            if (OnDragStartedCallback != null)
            {
                OnDragStartedCallback(this);
            }
        }

        public void OnDragFinished(DropInfo dropInfo)
        {
            if (OnDragFinishedCallback != null)
            {
                OnDragFinishedCallback(this, dropInfo);
            }
        }

        public void OnPlaced()
        {
            if (OnPlacedCallback != null)
            {
                OnPlacedCallback(this);
            }
        }

        public void OnInteractionComplete(InteractiveObject otherObject)
        {
            if (InteractionComplete != null)
            {
                InteractionComplete(otherObject);
            }
        }
    }

    /// <summary>
    /// A part of a movable object: its graphics or its collision.
    /// </summary>
    public class ObjectPart
    {
        public ObjectPart(Transform transform)
        {
            Transform = transform;
        }

        public Transform Transform { get; private set; }

        public GameObject GameObject
        {
            get { return Transform.gameObject; }
        }
    }
}
