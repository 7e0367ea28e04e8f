// Stands in for Unity's Android bridge (AndroidJavaObject/Class/Proxy, AndroidJNI, AndroidJNIHelper): calls go by Java class name to C# classes marked [JavaClass].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    /// <summary>Marks a class of this assembly as the stand-in for the Java class of that name (statics and constructors).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class JavaClassAttribute : Attribute
    {
        public readonly string Name;
        public JavaClassAttribute(string name) { Name = name; }
    }

    /// <summary>
    /// A reference to a Java object, i.e. to a C# stand-in instance. Methods resolve by Java name (exact, else ignoring
    /// case, so toString reaches ToString) and by argument count and types, as strictly as JNI signatures do.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Type> Classes = typeof(AndroidJavaObject).Assembly.GetTypes()
            .Where(t => t.IsDefined(typeof(JavaClassAttribute), false))
            .ToDictionary(t => t.GetCustomAttribute<JavaClassAttribute>().Name);

        readonly object _target;
        bool _disposed;
        GCHandle _handle;

        public AndroidJavaObject(string className, params object[] args)
            : this(Activator.CreateInstance(ClassFor(className), Unwrap(args)), true) { }

        private protected AndroidJavaObject(object target, bool _) { _target = target; }

        internal static AndroidJavaObject Wrap(object o) { return o == null ? null : o as AndroidJavaObject ?? new AndroidJavaObject(o, true); }

        internal static Type ClassFor(string className)
        {
            Type type;
            if (!Classes.TryGetValue(className, out type)) throw new TypeLoadException("java.lang.ClassNotFoundException: " + className);
            return type;
        }

        internal object Target
        {
            get
            {
                if (_disposed) throw new ObjectDisposedException(GetType().Name, "The Java reference was disposed");
                return _target;
            }
        }

        public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return FromJava<T>(Invoke(false, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(true, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return FromJava<T>(Invoke(true, methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            var type = Target as Type ?? Target.GetType();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(fieldName, flags);
            var property = field == null ? type.GetProperty(fieldName, flags) : null;
            if (field == null && property == null) throw new MissingFieldException("java.lang.NoSuchFieldError: " + type.Name + "." + fieldName);
            return FromJava<T>(field != null ? field.GetValue(null) : property.GetValue(null));
        }

        /// <summary>A handle in the runtime's table of live references, freed by Dispose; AndroidJNIHelper resolves it.</summary>
        public IntPtr GetRawObject()
        {
            // The pointer returned is a GCHandle that only Resolve here can read, not a JNI object
            // reference as in Unity.
            var target = Target;
            if (!_handle.IsAllocated) _handle = GCHandle.Alloc(target);
            return GCHandle.ToIntPtr(_handle);
        }

        public void Dispose()
        {
            _disposed = true;
            if (_handle.IsAllocated) _handle.Free();
        }

        internal static object Resolve(IntPtr raw)
        {
            var target = raw == IntPtr.Zero ? null : GCHandle.FromIntPtr(raw).Target;
            if (target == null) throw new ArgumentException("Not a live Java reference", "raw");
            return target;
        }

        object Invoke(bool isStatic, string name, object[] args)
        {
            var target = Target;
            var type = isStatic ? target as Type ?? target.GetType() : target.GetType();
            var javaArgs = Unwrap(args ?? new object[] { null });
            var flags = BindingFlags.Public | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            var fitting = type.GetMethods(flags).Where(m => Fits(m.GetParameters(), javaArgs)).ToList();
            var method = fitting.FirstOrDefault(m => m.Name == name)
                         ?? fitting.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
            // A missing method throws MissingMethodException here, whereas Unity raises
            // AndroidJavaException with java.lang.NoSuchMethodError.
            if (method == null)
                throw new MissingMethodException("java.lang.NoSuchMethodError: " + type.Name + "." + name + "("
                    + string.Join(", ", javaArgs.Select(a => a == null ? "null" : a.GetType().Name)) + ")");
            try { return method.Invoke(isStatic ? null : target, javaArgs); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == null ? parameters[i].ParameterType.IsValueType : !parameters[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).Target : a).ToArray();
        }

        static T FromJava<T>(object result)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)Wrap(result);
            if (result == null) return default(T);
            if (result is T) return (T)result;
            return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A Java class: static methods and fields of its stand-in.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(ClassFor(className), true) { }
    }

    /// <summary>A C# implementation of a Java interface; the Java stand-ins call it back through Invoke.</summary>
    public class AndroidJavaProxy
    {
        internal readonly string JavaInterface;

        public AndroidJavaProxy(string javaInterface) { JavaInterface = javaInterface; }

        /// <summary>
        /// This default always throws unless a subclass overrides it, whereas Unity's
        /// AndroidJavaProxy finds a C# method of the same name on the proxy by reflection and calls
        /// it.
        /// </summary>
        public virtual AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs)
        {
            throw new MissingMethodException("No proxy method " + JavaInterface + "." + methodName);
        }

        /// <summary>How Java calls the interface: each argument arrives as a Java reference, null stays null.</summary>
        internal AndroidJavaObject JavaCall(string methodName, params object[] args)
        {
            return Invoke(methodName, args.Select(AndroidJavaObject.Wrap).ToArray());
        }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// This does nothing and returns 0, whereas Unity attaches the calling thread to the Java
        /// VM and returns 0 on success.
        /// </summary>
        public static int AttachCurrentThread() { return 0; }
    }

    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            var items = (Array)AndroidJavaObject.Resolve(array);
            var elementType = typeof(ArrayType).GetElementType();
            var result = Array.CreateInstance(elementType, items.Length);
            for (int i = 0; i < items.Length; i++)
                result.SetValue(elementType == typeof(AndroidJavaObject) ? AndroidJavaObject.Wrap(items.GetValue(i)) : items.GetValue(i), i);
            return (ArrayType)(object)result;
        }
    }
}
