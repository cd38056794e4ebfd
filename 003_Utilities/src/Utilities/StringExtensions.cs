using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

#pragma warning disable 1591

namespace Utilities
{
	/// <summary>
	/// Bidi text support
	/// </summary>	
	public static class StringExtensions
	{
		enum BidiContext
		{
			RTL,
			LTR,
			Weak
		}


		/// <summary>
		/// Splits s into runs of adjacent text elements that share one direction. s must be
		/// non-empty, because element 0 is read before the loop.
		/// </summary>
		static IEnumerable<string> Segments(string s)
		{
			List<string> list = new List<string>();

			// Text elements keep surrogate pairs and combining marks together with their base
			// character.
			TextElementEnumerator charEnum = StringInfo.GetTextElementEnumerator(s);
			while (charEnum.MoveNext())
			{
				list.Add(charEnum.GetTextElement());
			}

			StringBuilder sb = new StringBuilder();
			BidiContext currentContext = FindNearestContext(list, 0);
			for (int i = 0; i < list.Count; i++)
			{
				BidiContext tempContext = FindNearestContext(list, i);
				if (currentContext == tempContext)
				{
					sb.Append(list[i]);
				}
				else
				{
					yield return sb.ToString();
					sb = new StringBuilder();
					sb.Append(list[i]);
					currentContext = tempContext;
				}
			}
			yield return sb.ToString();
		}

		/// <summary>
		/// Strong elements keep their own direction. Weak ones borrow it from the nearest strong
		/// element, judged by that element's first char.
		/// </summary>
		static BidiContext FindNearestContext(List<string> list, int index)
		{
			if (CharExtensions.IsRandALCat(list[index][0]))
			{
				return BidiContext.RTL;
			}
			if (CharExtensions.IsLCat(list[index][0]))
			{
				return BidiContext.LTR;
			}

			BidiContext contextLeft, contextRight;

			int distanceToLeft = DistanceToStrongChar(list, index, true, out contextLeft);
			int distanceToRight = DistanceToStrongChar(list, index, false, out contextRight);

			// The strict < gives a tie to the left: distances of 2 and 2 pick contextLeft.
			if (distanceToRight != -1 && distanceToRight < distanceToLeft) return contextRight;
			if (distanceToLeft != -1) return contextLeft;
			return BidiContext.Weak;
		}

		/// <summary>
		/// Returns how many elements away the first strong one lies (1 for a neighbour), or -1 with
		/// Weak when there is none.
		/// </summary>
		static int DistanceToStrongChar(List<string> list, int startIndex, bool directionLeft, out BidiContext contextOfStrongChar)
		{
			contextOfStrongChar = BidiContext.Weak;
			if (directionLeft)
			{
				for (int i = startIndex - 1; i >= 0; i--)
				{
					if (CharExtensions.IsRandALCat(list[i][0]))
					{
						contextOfStrongChar = BidiContext.RTL;
						return startIndex - i;
					}
					if (CharExtensions.IsLCat(list[i][0]))
					{
						contextOfStrongChar = BidiContext.LTR;
						return startIndex - i;
					}
				}
			}
			else
			{
				for (int i = startIndex + 1; i < list.Count; i++)
				{
					if (CharExtensions.IsRandALCat(list[i][0]))
					{
						contextOfStrongChar = BidiContext.RTL;
						return i - startIndex;
					}
					if (CharExtensions.IsLCat(list[i][0]))
					{
						contextOfStrongChar = BidiContext.LTR;
						return i - startIndex;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Reverse the RTL strings in string (needed for the context menus on Windows Forms)
		/// Mostly use when car doesn't offer a better solution such as RightToLeft.Yes in Windows forms,
		/// which doesn't work with context menus
		/// </summary>
		/// <param name="str">The original text</param>
		/// <returns>A new string with the RTL segments reversed</returns>
		public static string ReverseRTLSegmentsInString(this string str)
		{
			if (String.IsNullOrEmpty(str)) return str;
			
			StringBuilder sb = new StringBuilder();

			foreach (var seg in Segments(str))
			{
				if (!String.IsNullOrEmpty(seg))
				{
					// Only runs containing a RandALCat char are reversed by text element: with XYZ as
					// RTL, "ab"+"XYZ" gives "abZYX".
					if (seg.Any(c => CharExtensions.IsRandALCat(c)))  // RTL run
					{
						List<string> elements = new List<string>();
						TextElementEnumerator segEnum = StringInfo.GetTextElementEnumerator(seg);
						while (segEnum.MoveNext())
						{
							elements.Add(segEnum.GetTextElement());
						}
						elements.Reverse();
						sb.Append(String.Concat(elements));
					}
					else
					{
						sb.Append(seg);
					}
				}
			}

			return sb.ToString();
		}
	}
}
