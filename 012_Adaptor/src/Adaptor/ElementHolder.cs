using System.Collections.Generic;
using System.Linq;
using Gecko;

namespace Adaptor
{
	/// <summary>
	/// Finds an element again after the HTML of its parent has been re-parsed (which replaces
	/// every child with a new node). The element is remembered by its parent and by how many
	/// sibling elements follow it, which stays true when markup is inserted before it.
	/// </summary>
	public class ElementHolder
	{
		private readonly GeckoHtmlElement m_parent;
		private readonly int m_elementsAfter;

		public ElementHolder(FirefoxHtmlEditor editor, GeckoHtmlElement element)
		{
			m_parent = element.ParentElement;
			m_elementsAfter = 0;
			for (GeckoNode node = element.NextSibling; node != null; node = node.NextSibling)
			{
				if (node is GeckoHtmlElement)
					m_elementsAfter++;
			}
		}

		/// <summary>The element now standing where the held one stood, or null if none.</summary>
		public GeckoHtmlElement GetElement()
		{
			List<GeckoHtmlElement> elements = m_parent.ChildNodes.OfType<GeckoHtmlElement>().ToList();
			int index = elements.Count - 1 - m_elementsAfter;
			return index >= 0 ? elements[index] : null;
		}
	}
}
