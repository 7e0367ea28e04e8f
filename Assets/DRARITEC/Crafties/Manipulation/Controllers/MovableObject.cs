using System;
using System.Collections.Generic;
using System.Globalization;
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
        private string _savedSlot;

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

        /// <summary>
        /// Where the object is: "x;y;z", and for an object held in a slot also the slot, as
        /// "guid|path" below the movable object with that guid, or "|path" from the scene root.
        /// The object goes back into a restored slot in its next Update, once every object of the
        /// restored scene exists.
        /// </summary>
        public string State
        {
            get
            {
                var p = transform.position;
                var state = string.Join(";", new[] { p.x, p.y, p.z }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)).ToArray());
                var slot = transform.parent == null ? null : transform.parent.GetComponent<SlotDropDetector>();
                if (slot != null && slot.AttachedMovableObject == this)
                {
                    var owner = slot.GetComponentInParent<MovableObject>();
                    state += ";" + (owner == null ? "" : owner.UniqueId.Guid) + "|" + PathBelow(slot.transform, owner == null ? null : owner.transform);
                }
                return state;
            }
            set
            {
                var parts = value.Split(';');
                transform.position = new Vector3(
                    float.Parse(parts[0], CultureInfo.InvariantCulture),
                    float.Parse(parts[1], CultureInfo.InvariantCulture),
                    float.Parse(parts[2], CultureInfo.InvariantCulture));
                _savedSlot = parts.Length > 3 ? parts[3] : null;
            }
        }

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

        private void Update()
        {
            if (_savedSlot == null)
            {
                return;
            }

            var reference = _savedSlot.Split('|');
            _savedSlot = null;
            GameObject slotObject;
            if (reference[0].Length == 0)
            {
                slotObject = GameObject.Find("/" + reference[1]);
            }
            else
            {
                var owner = FindObjectsOfType<MovableObject>().FirstOrDefault(m => m.UniqueId.Guid == reference[0]);
                var slotTransform = owner == null ? null : owner.transform.Find(reference[1]);
                slotObject = slotTransform == null ? null : slotTransform.gameObject;
            }

            var slot = slotObject == null ? null : slotObject.GetComponent<SlotDropDetector>();
            if (slot != null)
            {
                Vector3 position;
                slot.Accept(this, out position, new AcceptInfo { AcceptType = AcceptType.ForceAccept });
                transform.position = position;
            }
        }

        private static string PathBelow(Transform transform, Transform root)
        {
            var path = transform.name;
            for (var t = transform.parent; t != null && t != root; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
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
