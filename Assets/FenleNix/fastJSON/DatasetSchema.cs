/*
 * Holds a named schema described by a list of info strings.
 */
using System.Collections.Generic;

namespace FenleNix.fastJSON
{
    public sealed class DatasetSchema
    {
        public List<string> Info { get; set; }

        public string Name { get; set; }
    }
}
