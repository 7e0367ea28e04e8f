// Stand-in for the UnityDI container: registrations by type and key, lazy scene-object lookups, [Dependency] property injection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityDI
{
    /// <summary>Marks a settable property (any setter visibility) to be filled by BuildUp; the name picks a keyed registration.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute() { }
        public DependencyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class ContainerException : Exception
    {
        public ContainerException(string message) : base(message) { }
    }

    public class Container
    {
        readonly Dictionary<(Type, string), Func<object>> providers = new Dictionary<(Type, string), Func<object>>();

        public void RegisterInstance<T>(T instance, string name = null) => providers[(typeof(T), name)] = () => instance;

        public void RegisterSingleton<T>(string name = null) where T : new() => RegisterSingleton<T, T>(name);
        public void RegisterSingleton<TI, T>(string name = null) where T : TI, new()
        {
            object single = null;
            providers[(typeof(TI), name)] = () =>
            {
                if (single == null) { single = new T(); BuildUp(single); }
                return single;
            };
        }

        public void RegisterType<T>(string name = null) where T : new() => RegisterType<T, T>(name);
        public void RegisterType<TI, T>(string name = null) where T : TI, new()
            => providers[(typeof(TI), name)] = () => BuildUp(new T());

        /// <summary>Bound to the component T on the GameObject at <paramref name="path"/> (as GameObject.Find takes it),
        /// looked up on each Resolve unless SceneDependentCache holds a live one.</summary>
        public void RegisterSceneObject<T>(string path, string name = null)
            => providers[(typeof(T), name)] = () => SceneDependentCache.Get(typeof(T), name, () => GameObject.Find(path)?.GetComponent(typeof(T)));

        public T Resolve<T>(string name = null) => (T)Resolve(typeof(T), name);

        public object Resolve(Type type, string name = null)
        {
            if (!providers.TryGetValue((type, name), out var provide))
                throw new ContainerException("Type " + type.FullName + (name == null ? "" : " named \"" + name + "\"") + " is not registered");
            return provide();
        }

        /// <summary>Fills every [Dependency] property of the object, those declared in its base classes too. Returns the object.</summary>
        public object BuildUp(object obj)
        {
            for (var t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var dep = p.GetCustomAttribute<DependencyAttribute>();
                    var set = p.GetSetMethod(true);
                    if (dep == null) continue;
                    if (set == null) throw new ContainerException("Dependency " + t.Name + "." + p.Name + " has no setter");
                    set.Invoke(obj, new[] { Resolve(p.PropertyType, dep.Name) });
                }
            return obj;
        }
    }

    /// <summary>Scene objects found by the container. Clear() drops them (GameMain does it on each level load); a cached
    /// object that has been destroyed is looked up again.</summary>
    public static class SceneDependentCache
    {
        static readonly Dictionary<(Type, string), object> cache = new Dictionary<(Type, string), object>();

        public static void Clear() => cache.Clear();

        internal static object Get(Type type, string name, Func<object> find)
        {
            if (cache.TryGetValue((type, name), out var found) && !(found is UnityEngine.Object o && o == null)) return found;
            found = find();
            if (found is UnityEngine.Object u && u == null) found = null;
            if (found != null) cache[(type, name)] = found; else cache.Remove((type, name));
            return found;
        }
    }

    /// <summary>The container GameMain builds; it becomes the one SceneObjects inject from.</summary>
    public class SceneObjectBuilder : Container
    {
        public SceneObjectBuilder() { SceneObjectBinding.SceneObject.Builder = this; }
    }
}
