/*
 * Keeps a set of objects only through weak references, so members drop out once they are collected
 * elsewhere. Enumeration and CopyTo skip dead entries, but Count includes them until
 * CleanUpReferences removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
	public sealed class WeakSet<T> : ICollection<T> where T : class
	{
		private readonly HashSet<WeakReference> items = new HashSet<WeakReference>();

		public void CleanUpReferences()
		{
			var deadRefs = items.Where(weak => !weak.IsAlive).ToList();
			foreach (var weak in deadRefs)
				items.Remove(weak);
		}
		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// Each call makes a new WeakReference, and these compare by reference, so adding the
			// same object twice stores two entries.
			items.Add(new WeakReference(item));
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool Contains(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return items.Select(weak => (T)weak.Target).Any(strong => ReferenceEquals(strong, item) || item.Equals(strong));
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (var target in this)
				array[arrayIndex++] = target;
		}

		public bool Remove(T item)
		{
			WeakReference actualReference = null;
			foreach (var weak in items)
			{
				var target = (T)weak.Target;
				// The loop runs to the end, so the last matching entry is the one removed, and
				// only one entry goes per call.
				if (ReferenceEquals(target, item) || item.Equals(target))
					actualReference = weak;
			}
			if (actualReference != null)
			{
				items.Remove(actualReference);
				return true;
			}
			return false;
		}

		public int Count { get { return items.Count; } }
		public bool IsReadOnly { get { return false; } }

		public IEnumerator<T> GetEnumerator()
		{
			return items.Select(weak => (T)weak.Target).Where(target => target != null).GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
