using System.IO;
using UnityEngine;

namespace QuaroLor
{
  /// <summary>
  /// Banner pictures and videos kept as files under the cache folder, by file name.
  /// </summary>
  internal static class PictureCache
  {
    private static string Folder => Path.Combine(Application.temporaryCachePath, "QuaroLor");

    /// <summary>
    /// Full path of the cached file, or null when it is not cached.
    /// </summary>
    public static string GetPathByFilename(string filename)
    {
      if (string.IsNullOrEmpty(filename))
      {
        return null;
      }

      var path = Path.Combine(Folder, filename);
      return File.Exists(path) ? path : null;
    }

    public static void PutTextureWithFilename(string filename, Texture2D texture)
    {
      Put(filename, texture.EncodeToPNG());
    }

    public static void PutVideoWithFilename(string filename, byte[] bytes)
    {
      Put(filename, bytes);
    }

    private static void Put(string filename, byte[] bytes)
    {
      Directory.CreateDirectory(Folder);
      File.WriteAllBytes(Path.Combine(Folder, filename), bytes);
    }
  }
}
