// Stand-in for Unity's assets: Resources (files under <output>/Resources/<path>.<ext>; text -> TextAsset, png/jpg -> Texture2D, json -> a ScriptableObject type asked for), TextAsset,
// ScriptableObject, Material, Shader, and WebCamTexture/WebCamDevice (a stand-in camera: devices and frame from EngineHost).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] TextExtensions = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Func<Object>> made = new Dictionary<string, Func<Object>>();

        /// <summary>Not Unity: a Resources asset that is no file here (a plug-in's prefab), made at its first load in each engine run.</summary>
        public static void HostAdd(string path, Func<Object> make) => made[path] = make;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        /// <summary>The asset at the path (file name without extension) of the wanted type; null when missing.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (made.TryGetValue(path, out var make))
            {
                if (!loaded.TryGetValue(path, out var asset) || !Object.Alive(asset)) loaded[path] = asset = make();
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Asset(f, systemTypeInstance)).FirstOrDefault(a => a != null && systemTypeInstance.IsInstanceOfType(a));
        }

        /// <summary>Every object of the type, in the scene (also inactive) or loaded from Resources, as an array of that type.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var all = EngineHost.Objects.SelectMany(g => new Object[] { g }.Concat(g.components)).Concat(loaded.Values)
                .Where(o => Object.Alive(o) && type.IsInstanceOfType(o)).Distinct().ToArray();
            var result = Array.CreateInstance(type, all.Length);
            Array.Copy(all, result, all.Length);
            return (Object[])result;
        }

        static Object Asset(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            // A ScriptableObject asset is kept as JSON of its serialized fields; loading it sends OnEnable, as Unity does.
            var scriptable = ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type);
            var key = scriptable ? file + "|" + type.FullName : file;
            if (loaded.TryGetValue(key, out var known) && Object.Alive(known)) return known;
            Object asset = null;
            if (scriptable)
            {
                asset = (Object)System.Text.Json.JsonSerializer.Deserialize(File.ReadAllText(file), type, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
                type.GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(asset, null);
            }
            else if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
            {
                var tex = new Texture2D(2, 2);
                if (tex.LoadImage(File.ReadAllBytes(file))) asset = tex;
            }
            else if (TextExtensions.Contains(ext)) asset = new TextAsset(File.ReadAllBytes(file));
            else if (ext == ".wav")
            {
                // Canonical PCM header: channels at 22, rate at 24, bits per sample at 34, data size at 40.
                var b = File.ReadAllBytes(file);
                int channels = BitConverter.ToInt16(b, 22), bytes = channels * BitConverter.ToInt16(b, 34) / 8;
                asset = AudioClip.Create("", BitConverter.ToInt32(b, 40) / bytes, channels, BitConverter.ToInt32(b, 24), false);
            }
            if (asset != null) { asset.name = Path.GetFileNameWithoutExtension(file); loaded[key] = asset; }
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        Shader() { }
        /// <summary>Every shader name exists in the stand-in; the same object for the same name.</summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s) || !Alive(s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    public struct WebCamDevice
    {
        /// <summary>Stand-in only: lets the host describe a device (EngineHost.WebCamDevices).</summary>
        public WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public class WebCamTexture : Texture
    {
        readonly int w, h;
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = string.IsNullOrEmpty(deviceName) ? devices.FirstOrDefault().name : deviceName;
            w = requestedWidth > 0 ? requestedWidth : 640; h = requestedHeight > 0 ? requestedHeight : 480;
        }

        public static WebCamDevice[] devices => EngineHost.WebCamDevices.ToArray();
        public string deviceName { get; set; }
        public override int width => w;
        public override int height => h;
        public bool isPlaying { get; private set; }
        public int videoRotationAngle => EngineHost.WebCamRotationAngle;
        public bool videoVerticallyMirrored => EngineHost.WebCamVerticallyMirrored;

        public void Play()
        {
            if (EngineHost.WebCamDevices.Any(d => d.name == deviceName)) isPlaying = true;
            else Debug.LogError("Couldn't find a webcam named '" + deviceName + "'");
        }
        public void Stop() => isPlaying = false;

        public Color[] GetPixels() => GetPixels32().Select(c => (Color)c).ToArray();
        /// <summary>The host's frame (EngineHost.WebCamFrame) scaled to this size, else a red/green gradient.</summary>
        public Color32[] GetPixels32()
        {
            var src = EngineHost.WebCamFrame;
            var result = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    result[y * w + x] = src != null ? (Color32)src.GetPixel(x * src.width / w, y * src.height / h) : new Color32((byte)(255 * x / w), (byte)(255 * y / h), 128, 255);
            return result;
        }
    }
}
