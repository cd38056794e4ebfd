/*
 * Measures and edits HTML elements in character offsets: text counts by its length, each br counts
 * as one, and comments count as nothing. GetStartOffset and GetEndOffset measure a range from the
 * start of the body with GetRangeLength. GetElementLength and GetLengthOfNodes call each other to
 * sum a subtree, and TrimInnerHtmlEnd uses that sum to cut characters from the end. The remaining
 * methods step to neighbouring elements, find the nearest contentEditable setting and locate a
 * child's index.
 */
using System;
using Gecko;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;


namespace Adaptor.GeckoExtenstions
{
	public static class GeckoHtmlElementExtenstions
	{
		public static int GetStartOffset(this GeckoHtmlElement element)
		{
			GeckoRange r = element.OwnerDocument.CreateRange();
			r.SetStart(element.OwnerDocument.Body, 0);
			r.SetEnd(element, 0);

			return r.GetRangeLength();
		}

		public static int GetEndOffset(this GeckoHtmlElement element)
		{
			GeckoRange r = element.OwnerDocument.CreateRange();
			r.SetStart(element.OwnerDocument.Body, 0);
			// Ending after the element, rather than at position 0 inside it as GetStartOffset
			// does, adds the element's own content to the count.
			r.SetEndAfter(element);

			return r.GetRangeLength();
		}

		public static GeckoHtmlElement GetPreviousElement(this GeckoHtmlElement current)
		{
			if (current == null)
			{
				throw new ArgumentException("current");
			}

			GeckoHtmlElement previousElement = null;
			//Step 3:
			//... traversing the previous siblings of current until an Element is encountered.
			GeckoNode previous = current;
			// Text and comment siblings are skipped. With no earlier sibling element, the parent
			// is returned instead, so the result may be an ancestor.
			do
			{
				previous = previous.PreviousSibling;
			}
			while (previous != null && !(previous is GeckoHtmlElement));

			//if we found an Element, return it.
			if (previous != null)
			{
				previousElement = (GeckoHtmlElement)previous;
			}

			//Step 4:if no Element is found, "climb" the tree upwards:
			return (previousElement != null) ? previousElement : current.Parent;
		}

		public static GeckoHtmlElement GetNextElement(this GeckoHtmlElement current)
		{
			if (current == null)
			{
				throw new ArgumentException("current");
			}

			GeckoHtmlElement nextElement = null;
			//Step 3:
			//... traversing the next siblings of current until an Element is encountered.
			GeckoNode next = current;
			next = next.NextSiblingElement();

			//if we found an Element, return it.
			if (next != null)
			{
				nextElement = (GeckoHtmlElement)next;
			}

			//Step 4:if no Element is found, "climb" the tree upwards:
			if (nextElement == null)
			{
				// Climbs one ancestor at a time until one has a following sibling element. For
				// example, the last child of a p that is followed by a ul gives the ul. The result
				// is null if the climb runs out of ancestors.
				do
				{
					current = current.Parent;
					next = current == null ? null : current.NextSiblingElement();
				}
				while (current != null && next == null);

				if (next != null)
				{
					nextElement = (GeckoHtmlElement)next;
				}
			}

			return nextElement;
		}

		public static int GetElementLength(this GeckoHtmlElement element)
		{
			if (element.IsBr())
			{
				return 1;
			}

			return GetLengthOfNodes(element.ChildNodes);
		}

		public static int GetLengthOfNodes(GeckoNodeCollection collection)
		{
			int length = 0;
			// Elements recurse and comments add nothing. For example, "ab", a br and <i>cd</i>
			// give 2 + 1 + 2 = 5.
			foreach (GeckoNode child in collection)
			{
				if (child is GeckoHtmlElement)
					length += GetElementLength(child as GeckoHtmlElement);
				else if (!(child is GeckoComment))
					length += child.TextContent.Length;
			}

			return length;
		}

		public static bool IsBr(this GeckoHtmlElement current)
		{
			if (current.TagName.ToLowerInvariant() == "br")
			{
				return true;
			}

			return false;
		}

		public static void TrimInnerHtmlEnd(this GeckoHtmlElement current, int characters)
		{
			if(characters == 0)
			{
				return;
			}

			List<GeckoNode> toRemove = new List<GeckoNode>();
			// Children are visited from last to first. Each child that fits wholly in the
			// remaining count is queued for removal and its length is subtracted. The first longer
			// child is trimmed in place and ends the loop. For example, trimming 3 from "ab"
			// followed by <b>cd</b> removes the b element and leaves "a".
			foreach(GeckoNode child in ((GeckoNode)current).ChildNodes.Reverse())
			{
				if (child is GeckoHtmlElement)
				{
					if (GetElementLength(child as GeckoHtmlElement) <= characters)
					{
						characters -= GetElementLength(child as GeckoHtmlElement);
						toRemove.Add(child);
						continue;
					}

					TrimInnerHtmlEnd(child as GeckoHtmlElement, characters);
					break;
				}

				if (child is GeckoComment)
					continue;

				if(child.TextContent.Length <= characters)
				{
					characters -= child.TextContent.Length;
					toRemove.Add(child);
					continue;
				}

				child.TextContent = child.TextContent.Substring(0, child.TextContent.Length - characters);
				break;
			}

			toRemove.ForEach(delegate(GeckoNode x)
			{
				current.RemoveChild(x);
			});
		}

		public static GeckoHtmlElement GetFirstContentEditableElement(this GeckoHtmlElement element)
		{
			// The nearest element carrying a contentEditable attribute decides, starting with the
			// given one. A value of "true" in any letter case returns that element; any other
			// value returns null even if a higher ancestor says true.
			while(element != null)
			{
				if(!element.HasAttribute("contentEditable"))
				{
					element = element.ParentElement;
					continue;
				}

				string editable = element.GetAttribute("contentEditable").ToLowerInvariant();
				if (editable == "true")
				{
					return element;
				}
				else
				{
					return null;
				}
			}

			return null;
		}

		public static bool IsContentEditable(this GeckoHtmlElement element)
		{
			while (element != null)
			{
				if (!element.HasAttribute("contentEditable"))
				{
					element = element.ParentElement;
					continue;
				}

				string editable = element.GetAttribute("contentEditable").ToLowerInvariant();
				if (editable == "true")
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}

		public static int ChildOffset(this GeckoHtmlElement element, GeckoNode child)
		{
			// Throws when the element has no children or the child is absent. The index counts
			// every child node, text and comments included.
			if (!element.HasChildNodes)
			{
				throw new ArgumentException("element");
			}

			for(int i = 0; i < element.ChildNodes.Count; i++)
			{
				if(element.ChildNodes[i].Equals(child))
				{
					return i;
				}
			}

			throw new System.ArgumentException("child not found in element");
		}


		public static int CountNumberOfBreakElements(this GeckoHtmlElement element)
		{
			// Matches br tags with only whitespace or slashes after the name, such as <br> and <br
			// />, in the lowercased outer HTML, which includes the element's own tag.
			return Regex.Matches(element.OuterHtml.ToLowerInvariant(), "<br[\\s]*/*[\\s]*>").Count;
		}
	}
}
