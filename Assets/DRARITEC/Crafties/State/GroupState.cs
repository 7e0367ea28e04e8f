using System;
using System.Collections.Generic;

namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// The saved state of one spawned object: its state-serializable components by their index in
    /// MovableObject.IterateStateSerializable; item 0 is the object itself.
    /// </summary>
    [Serializable]
    public class GroupState
    {
        public Dictionary<int, ComponentState> Items = new Dictionary<int, ComponentState>();
    }

    [Serializable]
    public class ComponentState
    {
        public UniqueId UniqueId;
        public string State;
    }
}
