using System;
using System.Collections.Generic;

namespace Utilities
{
	/// <summary>
	/// Compares two sequences and lists the runs that differ: Myers' O(ND) difference algorithm
	/// in its linear-space form (the middle snake), over DiffData.
	/// </summary>
	public static class DiffEngine
	{
		/// <summary>
		/// One difference: deletedA items of A from StartA are replaced by insertedB items of B
		/// from StartB (either count may be 0).
		/// </summary>
		public struct Item
		{
			public int StartA;
			public int StartB;
			public int deletedA;
			public int insertedB;
		}

		/// <summary>
		/// The differences between a and b, in order. Items are compared with Equals.
		/// </summary>
		public static Item[] Diff<T>(T[] a, T[] b)
		{
			Dictionary<T, int> codes = new Dictionary<T, int>();
			DiffData dataA = new DiffData(Encode(a, codes));
			DiffData dataB = new DiffData(Encode(b, codes));
			int max = dataA.Length + dataB.Length + 1;
			int[] downVector = new int[2 * max + 2];
			int[] upVector = new int[2 * max + 2];
			LongestCommonSubsequence(dataA, 0, dataA.Length, dataB, 0, dataB.Length, downVector, upVector);
			return CreateDiffs(dataA, dataB);
		}

		/// <summary>Gives each distinct item a number; equal items get the same number.</summary>
		private static int[] Encode<T>(T[] items, Dictionary<T, int> codes)
		{
			int[] data = new int[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				int code;
				if (!codes.TryGetValue(items[i], out code))
				{
					code = codes.Count;
					codes.Add(items[i], code);
				}
				data[i] = code;
			}
			return data;
		}

		/// <summary>
		/// Marks in A.modified and B.modified the items of A[lowA..upA) and B[lowB..upB) that are
		/// not in a longest common subsequence of the two.
		/// </summary>
		private static void LongestCommonSubsequence(DiffData A, int lowA, int upA, DiffData B, int lowB, int upB,
			int[] downVector, int[] upVector)
		{
			// Equal items at the start and at the end are never part of a difference.
			while (lowA < upA && lowB < upB && A.data[lowA] == B.data[lowB])
			{
				lowA++;
				lowB++;
			}
			while (lowA < upA && lowB < upB && A.data[upA - 1] == B.data[upB - 1])
			{
				upA--;
				upB--;
			}

			if (lowA == upA)
			{
				while (lowB < upB)
					B.modified[lowB++] = true;
			}
			else if (lowB == upB)
			{
				while (lowA < upA)
					A.modified[lowA++] = true;
			}
			else
			{
				int x, y;
				ShortestMiddleSnake(A, lowA, upA, B, lowB, upB, downVector, upVector, out x, out y);
				LongestCommonSubsequence(A, lowA, x, B, lowB, y, downVector, upVector);
				LongestCommonSubsequence(A, x, upA, B, y, upB, downVector, upVector);
			}
		}

		/// <summary>
		/// Finds the point (x, y) where a shortest edit path from (lowA, lowB) to (upA, upB)
		/// crosses its middle, searching from both ends at once.
		/// </summary>
		private static void ShortestMiddleSnake(DiffData A, int lowA, int upA, DiffData B, int lowB, int upB,
			int[] downVector, int[] upVector, out int x, out int y)
		{
			int max = A.Length + B.Length + 1;
			int downK = lowA - lowB; // the diagonal the forward search starts on
			int upK = upA - upB; // the diagonal the backward search starts on
			int delta = (upA - lowA) - (upB - lowB);
			bool oddDelta = (delta & 1) != 0;
			int downOffset = max - downK;
			int upOffset = max - upK;
			int maxD = ((upA - lowA + upB - lowB) / 2) + 1;

			downVector[downOffset + downK + 1] = lowA;
			upVector[upOffset + upK - 1] = upA;

			for (int d = 0; d <= maxD; d++)
			{
				// Forward paths of d edits.
				for (int k = downK - d; k <= downK + d; k += 2)
				{
					if (k == downK - d)
						x = downVector[downOffset + k + 1]; // down
					else
					{
						x = downVector[downOffset + k - 1] + 1; // right
						if (k < downK + d && downVector[downOffset + k + 1] >= x)
							x = downVector[downOffset + k + 1]; // down
					}
					y = x - k;
					while (x < upA && y < upB && A.data[x] == B.data[y])
					{
						x++;
						y++;
					}
					downVector[downOffset + k] = x;

					if (oddDelta && upK - d < k && k < upK + d && upVector[upOffset + k] <= downVector[downOffset + k])
					{
						x = downVector[downOffset + k];
						y = x - k;
						return;
					}
				}

				// Backward paths of d edits.
				for (int k = upK - d; k <= upK + d; k += 2)
				{
					if (k == upK + d)
						x = upVector[upOffset + k - 1]; // up
					else
					{
						x = upVector[upOffset + k + 1] - 1; // left
						if (k > upK - d && upVector[upOffset + k - 1] < x)
							x = upVector[upOffset + k - 1]; // up
					}
					y = x - k;
					while (x > lowA && y > lowB && A.data[x - 1] == B.data[y - 1])
					{
						x--;
						y--;
					}
					upVector[upOffset + k] = x;

					if (!oddDelta && downK - d <= k && k <= downK + d && upVector[upOffset + k] <= downVector[downOffset + k])
					{
						x = downVector[downOffset + k];
						y = x - k;
						return;
					}
				}
			}
			throw new InvalidOperationException("No middle snake found.");
		}

		/// <summary>Turns the modified flags into a list of differences.</summary>
		private static Item[] CreateDiffs(DiffData A, DiffData B)
		{
			List<Item> result = new List<Item>();
			int lineA = 0, lineB = 0;
			while (lineA < A.Length || lineB < B.Length)
			{
				if (lineA < A.Length && !A.modified[lineA] && lineB < B.Length && !B.modified[lineB])
				{
					lineA++;
					lineB++;
					continue;
				}
				int startA = lineA, startB = lineB;
				while (lineA < A.Length && (lineB >= B.Length || A.modified[lineA]))
					lineA++;
				while (lineB < B.Length && (lineA >= A.Length || B.modified[lineB]))
					lineB++;
				if (startA < lineA || startB < lineB)
				{
					Item item = new Item();
					item.StartA = startA;
					item.StartB = startB;
					item.deletedA = lineA - startA;
					item.insertedB = lineB - startB;
					result.Add(item);
				}
			}
			return result.ToArray();
		}
	}
}
