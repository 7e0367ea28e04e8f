/*
 * Swap exchanges two variables through a temporary. Try and TryFunc run a delegate and turn a
 * thrown exception into a false or default result, passing the exception to an optional handler.
 * XmlUtils saves and loads class objects as XML files named path/filename.xml, e.g. path "Data"
 * and filename "save" give "Data/save.xml".
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using DRARITEC.Generic.Extensions;
using UnityEngine;

namespace DRARITEC.Generic
{
    public static class Utils
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T buf = a;
            a = b;
            b = buf;
        }

        public static bool Try(Action action, Action<Exception> onFail = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // Any exception is caught, handed to onFail through the Dispatch extension, and
                // reported as false.
                onFail.Dispatch(ex);
                return false;
            }

            return true;
        }

        public static T TryFunc<T>(Func<T> action, Action<Exception> onFail = null)
        {
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                onFail.Dispatch(ex);
            }

            // Reached only after a failure, so a caller cannot tell a failed call from one that
            // itself returned default.
            return default;
        }
    }

    // ReSharper disable once InconsistentNaming
    public class XmlUtils
    {
        private const string XmlPostfix = ".xml";

        public static void SaveFile<T>(string path, string filename, T obj) where T : class
        {
            string fullPath = $"{path}/{filename}{XmlPostfix}";

            // The folder is created first because FileMode.Create below creates or overwrites the
            // file but not its directory.
            if (Directory.Exists(path) == false)
                Directory.CreateDirectory(path);

            using (FileStream fs = new FileStream(fullPath, FileMode.Create))
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace keeps the serializer from
                // writing the xsi and xsd namespace declarations on the root.
                xns.Add(string.Empty, string.Empty);

                xs.Serialize(fs, obj, xns);

                fs.Flush();
                fs.Close();
            }
        }
        public static T LoadFile<T>(string path, string filename)
            where T : class, new()
        {
            string fullPath = $"{path}/{filename}{XmlPostfix}";

            // A missing folder or file is logged and yields null rather than an exception.
            if (Directory.Exists(path) == false || File.Exists(fullPath) == false)
            {
                Debug.LogError($"Couldn't find file \"{filename + XmlPostfix}\" at \"{path}\"!");
                return null;
            }

            return ReadFromStream<T>(new FileStream(fullPath, FileMode.Open));
        }

        public static T ReadFromStream<T>(Stream stream)
            where T : class, new()
        {
            T result;

            // The stream is disposed here, so callers hand over ownership; LoadFile relies on this
            // to close its FileStream.
            using (stream)
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));
                XmlSerializerNamespaces xns = new XmlSerializerNamespaces();
                xns.Add(string.Empty, string.Empty);

                // DTDs are skipped and no external resources are resolved while reading.
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(stream, settings))
                    result = xs.Deserialize(reader) as T;

                stream.Flush();
                stream.Dispose();
            }

            return result;
        }
    }
}
