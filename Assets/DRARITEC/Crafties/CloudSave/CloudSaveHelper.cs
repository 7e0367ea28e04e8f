/*
 * Converts between PlayerPrefs scene saves and a byte array for cloud storage. PrepareDataToSave
 * reads the saved string for each listed scene, plus the SaveDate int, into a CloudSavePrefs and
 * binary-serializes it. PrepareDataToLoad reverses this, and OverrideSave writes the scene strings
 * back into PlayerPrefs. Deserializing goes through SaveDataBinder, which accepts only the
 * requested root type and mscorlib generic collection types whose type arguments are string or
 * int, and throws on any other type.
 */
namespace DRARITEC.Crafties.CloudSave
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using State;
    using UnityEngine;

    public static class CloudSaveHelper
    {
        public const string SaveFileName = "Papermates.save";

        /// <summary>
        /// A scene with no local save is stored as an empty string. Restoring writes whatever keys
        /// the data holds, so names added here round-trip without other changes.
        /// </summary>
        private static readonly List<string> _scenes = new List<string>()
        {
            "LOC_AriRoom",
            "LOC_Forest",
            "LOC_Garden",
            "Panel",
            "LOC_Kitchen",
            "LOC_RepairRoom"
        };
        
        public static byte[] PrepareDataToSave()
        {
            var prefs = new CloudSavePrefs();
            foreach (var sceneName in _scenes)
            {
                var saveScene = PlayerPrefs.GetString(PlayerPrefsStateSerializerHelper.SceneKey(sceneName), string.Empty);
                prefs.StringDictionary.Add(sceneName, saveScene);
            }

            // GetInt gives 0 when no SaveDate has been stored.
            prefs.IntDictionary.Add("SaveDate", PlayerPrefs.GetInt("SaveDate"));
            return BinarySerializeObject(prefs);
        }

        public static CloudSavePrefs PrepareDataToLoad(byte[] data)
        {
            return BinaryDeserializeObject<CloudSavePrefs>(data);
        }

        /// <summary>
        /// Only string entries are written back, empty ones included; SaveDate is not restored
        /// locally.
        /// </summary>
        public static void OverrideSave(CloudSavePrefs sceneData)
        {
            foreach (var kvPair in sceneData.StringDictionary)
            {
                PlayerPrefs.SetString(PlayerPrefsStateSerializerHelper.SceneKey(kvPair.Key), kvPair.Value);
            }
        }

        public static byte[] BinarySerializeObject(object objectToSerialize)
        {
            using(var memoryStream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(memoryStream, objectToSerialize);
                return memoryStream.ToArray();
            }
        }

        public static T BinaryDeserializeObject<T>(byte[] serializedType)
        {
            using(var memoryStream = new MemoryStream(serializedType))
            {
                var formatter = new BinaryFormatter();
                // A disallowed type raises a SerializationException from the binder, and the cast
                // fails only if the root object is of another type.
                formatter.Binder = new SaveDataBinder(typeof(T));
                return (T) formatter.Deserialize(memoryStream);
            }
        }

        private sealed class SaveDataBinder : SerializationBinder
        {
            private static readonly string[] AllowedTypeArguments = { "System.String", "System.Int32" };

            private readonly Type _rootType;
            private readonly string _rootTypeName;

            public SaveDataBinder(Type rootType)
            {
                _rootType = rootType;
                _rootTypeName = rootType.FullName;
            }

            /// <summary>
            /// Returning null lets the formatter resolve the type from its own names; for example,
            /// a Dictionary of string to int from mscorlib passes, and so do its comparer and
            /// key-value-pair types built on string or int.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == _rootTypeName)
                    return _rootType;

                if (null != assemblyName &&
                    (assemblyName == "mscorlib" || assemblyName.StartsWith("mscorlib,", StringComparison.Ordinal)) &&
                    null != typeName && typeName.StartsWith("System.Collections.Generic.", StringComparison.Ordinal) &&
                    HasAllowedTypeArguments(typeName))
                    return null;

                throw new SerializationException("Unexpected type in save data: " + typeName);
            }

            /// <summary>
            /// Takes the text from the first '[' and splits it on brackets and commas, skipping the
            /// assembly name and the Version, Culture and PublicKeyToken tokens, so that only type
            /// names are left to check. A name without '[' is non-generic and passes.
            /// </summary>
            private static bool HasAllowedTypeArguments(string typeName)
            {
                int start = typeName.IndexOf('[');
                if (start < 0)
                    return true;

                var parts = typeName.Substring(start).Split(new[] { '[', ']', ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var part in parts)
                {
                    var token = part.Trim();
                    if (token.Length == 0 || token == "mscorlib" ||
                        token.StartsWith("Version=", StringComparison.Ordinal) ||
                        token.StartsWith("Culture=", StringComparison.Ordinal) ||
                        token.StartsWith("PublicKeyToken=", StringComparison.Ordinal))
                        continue;

                    if (Array.IndexOf(AllowedTypeArguments, token) < 0)
                        return false;
                }

                return true;
            }
        }
    }
}
