/*
 * Counts the characters in a range as its text length plus one per br tag, the same measure the
 * element extension methods use. A collapsed range gives 0, and br tags are counted only inside
 * cloned element children.
 */
using System;
using Gecko;
using System.Text.RegularExpressions;

namespace Adaptor.GeckoExtenstions
{
	public static class GeckoRangeExtenstions
	{
		public static int GetRangeLength(this GeckoRange range)
		{
			if(range.StartOffset == range.EndOffset && range.StartContainer.Equals(range.EndContainer))
			{
				return 0;
			}

			GeckoNode content = range.CloneContents();
			int breakCount = 0;

			GeckoNode lastChild = null;
			foreach(GeckoNode child in content.ChildNodes)
			{
				GeckoHtmlElement element = child as GeckoHtmlElement;
				if(element != null)
				{
					breakCount += element.CountNumberOfBreakElements();
				}

				lastChild = child;
			}

			GeckoHtmlElement lastElement = lastChild as GeckoHtmlElement;

			// A range ending at offset 0 whose last child is a br, or whose text ends in br
			// markup, counts one break fewer.
			if(range.EndOffset == 0 && lastElement != null)
			{
				if(lastElement.IsBr() || Regex.Matches(lastChild.TextContent, "<br[\\s]*/*[\\s]*>$").Count > 0)
				{
					breakCount--;
				}
			}
			
			return content.TextContent.Length + breakCount;

		}
	}
}
