using System;
using System.Linq;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.CameraControllers;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using DRARITEC.Crafties.Spawn;
using DRARITEC.Crafties.State;
using UnityEngine;
using static Example.BootScene;

namespace Example
{
    /// <summary>
    /// What every location scene holds, as the Unity scenes do: the "Scroll Controller" rig with the
    /// location's "Main Camera" 10 units behind it, looking along +z; "SCENE_SETTINGS" with the
    /// scroll bounds; the ground (its top at y = 0); the "MovableObjectSpawner" with its prefabs,
    /// kept under an inactive "Prefabs" object as assets are kept out of the scene. A scene builder
    /// calls Build, then adds its own objects with Movable, Static, Slot and States.
    /// </summary>
    public static class LocationScene
    {
        public static readonly Rect Bounds = new Rect(-15, 0, 30, 3);

        static GameObject _prefabs;

        public static void Build(params string[] prefabs)
        {
            var rig = Make("Scroll Controller", null, typeof(ScrollController));
            rig.transform.position = new Vector3(0, 1, 0);
            BootScene.Set(rig.GetComponent<ScrollController>(), "_speedOnDragBorder", new AnimationCurve(new Keyframe(0, 3), new Keyframe(1, 0)));
            var camera = Make("Main Camera", rig, typeof(Camera), typeof(GestureController), typeof(AnimatedZoomHelper));
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 0, -10);
            BootScene.Set(Make("SCENE_SETTINGS", null, typeof(SceneConfig)).GetComponent<SceneConfig>(), "_bounds", Bounds);
            var ground = Make("Ground", null, typeof(BoxCollider)).GetComponent<BoxCollider>();
            ground.center = new Vector3(0, -0.5f, 0);
            ground.size = new Vector3(100, 1, 100);

            var holder = _prefabs = Make("Prefabs", null);
            holder.SetActive(false);
            var spawner = Make("MovableObjectSpawner", null, typeof(MovableObjectSpawner)).GetComponent<MovableObjectSpawner>();
            BootScene.Set(spawner, "_objects", prefabs.Select(name => MakeMovable(name, holder)).ToList());
        }

        /// <summary>A prefab of the spawner, to give components to.</summary>
        public static GameObject Prefab(string name)
        {
            return BootScene.Prefab(_prefabs, name);
        }

        /// <summary>
        /// A movable object placed in the scene, standing on its position, with the unique id the
        /// editor gives it.
        /// </summary>
        public static MovableObject Movable(string name, Vector3 position, params Type[] components)
        {
            var movable = MakeMovable(name, null, components);
            movable.transform.position = position;
            BootScene.Set(movable, "_uniqueId", new UniqueId { Name = name, Guid = name + "-scene" });
            return movable;
        }

        public static GameObject Static(string name, Vector3 position, params Type[] components)
        {
            var go = Make(name, null, new[] { typeof(BoxCollider) }.Concat(components).ToArray());
            go.transform.position = position;
            return go;
        }

        /// <summary>A slot (a unit box) on the owner; T is the slot's kind.</summary>
        public static T Slot<T>(GameObject owner, string name, Vector3 localPosition) where T : SlotDropDetector
        {
            var slot = Make(name, owner, typeof(T), typeof(BoxCollider));
            slot.transform.localPosition = localPosition;
            return slot.GetComponent<T>();
        }

        /// <summary>A states container of the group, with its possible states and current one.</summary>
        public static StatesContainer States(GameObject go, string group, string current, params string[] states)
        {
            var container = go.AddComponent<StatesContainer>();
            BootScene.Set(container, "_containerGroup", group);
            BootScene.Set(container, "_states", states.ToList());
            BootScene.Set(container, "_currentState", current);
            return container;
        }

        /// <summary>A spell's effect object: its Animator at the end of the effect's state, which lasts the seconds.</summary>
        public static GameObject Effect(string name, float seconds)
        {
            var effect = Make(name, null, typeof(Animator), typeof(AnimatorEffect));
            EngineHost.SetAnimatorState(effect.GetComponent<Animator>(), 0, EngineHost.MakeAnimatorState("Base Layer.Cast", 1, length: seconds));
            BootScene.Set(effect.GetComponent<AnimatorEffect>(), "_state", "Cast");
            return effect;
        }

        /// <summary>A paint item carrying its colour.</summary>
        public static MovableObject Paint(string name, Vector3 position, Color color)
        {
            var paint = Movable(name, position, typeof(PaintColor));
            BootScene.Set(paint.GetComponent<PaintColor>(), "_color", color);
            return paint;
        }

        /// <summary>Points of a path placed in the scene under "Path", for SplineWalkers to go along.</summary>
        public static Transform[] Path(params Vector3[] points)
        {
            var path = Make("Path", null);
            return points.Select((point, i) =>
            {
                var t = Make("Point" + i, path).transform;
                t.position = point;
                return t;
            }).ToArray();
        }

        /// <summary>Where a point of the scene is on the screen of the location's camera.</summary>
        public static Vector2 ScreenPoint(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }

        /// <summary>A unit box standing on the object's position, in its "Collision" part, and the same box as its "Put" place
        /// (InteractionDrop) for items dropped on it; a MovableObject unless a kind of it (CharacterMovableObject) is among the components.</summary>
        static MovableObject MakeMovable(string name, GameObject parent, params Type[] components)
        {
            var kind = components.Any(typeof(MovableObject).IsAssignableFrom) ? new Type[0] : new[] { typeof(MovableObject) };
            var movable = (MovableObject)Make(name, parent, kind.Concat(components).ToArray()).GetComponent(typeof(MovableObject));
            var collision = Make("Collision", movable.gameObject, typeof(BoxCollider));
            collision.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            BootScene.Set(movable, "_collision", collision.transform);
            var put = Make("Put", movable.gameObject, typeof(InteractiveDropObject), typeof(BoxCollider));
            put.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            BootScene.Set(movable, "_interactionDrop", put.GetComponent<InteractiveDropObject>());
            return movable;
        }
    }
}
