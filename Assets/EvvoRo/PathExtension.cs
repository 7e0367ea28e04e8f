/*
 * Extension that joins two path parts with Path.Combine, used to build the page paths.
 */
using System.IO;

namespace EvvoRo {
    public static class PathExtension {
        public static string CombinePathWith(this string path1, string path2) {
            return Path.Combine(path1, path2);
        }
    }
}
