using System.Collections.Generic;

namespace Utilities {
	// Keeps track of the top N items, sorting them by quality as it goes
	public class BestItemsSorter<T> where T : System.IComparable<T> {
		public int MaxSize { get; private set; }
		public List<T> BestItems { get; private set; }

		public BestItemsSorter(int maxSize) {
			MaxSize = maxSize;
			BestItems = new List<T>(maxSize);
		}

		public void AddIfBetter(T item) {
			if(BestItems.Count < MaxSize) {
				AddInOrder(item);
			} else {
				if(BetterThanWorst(item)) {
					BestItems.RemoveAt(MaxSize - 1);
					// Recursion runs once: the removal frees a slot, so the Count check then takes
					// the AddInOrder branch.
					AddIfBetter(item);
				}
			}
		}

		/// <summary>
		/// Only to be called when the list is full of items, returns false if candidate matches or is worse than worst item
		/// </summary>
		private bool BetterThanWorst(T item) {
			return item.CompareTo(BestItems[MaxSize - 1]) > 0;
		}

		private void AddInOrder(T item) {
			if(BestItems.Count > 0) {
				for(int i = 0; i < BestItems.Count; ++i) {
					// Strictly greater inserts ties after existing equals, so earlier items keep
					// their place among equals.
					if(item.CompareTo(BestItems[i]) > 0) {
						BestItems.Insert(i, item);
						return;
					}
				}
			}
			BestItems.Add(item);
		}
	}
}
