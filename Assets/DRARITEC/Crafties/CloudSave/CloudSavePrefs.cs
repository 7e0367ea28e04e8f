/*
 * Serializable pair of string and int maps that CloudSaveHelper fills; the private fields hold the
 * data BinaryFormatter writes.
 */
namespace DRARITEC.Crafties.CloudSave
{
    using System.Collections.Generic;
    using System;

    [Serializable]
    public class CloudSavePrefs
    {
        public Dictionary<string, string> StringDictionary { get { return _stringDictionary; } }
        public Dictionary<string, int> IntDictionary { get { return _intDictionary; } }

        private Dictionary<string, int> _intDictionary = new Dictionary<string, int>();
        private Dictionary<string, string> _stringDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Afterwards both getters return null, so any later Add or enumeration through them
        /// throws.
        /// </summary>
        public void Clear()
        {
            _stringDictionary = null;
            _intDictionary = null;
        }
    }
}
