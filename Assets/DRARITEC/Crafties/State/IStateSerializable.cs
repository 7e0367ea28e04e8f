using System;

namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// A component whose state is saved with its scene under its UniqueId.
    /// </summary>
    public interface IStateSerializable
    {
        UniqueId UniqueId { get; set; }

        string State { get; set; }
    }

    /// <summary>
    /// Name is the object's prefab name; Guid is null until the object is indexed.
    /// </summary>
    [Serializable]
    public class UniqueId
    {
        public string Name;
        public string Guid;
    }
}
