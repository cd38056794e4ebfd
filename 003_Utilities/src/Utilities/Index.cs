/*
 * Gives each distinct value a dense zero-based number in first-seen order, keeping a
 * value-to-number dictionary and a number-to-value list in step.
 */
using System;
using System.Collections.Generic;

namespace Utilities {
	public class Index<T> {
		Dictionary<T, int> lookup = new Dictionary<T, int>();
		List<T> list = new List<T>();

		/// <summary>
		/// Reading an unseen value adds it and returns the next number.
		/// </summary>
		public int this[T obj] {
			get {
				int index;
				if (lookup.TryGetValue(obj, out index))
					return index;

				lookup[obj] = list.Count;
				list.Add(obj);
				return list.Count - 1;
			}
		}

		public void Add(T obj) {
			if (lookup.ContainsKey(obj))
				return;

			lookup[obj] = list.Count;
			list.Add(obj);
		}

		public T this[int index] {
			get {
				return list[index];
			}
		}

		public int Count {
			get {
				return list.Count;
			}
		}

		public IEnumerable<T> Values {
			get {
				return list;
			}
		}
	}
}
