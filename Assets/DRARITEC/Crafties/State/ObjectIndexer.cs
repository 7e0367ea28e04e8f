using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.UI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// Keeps the movable objects of the scene by unique id, so their state can be saved and
    /// restored, and the characters of the character panel.
    /// </summary>
    public class ObjectIndexer : SceneObject
    {
        [SerializeField]
        private List<CharInfo> _charsInfo = new List<CharInfo>();

        private readonly List<MovableObject> _objects = new List<MovableObject>();
        private readonly PanelState _panelState = new PanelState();

        public IEnumerable<CharInfo> CharsInfo
        {
            get { return _charsInfo; }
        }

        public PanelState PanelState
        {
            get { return _panelState; }
        }

        /// <summary>
        /// The indexed objects that still exist.
        /// </summary>
        public IEnumerable<MovableObject> Objects
        {
            get { return _objects.Where(movable => movable != null); }
        }

        public IEnumerable<MovableObject> AllCharacters
        {
            get { return Objects.OfType<CharacterMovableObject>(); }
        }

        public CharInfo GetCharacterInfo(string id)
        {
            return _charsInfo.FirstOrDefault(info => info.Name == id);
        }

        /// <summary>
        /// With generateIds, every state-serializable component gets a new unique id.
        /// </summary>
        public void IndexMovableObject(MovableObject movable, bool generateIds)
        {
            if (generateIds)
            {
                var index = 0;
                foreach (var component in movable.IterateStateSerializable())
                {
                    SetUniqueIdManually(movable, component, index++);
                }
            }
            if (!_objects.Contains(movable))
            {
                _objects.Add(movable);
            }
        }

        /// <summary>
        /// The indexer lives on the lasting "SceneController": on each load it forgets the old
        /// scene's objects and indexes the new scene's, generating ids for those that have none.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            _objects.RemoveAll(movable => movable == null);
            foreach (var movable in FindObjectsOfType<MovableObject>())
            {
                IndexMovableObject(movable, movable.UniqueId.Guid == null);
            }
        }

        public void OnSpawn(MovableObject movable, SpawnReason reason)
        {
            IndexMovableObject(movable, false);
        }

        public void OnDespawn(MovableObject movable)
        {
            _objects.Remove(movable);
        }

        public void SetUniqueIdManually(MovableObject movable, IStateSerializable component, int index)
        {
            component.UniqueId = new UniqueId { Name = movable.name, Guid = Guid.NewGuid().ToString() };
        }
    }

    /// <summary>
    /// Which scene each panel character is in ("LOC_Panel" while it is in the panel).
    /// </summary>
    public class PanelState
    {
        public readonly Dictionary<string, string> Characters = new Dictionary<string, string>();

        public event Action<string> CharacterSceneChanged;

        public void OnCharacterSceneChanged(string character)
        {
            if (CharacterSceneChanged != null)
            {
                CharacterSceneChanged(character);
            }
        }
    }
}
