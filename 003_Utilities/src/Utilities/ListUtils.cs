using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Utilities
{
    public static class ListUtils
    {
        /// <summary>
        /// Creates a string representation of a collection of numbers that represents the ranges rather
        /// than the numbers themselves 
        /// E.g. the string "1,2,3,4,6,7,11" represents the ranges as "1-4, 6-7, 11".
        /// </summary>
        /// <param name="numList">list of numbers from which to create the string</param>
        /// <param name="numToStringFunc">function to convert a number to its string representation</param>
        /// <returns>string representation of the collection of numbers</returns>
        public static string CreateRangeString(IEnumerable<int> numList, Func<int, string> numToStringFunc)
        {
            return CreateRangeString(numList, 0, numToStringFunc);
        }

        /// <summary>
        /// Creates a string representation of a collection of numbers that represents the ranges rather
        /// than the numbers themselves 
        /// E.g. the string "1,2,3,4,6,7,11" represents the ranges as "1-4, 6-7, 11".
        /// Also only builds the string to a maximum length, truncates if it would exceed this length
        /// </summary>
        /// <param name="numList">list of numbers from which to create the string</param>
        /// <param name="maxNum">maximum number of numbers in the represented string</param>
        /// <param name="numToStringFunc">function to convert a number to its string representation</param>
        /// <returns>string representation of the collection of numbers</returns>
        public static string CreateRangeString(IEnumerable<int> numList, int maxNum, Func<int, string> numToStringFunc)
        {
            // -1 means "no range started yet", so a list containing -1 or other negative numbers
            // is not handled as a normal value.
            var prev = -1;
            var start = -1;
            var num = 0;
            var sb = new StringBuilder();

            // The input is sorted first, so its order does not matter. Duplicates break a run:
            // {1,1,2} gives "1, 1-2".
            foreach (var cur in from cur in numList orderby cur select cur)
            {
                if (start == -1)
                {
                    start = cur;
                }
                else if (prev != -1 && cur != prev + 1)
                {
                    if (start != prev)
                    {
                        sb.Append(numToStringFunc(start)).Append('-').Append(numToStringFunc(prev));
                    }
                    else
                    {
                        sb.Append(numToStringFunc(start));
                    }
                    ++num;
                    
                    // maxNum counts ranges rather than numbers. Example: with maxNum 2, {1,2,4,6}
                    // gives "1-2, 4...". A value of 0 or less means no limit.
                    if (maxNum > 0 && num >= maxNum)
                    {
                        sb.Append("...");
                        return sb.ToString();
                    }

                    sb.Append(", ");
                    start = cur;
                }
                prev = cur;
            }

            if (start != -1)
            {
                if (prev != -1 && start != prev)
                {
                    sb.Append(numToStringFunc(start)).Append('-').Append(numToStringFunc(prev));
                }
                else
                {
                    sb.Append(numToStringFunc(start));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two nulls count as equal. Duplicates are not counted: [a,a,b] and [a,b,b] compare equal
        /// because only the counts and membership are checked.
        /// </summary>
        public static bool ListsContainSameValues<T>(List<T> list1, List<T> list2)
        {
            if (list1 == null && list2 == null)
            {
                return true;
            }
            if (list1 == null || list2 == null)
            {
                return false;
            }

            return list1.Count == list2.Count && list2.TrueForAll(list1.Contains) && list1.TrueForAll(list2.Contains);
        }    
    }
}
