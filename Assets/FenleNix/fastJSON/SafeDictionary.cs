/*
 * Wraps a Dictionary so that every lookup, indexer access and add runs under one private lock,
 * which lets several threads share it. TryGetValue reports a missing key, while the indexer getter
 * throws for one.
 */
using System.Collections.Generic;

namespace FenleNix.fastJSON
{
    internal sealed class SafeDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _Dictionary;
        /// <summary>
        /// This is the single lock object that guards each access to _Dictionary.
        /// </summary>
        private readonly object _Padlock = new object();

        public SafeDictionary(int capacity)
        {
            _Dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public SafeDictionary()
        {
            _Dictionary = new Dictionary<TKey, TValue>();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_Padlock)
            {
               return _Dictionary.TryGetValue(key, out value);
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                lock (_Padlock)
                {
                    return _Dictionary[key];
                }
            }

            set
            {
                lock (_Padlock)
                {
                    // Setting through the indexer overwrites an existing key, unlike Add.
                    _Dictionary[key] = value;
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (_Padlock)
            {
                // A duplicate key is ignored here, so the first value added stays. A concurrent
                // second Add of the same key therefore does not throw.
                if (_Dictionary.ContainsKey(key) == false)
                    _Dictionary.Add(key, value);
            }
        }
    }

}
