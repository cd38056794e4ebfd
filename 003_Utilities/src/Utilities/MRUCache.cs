/*
 * Memoizes func for up to size of the most recently used keys. Entries are kept in a list ordered
 * from most to least recent: a hit moves its entry to the front, and a miss computes the value,
 * inserts it at the front and trims the tail. Lookups are linear scans using the stored key's
 * Equals.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public class MRUCache<TKey, TValue> where TValue : class
    {
        List<KeyValuePair<TKey, TValue>> cache = new List<KeyValuePair<TKey, TValue>>();
        Func<TKey, TValue> func;
        int size;

        public MRUCache(int size, Func<TKey, TValue> func)
        {
            this.size = size;
            this.func = func;
        }

        public TValue Get(TKey key)
        {
            for (int x = 0; x < cache.Count; ++x)
            {
                if (cache[x].Key.Equals(key))
                {
                    KeyValuePair<TKey, TValue> current = cache[x];
                    if (x > 0)
                    {
                        cache.RemoveAt(x);
                        cache.Insert(0, current);
                    }

                    return current.Value;
                }
            }

            TValue result = func(key);

            // A size of zero or less caches nothing, so func runs on every call. Null results are
            // cached like any other.
            if (size > 0)
            {
                cache.Insert(0, new KeyValuePair<TKey, TValue>(key, result));

                if (cache.Count > size)
                {
                    cache.RemoveRange(size, cache.Count - size);
                }
            }

            return result;
        }

        public IEnumerable<KeyValuePair<TKey, TValue>> Entries
        {
            // Exposes the live list, most recent first.
            get { return cache; }
        }

        public void RemoveKey(TKey key)
        {
            foreach (var kvp in cache)
            {
                if (kvp.Key.Equals(key))
                {
                    cache.Remove(kvp);
                    // Stopping right after Remove keeps the foreach from continuing over a
                    // modified list.
                    break;
                }
            }
        }
    }
}
