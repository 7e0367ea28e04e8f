namespace FenleNix.fastJSON
{
    /// <summary>
    /// Formatting options for the JSON Formatter
    /// </summary>
    public sealed class JSONParameters
    {
        /// <summary>
        /// Use the optimized fast Dataset Schema format (default = True)
        /// </summary>
        public bool UseOptimizedDatasetSchema = true;
        /// <summary>
        /// Ues the fast GUID format (default = True)
        /// </summary>
        public bool UseFastGuid = true;
        /// <summary>
        /// Serialize null values to the output (default = True)
        /// </summary>
        public bool SerializeNullValues = true;
        /// <summary>
        /// Use the UTC date format (default = True)
        /// </summary>
        public bool UseUTCDateTime = true;
        /// <summary>
        /// Show the readonly properties of types in the output (default = False)
        /// </summary>
        public bool ShowReadOnlyProperties = false;
        /// <summary>
        /// Use the $types extension to optimise the output json (default = True)
        /// </summary>
        public bool UsingGlobalTypes = true;
        /// <summary>
        /// Ignore case when processing json and deserializing 
        /// </summary>
        public bool IgnoreCaseOnDeserialize = false;
        /// <summary>
        /// Anonymous types have read only properties 
        /// default - False
        /// </summary>
        public bool EnableAnonymousTypes = false;

        /// <summary>
        /// Enable json extensions  - $types, $type, $map ...
        /// default - True
        /// </summary>
        public bool UseExtensions = true;

        /// <summary>
        /// Use escaped unicode in the output (default = True)
        /// </summary>
        public bool UseEscapedUnicode = true;

        /// <summary>
        /// Fix Items
        /// </summary>
        public void FixValues()
        {
            // Only ever turns options off: with UseExtensions false, UsingGlobalTypes is forced
            // false, and with it true nothing changes. Call this after setting options and before
            // using them.
            if (UseExtensions == false) // turn off conflicting settings
            {
                // Global types rely on the $types extension, so they cannot stay on when
                // extensions are off.
                UsingGlobalTypes = false;
            }
        }
    }
}
