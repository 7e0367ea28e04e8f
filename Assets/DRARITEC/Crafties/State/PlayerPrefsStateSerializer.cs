using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Spawn;
using Newtonsoft.Json;
using QuaroLor;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// The IStateSerializer on "SceneController": a scene's state is the GroupState of every movable
    /// object ObjectIndexer holds, kept as JSON in PlayerPrefs under
    /// PlayerPrefsStateSerializerHelper.SceneKey(scene).
    /// </summary>
    public class PlayerPrefsStateSerializer : SceneObject, IStateSerializer
    {
        private const string SaveDateKey = "SaveDate";

        private List<string> _gameplayScenes = new List<string>();

        [Dependency]
        public ObjectIndexer ObjectIndexer { private get; set; }

        /// <summary>
        /// The spawner is a scene object of the location, so it is resolved when a state is loaded.
        /// </summary>
        [Dependency]
        public Container Container { private get; set; }

        private MovableObjectSpawner Spawner
        {
            get { return Container.Resolve<MovableObjectSpawner>(); }
        }

        /// <summary>
        /// Which scene each panel character is in is kept as JSON under SceneKey("Panel"): read
        /// back here, written on each change.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            var panel = ObjectIndexer.PanelState;
            var saved = PlayerPrefs.GetString(PlayerPrefsStateSerializerHelper.SceneKey("Panel"), string.Empty);
            if (!string.IsNullOrEmpty(saved))
            {
                foreach (var pair in JsonUtils.GetObjectFromJson<Dictionary<string, string>>(saved, TypeNameHandling.None))
                {
                    panel.Characters[pair.Key] = pair.Value;
                }
            }

            panel.CharacterSceneChanged += character =>
            {
                PlayerPrefs.SetString(PlayerPrefsStateSerializerHelper.SceneKey("Panel"), JsonUtils.GetJsonString(panel.Characters, TypeNameHandling.None));
                PlayerPrefs.Save();
            };
        }

        public void Init(List<string> gameplayScenes)
        {
            _gameplayScenes = gameplayScenes;
        }

        /// <summary>
        /// Also stamps "SaveDate" (unix seconds), which cloud save compares with the cloud copy.
        /// </summary>
        public void Save(string scene)
        {
            var groups = ObjectIndexer.Objects.Select(movable =>
            {
                var group = new GroupState();
                var index = 0;
                foreach (var component in movable.IterateStateSerializable())
                {
                    group.Items[index++] = new ComponentState { UniqueId = component.UniqueId, State = component.State };
                }
                return group;
            }).ToList();

            PlayerPrefs.SetString(PlayerPrefsStateSerializerHelper.SceneKey(scene), JsonUtils.GetJsonString(groups, TypeNameHandling.None));
            PlayerPrefs.SetInt(SaveDateKey, DateTime.UtcNow.ToUnixTimestamp());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// An object of the scene with a saved Guid gets its saved states; a saved object the scene
        /// lacks is spawned from its state; an object of the scene that was not saved (eaten,
        /// despawned) goes. A scene never saved stays as it was built.
        /// </summary>
        public void Load(string scene)
        {
            var saved = PlayerPrefs.GetString(PlayerPrefsStateSerializerHelper.SceneKey(scene), string.Empty);
            if (string.IsNullOrEmpty(saved))
            {
                return;
            }

            var present = ObjectIndexer.Objects.ToList();
            foreach (var group in JsonUtils.GetObjectFromJson<List<GroupState>>(saved, TypeNameHandling.None))
            {
                var guid = group.Items[0].UniqueId.Guid;
                var movable = present.FirstOrDefault(m => guid != null && m.UniqueId.Guid == guid);
                if (movable == null)
                {
                    Spawner.InitializeFromState(group, SpawnReason.Restore);
                    continue;
                }

                present.Remove(movable);
                var components = movable.IterateStateSerializable().ToArray();
                foreach (var item in group.Items)
                {
                    components[item.Key].UniqueId = item.Value.UniqueId;
                    components[item.Key].State = item.Value.State;
                }
            }

            foreach (var movable in present)
            {
                Spawner.Despawn(movable, Ease.Unset);
            }
        }

        public void Reset()
        {
            foreach (var scene in _gameplayScenes)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsStateSerializerHelper.SceneKey(scene));
            }
            PlayerPrefs.Save();
        }
    }
}
