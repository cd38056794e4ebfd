/*
 * Caches values by key, holding every added value weakly in a dictionary and the most recently
 * used ones strongly in a list. At most size values are pinned; the rest survive only while other
 * code references them. Get checks the list, then the weak map, then builds the value with func
 * and stores it through Add. One lock guards both collections.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
	/// <summary>
	/// Weak least-recently-used cache. It holds weak references, so objects don't
	/// persist unless it is stated to do so.
	/// </summary>
	/// <typeparam name="TKey">The key of the cache</typeparam>
	/// <typeparam name="TValue">The items stored item in the cache</typeparam>
	public sealed class WeakMRUCache<TKey, TValue> where TValue : class
	{
		private readonly int size;
		/// <summary>
		/// Index 0 is the most recently used entry. With size 2, adding A, B and C leaves C, B here
		/// and A only weakly held.
		/// </summary>
		private readonly List<KeyValuePair<TKey, TValue>> strong = new List<KeyValuePair<TKey, TValue>>();
		private readonly Dictionary<TKey, WeakReference> weak = new Dictionary<TKey, WeakReference>();
		private readonly object syncHandle = new object();

		public WeakMRUCache(int size)
		{
			this.size = size;
		}

		/// <summary>An unbounded cache: every value stays held until RemoveKey.</summary>
		public WeakMRUCache() : this(int.MaxValue)
		{
		}

		public TValue Get(TKey key, Func<TKey, TValue> func)
		{
			TValue ret;

			lock (syncHandle)
			{
				for (var i = 0; i < strong.Count; i++)
				{
					if (strong[i].Key.Equals(key))
					{
						var item = strong[i];
						if (i > 0)
						{
							strong.RemoveAt(i);
							strong.Insert(0, item);
						}
						return item.Value;
					}
				}

				ret = null;
				WeakReference wr;
				if (weak.TryGetValue(key, out wr))
				{
					var o = wr.Target;
					// A collected entry is removed here, which lets the following Add reuse the
					// key, since Dictionary.Add throws on a key already present.
					if (o == null)
						weak.Remove(key);
					else
						ret = o as TValue;
				}

				if (ret == null && func != null)
				{
					ret = func(key);
					Add(key, ret);
				}
			}

			return ret;
		}

		public void Add(TKey key, TValue value)
		{
			lock (syncHandle)
			{
				weak.Add(key, new WeakReference(value));
				// With a size of zero or less, nothing is held strongly.
				if (size > 0)
				{
					strong.Insert(0, new KeyValuePair<TKey, TValue>(key, value));
					if (strong.Count > size)
						strong.RemoveRange(size, strong.Count - size);
				}
			}
		}

		public IEnumerable<KeyValuePair<TKey, TValue>> Entries
		{
			get
			{
				List<KeyValuePair<TKey, WeakReference>> snapshot;
				// The copy is taken under the lock and enumerated outside it, so callers can
				// iterate while others use the cache. Only values still alive are yielded.
				lock (syncHandle)
					snapshot = new List<KeyValuePair<TKey, WeakReference>>(weak);
				foreach (var kvp in snapshot)
				{
					var result = kvp.Value.Target;
					if (result != null)
						yield return new KeyValuePair<TKey, TValue>(kvp.Key, result as TValue);
				}
			}
		}

		public void RemoveKey(TKey key)
		{
			lock (syncHandle)
			{
				foreach (var kvp in strong)
					if (kvp.Key.Equals(key))
					{
						// The break right after Remove matters, because continuing the foreach
						// over the changed list would throw.
						strong.Remove(kvp);
						break;
					}

				weak.Remove(key);
			}
		}
	}
}
