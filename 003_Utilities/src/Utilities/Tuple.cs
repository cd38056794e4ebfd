/*
 * Holds any number of objects and compares two instances item by item, so they can serve as
 * composite keys.
 */
using System;

namespace Utilities
{
    public class Tuple
    {
        private object[] items;
        public Tuple(params object[] items)
        {
            this.items = items;
        }

        public object this[int index]
        {
            get { return items[index]; }
        }

        public override bool Equals(object obj)
        {
            Tuple tuple = obj as Tuple;
            if (tuple == null)
                return false;
            if (tuple.items.Length != items.Length)
                return false;

            for (int i = 0; i < items.Length; i++)
            {
                // Requires the same length and pairwise Equals, compared in position order.
                if (!items[i].Equals(tuple.items[i]))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            for (int i = 0; i < items.Length; i++)
            {
                // XOR ignores order, so (1, 2) and (2, 1) hash alike even though Equals tells them
                // apart.
                hashCode = hashCode ^ items[i].GetHashCode();
            }
            return hashCode;
        }
    }
}
