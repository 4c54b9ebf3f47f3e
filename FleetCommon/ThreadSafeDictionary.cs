using System;
using System.Collections.Generic;
using System.Linq;

namespace FleetCommon
{
    /// <summary>
    /// A dictionary that the connection, timer and UI threads share; every call takes its lock.
    /// </summary>
    public class ThreadSafeDictionary<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        /// <summary>
        /// Gives the value of the key, or null where the key is missing.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (items)
                {
                    TValue value;
                    return items.TryGetValue(key, out value) ? value : null;
                }
            }
        }

        public void Add(TKey key, TValue value)
        {
            lock (items)
            {
                items[key] = value;
            }
        }

        public bool Contains(TKey key)
        {
            lock (items)
            {
                return items.ContainsKey(key);
            }
        }

        public void Delete(TKey key)
        {
            lock (items)
            {
                items.Remove(key);
            }
        }

        public void Clear()
        {
            lock (items)
            {
                items.Clear();
            }
        }

        public List<TValue> ToList()
        {
            lock (items)
            {
                return items.Values.ToList();
            }
        }

        /// <summary>
        /// Runs the action on each value, over a copy, so that the action may change the dictionary.
        /// </summary>
        public void ForEach(Action<TValue> action)
        {
            ToList().ForEach(action);
        }
    }
}
