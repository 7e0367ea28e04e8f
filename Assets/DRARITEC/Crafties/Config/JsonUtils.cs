/*
 * Thin wrappers over Newtonsoft's JsonConvert that build settings from a type-name mode and an
 * optional contract resolver. ItemsConfig reads MainConfig through GetObjectFromJson with
 * TypeNameHandling.All.
 */
namespace DRARITEC.Crafties.Config
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public static class JsonUtils
    {
        /// <summary>
        /// Defaults to TypeNameHandling.All, so type names are written into the JSON and read back
        /// from it.
        /// </summary>
        public static string GetJsonString(object input, TypeNameHandling typeNameHandling = TypeNameHandling.All,
                                           IContractResolver contractResolver = null)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = typeNameHandling,
                ContractResolver = contractResolver
            };

            // Output is indented, and a null resolver leaves Newtonsoft's default contract
            // resolution in place.
            return JsonConvert.SerializeObject(input, Formatting.Indented, settings);
        }

        public static T GetObjectFromJson<T>(String input, TypeNameHandling typeNameHandling = TypeNameHandling.All,
                                             IContractResolver contractResolver = null)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = typeNameHandling,
                ContractResolver = contractResolver
            };

            // Under TypeNameHandling.All, "$type" entries in the input pick the concrete types
            // created. Where none is given, the declared type is used.
            return JsonConvert.DeserializeObject<T>(input, settings);
        }
    }
}
