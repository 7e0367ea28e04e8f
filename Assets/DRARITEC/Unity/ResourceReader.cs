using System.IO;
using UnityEngine;

namespace DRARITEC.Unity
{
    /// <summary>
    /// Reads text resources. The path may carry the file's extension, which Resources leaves out.
    /// </summary>
    public class ResourceReader
    {
        /// <summary>
        /// Throws FileNotFoundException when there is no such text resource.
        /// </summary>
        public TextReader OpenFile(string resourcePath)
        {
            var asset = Resources.Load<TextAsset>(Path.ChangeExtension(resourcePath, null));
            if (asset == null)
            {
                throw new FileNotFoundException("Resource not found: " + resourcePath);
            }
            return new StringReader(asset.text);
        }
    }
}
