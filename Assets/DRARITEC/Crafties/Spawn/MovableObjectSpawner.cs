/*
 * Creates and removes movable scene objects by prefab name, with scale tweens and physics
 * handling, and tells the ObjectIndexer about each spawn and despawn. Spawn and SpawnRandom look
 * up a prefab in the serialized list, then instantiate it, index it and report the spawn.
 * InitializeFromState rebuilds an object from a saved GroupState by copying ids and states into
 * its serializable components. Despawn marks every child SceneObject Destroying, notifies the
 * indexer and optionally tweens; FinalizeDespawn then marks them Destroyed and destroys the
 * GameObject. StaticObjectSpawner does the same scale-in and scale-out for plain GameObjects
 * without indexing.
 */
namespace DRARITEC.Crafties.Spawn
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using DRARITEC.Unity;
    using Manipulation.Controllers;
    using State;
    using UnityDI;
    using UnityDI.SceneObjectBinding;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class MovableObjectSpawner : SceneObject
    {
        [SerializeField]
        private List<MovableObject> _objects;
        
        [SerializeField]
        private float _spawnTime = 1.0f;

        [SerializeField]
        private float _despawnTime = 1.0f;

        public AnimationCurve FloatAnimation;

        public GameObject ForestFloatingEffectPrefab;
        public GameObject ForestFloatingOnlySlotEffectPrefab;

        public GameObject InteractionEffectPrefab;
        
        public GameObject BirdCurvePrefab;

        public GameObject BlobShadowPrefab;

        [Dependency]
        public ObjectIndexer ObjectIndexer { private get; set; }

        private void OnDestroy()
        {
            this._objects.Clear();
        }
        
        private MovableObject FindSpawnObject(string pname)
        {
            // The lookup matches prefab names exactly. An unknown name logs an error and returns
            // null.
            for (var i=0; i< this._objects.Count; i++)
                if (this._objects[i].name == pname)
                    return this._objects[i];
            Debug.LogError("Not found gameObject: "+ pname);
            return null;
        }

        private MovableObject InternalSpawn(MovableObject movableObjectPrefab, Vector3 pos, Ease ease, PhysicsSpawnState physicState, bool index)
        {
            // A null prefab returns null, which is how a failed name lookup reaches every caller.
            if (movableObjectPrefab == null)
                return null;
            var movable = movableObjectPrefab.InstantiatePrefab<MovableObject>();
            if (index)
            {
                this.ObjectIndexer.IndexMovableObject(movable, true);
            }

            movable.transform.position = pos;
            // Disabled turns physics off during the tween and back on at its end; DisableOnFinish
            // turns it off and leaves it off. With Ease.Unset there is no tween callback, so
            // physics stays off for both states.
            if (physicState == PhysicsSpawnState.Disabled || physicState == PhysicsSpawnState.DisableOnFinish)
            {
                movable.EnablePhysics(false);
            }

            // With Ease.Unset the object appears at full scale and its LifeCycle is left as it
            // was. Otherwise it grows from zero over _spawnTime and becomes Alive on completion.
            if (ease != Ease.Unset)
            {
                movable.LifeCycle = LifeCycle.Spawning;
                movable.Graphics.Transform.localScale = Vector3.zero;
                movable.Graphics.Transform.DOScale(Vector3.one, _spawnTime).SetEase(ease).OnComplete(() =>
                {
                    if (physicState == PhysicsSpawnState.Disabled)
                    {
                        movable.EnablePhysics(true);
                    }

                    movable.LifeCycle = LifeCycle.Alive;
                });
            }

            return movable;
        }

        public MovableObject SpawnRandom(string[] elements, Vector3 position)
        {
            // The int overload of Random.Range excludes the maximum, so any index from 0 to
            // Length-1 can be chosen. An empty array makes the index 0 and throws.
            return Spawn(elements[Random.Range(0, elements.Length)], position, Ease.OutQuint, PhysicsSpawnState.Disabled, SpawnReason.User);
        }
        
        public MovableObject Spawn(string pname, Vector3 pos, Ease ease = Ease.OutQuint, PhysicsSpawnState physicState = PhysicsSpawnState.Disabled, SpawnReason reason = SpawnReason.User)
        {
            // The object is indexed as soon as it is instantiated. OnSpawn follows with the
            // reason, after position, physics and tween setup.
            var movable = this.InternalSpawn(this.FindSpawnObject(pname), pos, ease, physicState, true);
            if (movable == null)
                return null;
            this.ObjectIndexer.OnSpawn(movable, reason);
            return movable;
        }

        public MovableObject InitializeFromState(GroupState group, SpawnReason spawnReason)
        {
            // The prefab name comes from the first item, so the group must hold at least one item.
            // The object is placed at the origin with no tween and without indexing, because its
            // ids come from the saved state below.
            var movable = this.InternalSpawn(this.FindSpawnObject(group.Items[0].UniqueId.Name), Vector3.zero, Ease.Unset, PhysicsSpawnState.Disabled, false);
            if (movable == null)
                return null;
            var stateSerializableComponents = movable.IterateStateSerializable().ToArray();

            foreach (var state in group.Items)
            {
                // state.Key is a position in the order IterateStateSerializable yields components;
                // for example, key 2 writes into the third component, so saved keys must match
                // that order.
                stateSerializableComponents[state.Key].UniqueId = state.Value.UniqueId;
                stateSerializableComponents[state.Key].State = state.Value.State;
            }

            for (var i = 0; i < stateSerializableComponents.Length; i++)
            {
                if (stateSerializableComponents[i].UniqueId.Guid == null)
                {
                    // it was object, which was saved on editor but never was on the game.
                    // now it's loaded and IDs was re-generated for it
                    // it should be re-indexed
                    this.ObjectIndexer.SetUniqueIdManually(movable, stateSerializableComponents[i], i);
                }
            }

            // OnSpawn runs only after every id and state has been assigned.
            this.ObjectIndexer.OnSpawn(movable, spawnReason);
            return movable;
        }

        public void Despawn(MovableObject movable, Ease ease = Ease.OutQuint, bool tweening = true)
        {
            if (movable.InteractionDrop != null)
            {
                // when object despawns, we must hide this Sprite
                // especially for cursor "Put" 
                movable.InteractionDrop.gameObject.SetActive(false);
            }
            
            // Physics and collision go off at once, so the object no longer collides while it
            // shrinks.
            movable.EnablePhysics(false);
            movable.Collision.GameObject.SetActive(false);
            var components = movable.GetComponentsInChildren<SceneObject>();
            foreach (var component in components)
            {
                component.LifeCycle = LifeCycle.Destroying;
            }
            
            // The indexer drops the object at the start of despawn, before any tween and before
            // destruction.
            this.ObjectIndexer.OnDespawn(movable);
            if (ease !=  Ease.Unset)
            {
                // With tweening false the scale goes to one instead of zero, so an object at full
                // size keeps its size for _despawnTime and is then destroyed.
                movable.Graphics.Transform.DOScale(tweening ? Vector3.zero : Vector3.one, _despawnTime).SetEase(ease).OnComplete(() => this.FinalizeDespawn(movable));
            }
            else
            {
                this.FinalizeDespawn(movable);
            }
        }

        /// <summary>
        /// Finalizes despawn. Really destroys game objects.
        /// </summary>
        public void FinalizeDespawn(MovableObject movable)
        {
            // Child SceneObjects are collected again at call time, so children added during the
            // tween are marked Destroyed too.
            var components = movable.GetComponentsInChildren<SceneObject>();
            foreach (var component in components)
            {
                component.LifeCycle = LifeCycle.Destroyed;
            }

            Destroy(movable.gameObject);
        }

        /// <summary>
        /// Создание SFX и VFX в случае успешной "сборки" модели.
        /// </summary>
        /// <param name="prefab">RuntimePrefab.</param>
        /// <param name="pos">Позиция в 3d, там где уже лежат предметы.</param>
        public void CreateEffects(GameObject prefab, Vector3 pos)
        {
            // Only instantiates and positions the effect; nothing here tweens or removes it.
            var instance = prefab.InstantiatePrefab();
            instance.transform.position = pos;
        }
    }

    public static class StaticObjectSpawner
    {
        /// <summary>
        /// Uses a fixed one-second tween instead of _spawnTime, and touches neither the indexer nor
        /// LifeCycle.
        /// </summary>
        public static GameObject Spawn(GameObject prefab, Vector3 pos, Ease ease = Ease.OutQuint)
        {
            var instance = prefab.InstantiatePrefab();
            instance.transform.position = pos;

            if (ease != Ease.Unset)
            {
                instance.transform.localScale = Vector3.zero;
                instance.transform.DOScale(Vector3.one, 1.0f).SetEase(ease);
            }

            return instance;
        }

        public static void Despawn(GameObject go, Ease ease = Ease.OutQuint)
        {
            var components = go.GetComponentsInChildren<SceneObject>();
            foreach (var component in components)
            {
                component.LifeCycle = LifeCycle.Destroying;
            }
            
            if (ease !=  Ease.Unset)
            {
                // Shrinks to zero over one second, then destroys.
                go.transform.DOScale(Vector3.zero, 1.0f).SetEase(ease).OnComplete(() => FinalizeDespawn(go));
            }
            else
            {
                FinalizeDespawn(go);
            }
        }

        private static void FinalizeDespawn(GameObject go)
        {
            var components = go.GetComponentsInChildren<SceneObject>();
            foreach (var component in components)
            {
                component.LifeCycle = LifeCycle.Destroyed;
            }
            
            GameObject.Destroy(go);
        }
    }
}
