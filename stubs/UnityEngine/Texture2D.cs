// Stand-in for Unity's Texture and Texture2D: real RGBA pixels (origin bottom-left), PNG/JPG read through StbImageSharp, PNG written through StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public partial class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        int w, h;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        /// <summary>
        /// mipmap and linear are ignored and the texture holds a single level of pixels, whereas
        /// Unity builds a mipmap chain when mipmap is true and treats the data as linear color when
        /// linear is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { Init(width, height, format); }

        void Init(int width, int height, TextureFormat fmt) { w = width; h = height; format = fmt; pixels = new Color32[w * h]; }

        public override int width => w;
        public override int height => h;
        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; } = true;

        internal override Object Clone(Transform parent)
        {
            var copy = (Texture2D)base.Clone(parent);
            copy.pixels = (Color32[])pixels.Clone();
            return copy;
        }

        void CheckReadable() { if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts."); }
        int Wrap(int v, int size) => wrapMode == TextureWrapMode.Repeat ? ((v % size) + size) % size : Math.Max(0, Math.Min(v, size - 1));
        int Index(int x, int y) => Wrap(y, h) * w + Wrap(x, w);
        /// <summary>
        /// Only RGB24 changes stored colours (alpha set to 255); formats such as Alpha8, RGB565 or
        /// ARGB4444 keep full 8-bit RGBA here, whereas Unity stores them at that format's reduced
        /// precision.
        /// </summary>
        Color32 Store(Color32 c) { if (format == TextureFormat.RGB24) c.a = 255; return c; }

        public Color GetPixel(int x, int y) { CheckReadable(); return pixels[Index(x, y)]; }
        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = pixels[(y + j) * w + x + i];
            return r;
        }
        public Color32[] GetPixels32() { CheckReadable(); return (Color32[])pixels.Clone(); }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckReadable();
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) pixels[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            CheckReadable();
            if (colors.Length != pixels.Length) throw new UnityException("SetPixels32 called with invalid number of pixels in the array");
            for (int i = 0; i < colors.Length; i++) pixels[i] = Store(colors[i]);
        }

        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        /// <summary>
        /// Apart from marking the texture unreadable this does nothing and updateMipmaps is
        /// ignored; in Unity, Apply uploads the pixel changes to the GPU and can rebuild mipmaps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            Init(img.Width, img.Height, data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 ? TextureFormat.RGB24 : TextureFormat.RGBA32);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    pixels[y * w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            isReadable = !markNonReadable;
            return true;
        }

        byte[] TopDownBytes()
        {
            CheckReadable();
            var bytes = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = pixels[(h - 1 - y) * w + x];
                    int d = (y * w + x) * 4;
                    bytes[d] = c.r; bytes[d + 1] = c.g; bytes[d + 2] = c.b; bytes[d + 3] = c.a;
                }
            return bytes;
        }

        public byte[] EncodeToPNG()
        {
            using (var s = new MemoryStream())
            {
                new ImageWriter().WritePng(TopDownBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
                return s.ToArray();
            }
        }
    }
}
