/*
 * Aligns two lists by their longest common subsequence, using a caller-supplied predicate so the
 * element types can differ. Find fills a table of LCS lengths for every pair of prefixes, then
 * backtracks from both ends. The result has one entry per element of listA: the index in listB it
 * is matched to, or -1. The lists, table and result are instance state overwritten by each Find,
 * so one instance cannot serve two Find calls at once.
 */
using System.Collections.Generic;

namespace Utilities
{
    public class LongestCommonSubsequenceFinder<AType, BType>
    {
        List<int> result = new List<int>();

        List<AType> listA;
        List<BType> listB;
        AreEqual areEqual;

        int[,] table;

        /// <summary>
        /// Finds the longest common subsequecne
        /// </summary>
        /// <param name="listA">sequence A</param>
        /// <param name="listB">sequence B</param>
        /// <param name="areEqual">function that returns true if order A can be matched to order B</param>
        /// <returns>Returns an list that has the position data.  The position of the item in  </returns>
        public List<int> Find(List<AType> listA, List<BType> listB, AreEqual areEqual)
        {
            this.listA = listA;
            this.listB = listB;
            this.areEqual = areEqual;

            result = new List<int>();

            GetLCSTable();
            GetMatches(listA.Count - 1, listB.Count - 1);

            return result;
        }

        /// <summary>
        /// Entries are inserted at the front, so the result ends up in listA order. On a tie,
        /// skipping the B element is preferred. Recursion can go |A|+|B| levels deep. Example:
        /// A=[x,y] and B=[y] matches y to 0, then the loop marks x unmatched, giving [-1,0].
        /// </summary>
        private void GetMatches(int aPosition, int bPosition)
        {
            // Once listB is used up, each remaining A element is unmatched.
            while (aPosition >= 0 && bPosition < 0)
            {
                result.Insert(0, -1);
                --aPosition;
            }

            if (aPosition < 0 || bPosition < 0)
            {
                return;
            }
            else if (areEqual(listA[aPosition], listB[bPosition]))
            {
                result.Insert(0, bPosition);
                GetMatches(aPosition - 1, bPosition - 1);
            }
            else if (table[aPosition + 1, bPosition] >= table[aPosition, bPosition + 1])
            {
                GetMatches(aPosition, bPosition - 1);
            }
            else
            {
                result.Insert(0, -1);
                GetMatches(aPosition - 1, bPosition);
            }
        }

        private void GetLCSTable()
        {
            // table[x,y] holds the LCS length of the first x items of A and the first y items of
            // B; the extra zero row and column are the empty-prefix base cases.
            table = new int[listA.Count + 1, listB.Count + 1];

            for (int x = 0; x < table.GetLength(0); ++x)
            {
                table[x, 0] = 0;
            }

            for (int y = 0; y < table.GetLength(1); ++y)
            {
                table[0, y] = 0;
            }

            for (int x = 1; x < table.GetLength(0); ++x)
            {
                for (int y = 1; y < table.GetLength(1); ++y)
                {
                    if (areEqual(listA[x - 1], listB[y - 1]))
                    {
                        table[x, y] = table[x - 1, y - 1] + 1;
                    }
                    else if (table[x, y - 1] > table[x - 1, y])
                    {
                        table[x, y] = table[x, y - 1];
                    }
                    else
                    {
                        table[x, y] = table[x - 1, y];
                    }
                }
            }
        }

        public delegate bool AreEqual(AType typeA, BType typeB);
    }
}
