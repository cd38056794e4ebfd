/*
 * Checks the sort keys that ConvertGrkHeb2Number makes for Greek and Hebrew words. Sorted orders
 * words by comparing their key arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class GreekHebrewSortTests
	{
		/// <summary>
		/// Compares element by element and lets the first difference decide. When one array is a
		/// prefix of the other, the shorter sorts first.
		/// </summary>
		private static int Compare(int[] a, int[] b)
		{
			for (int i = 0; i < a.Length && i < b.Length; i++)
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			return a.Length.CompareTo(b.Length);
		}

		private static List<string> Sorted(params string[] words)
		{
			List<string> list = words.ToList();
			list.Sort((x, y) => Compare(StringUtils.ConvertGrkHeb2Number(x), StringUtils.ConvertGrkHeb2Number(y)));
			return list;
		}

		[Fact]
		public void FinalFormsSortAsTheirLetters()
		{
			Assert.Equal(StringUtils.ConvertGrkHeb2Number("\u05DE\u05DF"), StringUtils.ConvertGrkHeb2Number("\u05DE\u05E0")); // final nun
			Assert.Equal(StringUtils.ConvertGrkHeb2Number("\u03BB\u03BF\u03B3\u03BF\u03C2"), StringUtils.ConvertGrkHeb2Number("\u03BB\u03BF\u03B3\u03BF\u03C3")); // final sigma
		}

		[Fact]
		public void HebrewLettersDecideBeforePoints()
		{
			// alef-tsere-mem, gimel-dagesh-patah-mem, alef-qamets-bet: the points of the first
			// letter weigh less than the second letter.
			string em = "\u05D0\u05B5\u05DD", gam = "\u05D2\u05BC\u05B7\u05DD", av = "\u05D0\u05B8\u05D1";
			Assert.Equal(new[] { av, em, gam }, Sorted(em, gam, av));
		}

		[Fact]
		public void SinSortsBeforeShin()
		{
			// The two words differ only in the dot after the first letter, so that dot alone
			// decides the order.
			string shin = "\u05E9\u05C1\u05DD", sin = "\u05E9\u05C2\u05DD";
			Assert.Equal(new[] { sin, shin }, Sorted(shin, sin));
		}

		[Fact]
		public void GreekAccentsWeighLessThanLetters()
		{
			// "ἀγάπη" (with breathing and accent) sorts with "αγαπη" before "αγω", and after it.
			string accented = "\u1F00\u03B3\u1F71\u03C0\u03B7", plain = "\u03B1\u03B3\u03B1\u03C0\u03B7", other = "\u03B1\u03B3\u03C9";
			// Sorted receives the words in reverse order, so the result comes from the keys alone.
			Assert.Equal(new[] { plain, accented, other }, Sorted(other, accented, plain));
		}
	}
}
