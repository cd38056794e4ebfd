/*
 * Moves between DOM nodes and classifies them. GetDocumentOrderNextNode and
 * GetDocumentOrderPreviousNode step through nodes in document order, descending into children.
 * GetNextNode, GetPreviousNode and NextSiblingElement move only across siblings and up to
 * ancestors. The predicates recognise br, text, body and html nodes, and GetNodeLength applies the
 * same one-character rule for br used by the element length methods. SerializeToHtml turns the
 * children of a fragment back into markup.
 */
using System;
using System.Text;
using Gecko;
using Gecko.DOM;

namespace Adaptor.GeckoExtenstions
{
	public static class GeckoNodeExtenstions 
	{

		public static int GetNodeLength(this GeckoNode node)
		{
			if (node.IsBr())
				return 1;

			return node.TextContent.Length;
		}

		internal static GeckoHtmlElement NextSiblingElement(this GeckoNode node)
		{
			// Skips text and comment siblings and returns null when no later sibling is an HTML
			// element.
			while (node != null)
			{
				node = node.NextSibling;
				if (node is GeckoHtmlElement)
				{
					break;
				}
			}

			return node as GeckoHtmlElement;
		}

		internal static GeckoNode GetDocumentOrderRightMostChildOfNode(this GeckoNode node)
		{
			if (!node.HasChildNodes)
			{
				return node;
			}

			// Following LastChild repeatedly yields the last leaf in document order.
			GeckoNode rightmost = node.LastChild;
			while (rightmost.LastChild != null)
			{
				rightmost = rightmost.LastChild;
			}

			return rightmost;
		}

		public static GeckoNode GetChildTextNode(this GeckoNode current)
		{
			while (current.NodeType != NodeType.Text)
			{
				GeckoNode child = current.FirstChild;

				if (child == null)
				{
					break;
				}

				current = child;
			}

			return current;
		}

		public static GeckoNode GetDocumentOrderPreviousNode(this GeckoNode node)
		{
			// The result is the deepest last descendant of the previous sibling, or the parent
			// when there is no previous sibling, or null at the root.
			GeckoNode previousSibling = node.PreviousSibling;

			if (previousSibling != null && !previousSibling.HasChildNodes)
			{
				return previousSibling;
			}

			if (previousSibling != null)
			{
				return GetDocumentOrderRightMostChildOfNode(previousSibling);
			}

			GeckoNode parent = node.ParentNode;
			if (parent == null)
			{
				return null;
			}

			if (node.Equals(parent.FirstChild))
			{
				return parent;
			}

			throw new ApplicationException("Unexpected!");
		}

		public static GeckoNode GetDocumentOrderNextNode(this GeckoNode node)
		{
			// Pre-order step: first child, else next sibling, else the next sibling of the nearest
			// ancestor that has one, or null after the last node.
			if (node.HasChildNodes)
			{
				return node.FirstChild;
			}

			GeckoNode nextSibling = node.NextSibling;
			if (nextSibling != null)
			{
				return nextSibling;
			}

			GeckoNode parent = node.ParentNode;
			while (parent != null && parent.NextSibling == null)
			{
				parent = parent.ParentNode;
			}

			if (parent == null)
			{
				return null;
			}

			return parent.NextSibling;
		}

		public static GeckoNode GetPreviousNode(this GeckoNode node)
		{
			GeckoNode previousSibling = node.PreviousSibling;
			// Unlike GetDocumentOrderPreviousNode, this does not descend into the previous
			// sibling.
			return (previousSibling != null) ? previousSibling : node.ParentNode;
		}

		public static GeckoNode GetNextNode(this GeckoNode node)
		{
			GeckoNode nextSibling = node.NextSibling;
			if (nextSibling != null)
			{
				return nextSibling;
			}

			GeckoNode parent = node.ParentNode;
			// The climb returns null on reaching the body element, so a walk starting inside body
			// does not leave it.
			while (parent.NextSibling == null)
			{
				if (parent.NodeType == NodeType.Element && ((GeckoHtmlElement)parent).TagName.ToLowerInvariant() == "body")
				{
					return null;
				}

				parent = parent.ParentNode;
				if (parent == null)
				{
					return null;
				}
			}

			return parent.NextSibling;
		}

		public static bool IsSingleElement(this GeckoNode node)
		{
			// Comments and childless br or img elements count as single; any element with children
			// does not.
			if (node.NodeType == NodeType.Comment)
			{
				return true;
			}
			
			if(node.NodeType != NodeType.Element)
			{
				return false;
			}

			if(node.HasChildNodes)
			{
				return false;
			}

			GeckoHtmlElement element = (GeckoHtmlElement)node;

			if (element.TagName.ToLowerInvariant() == "br")
			{
				return true;
			}

			if (element.TagName.ToLowerInvariant() == "img")
			{
				return true;
			}

			return false;
		}

		public static bool IsBr(this GeckoNode current)
		{
			if (current.NodeType != NodeType.Element)
			{
				return false;
			}

			return ((GeckoHtmlElement)current).IsBr();
		}

		public static bool IsTextNode(this GeckoNode current)
		{
			return current.NodeType == NodeType.Text;
		}

		public static bool IsBodyElement(this GeckoNode node)
		{
			return node.IsElement("body");
		}

		public static bool IsHtmlElement(this GeckoNode node)
		{
			return node.IsElement("html");
		}

		public static bool IsElement(this GeckoNode node, string tag)
		{
			if (node.NodeType != NodeType.Element)
			{
				return false;
			}

			return ((GeckoHtmlElement)node).TagName.ToLowerInvariant() == tag.ToLowerInvariant();
		}
		

	public static GeckoNode FindNonFirstChildParent(this GeckoNode current)
	{
		// Climbs while the node is the first child of its parent. ParentNode is read without a
		// null check, so every visited node needs a parent.
		while (current.Equals(current.ParentNode.FirstChild))
		{
			current = current.ParentNode;
		}

		return current;
	}


	public static string SerializeToHtml(this GeckoNode documentFragmentNode)
	{
		StringBuilder result = new StringBuilder();
		GeckoNode node = documentFragmentNode.FirstChild;
		// A node without children is returned as its raw TextContent, unescaped.
		if(node == null)
		{
			return documentFragmentNode.TextContent;
		}
		
		while(node != null)
		{
			// Text is escaped, while elements contribute their OuterHtml; node types not listed
			// add nothing.
			switch(node.NodeType)
			{
				case NodeType.Attribute:
					break;
				case NodeType.Comment:
					result.Append(string.Format("<!--{0}-->", ((GeckoComment)node).Data));
					break;
				case NodeType.Element:
					result.Append(((GeckoHtmlElement)node).OuterHtml);
					break;
				case NodeType.Text:
					result.Append(Utilities.StringUtils.EscapeHtml(node.TextContent));
					break;
			}

			node = node.NextSibling;
		}

		return result.ToString();

	}	
	}
}
