// Stands in for the Gecko browser engine (Geckofx): the typed HTML element wrappers of namespace Gecko.DOM,
// over AngleSharp elements.
using System;
using AngleSharp.Dom;

namespace Gecko.DOM
{
	/// <summary>The body element.</summary>
	public class GeckoBodyElement : GeckoHtmlElement
	{
		internal GeckoBodyElement(IElement element) : base(element)
		{
		}
	}

	/// <summary>A link (a element).</summary>
	public class GeckoAnchorElement : GeckoHtmlElement
	{
		internal GeckoAnchorElement(IElement element) : base(element)
		{
		}

		public string Href
		{
			get { return GetAttribute("href") ?? string.Empty; }
			set { SetAttribute("href", value); }
		}
	}

	/// <summary>An image.</summary>
	public class GeckoImageElement : GeckoHtmlElement
	{
		internal GeckoImageElement(IElement element) : base(element)
		{
		}
	}

	/// <summary>A form.</summary>
	public class GeckoFormElement : GeckoHtmlElement
	{
		internal GeckoFormElement(IElement element) : base(element)
		{
		}

		public string Action
		{
			get { return GetAttribute("action") ?? string.Empty; }
			set { SetAttribute("action", value); }
		}
	}

	/// <summary>
	/// Text selection inside a form field (input or textarea): start and end offsets into its value,
	/// kept by the stand-in beside the element.
	/// </summary>
	public abstract class GeckoFieldElement : GeckoHtmlElement
	{
		int m_selectionStart;
		int m_selectionEnd;

		internal GeckoFieldElement(IElement element) : base(element)
		{
		}

		public abstract string Value { get; set; }

		public int SelectionStart
		{
			get { return Math.Min(m_selectionStart, Value.Length); }
			set
			{
				m_selectionStart = Math.Max(0, Math.Min(value, Value.Length));
				if (m_selectionEnd < m_selectionStart)
					m_selectionEnd = m_selectionStart;
			}
		}

		public int SelectionEnd
		{
			get { return Math.Max(SelectionStart, Math.Min(m_selectionEnd, Value.Length)); }
			set
			{
				m_selectionEnd = Math.Max(0, Math.Min(value, Value.Length));
				if (m_selectionStart > m_selectionEnd)
					m_selectionStart = m_selectionEnd;
			}
		}

		/// <summary>Selects the whole value.</summary>
		public void select()
		{
			m_selectionStart = 0;
			m_selectionEnd = Value.Length;
		}
	}

	/// <summary>An input field.</summary>
	public class GeckoInputElement : GeckoFieldElement, nsIDOMHTMLInputElement
	{
		string m_value;

		internal GeckoInputElement(IElement element) : base(element)
		{
		}

		public new nsIDOMHTMLInputElement DomObject
		{
			get { return this; }
		}

		/// <summary>The current value: the value attribute until the value is set.</summary>
		public override string Value
		{
			get { return m_value ?? GetAttribute("value") ?? string.Empty; }
			set { m_value = value ?? string.Empty; }
		}

		public string Type
		{
			get { return GetAttribute("type") ?? "text"; }
			set { SetAttribute("type", value); }
		}

		public bool Checked
		{
			get { return HasAttribute("checked"); }
			set
			{
				if (value)
					SetAttribute("checked", "checked");
				else
					RemoveAttribute("checked");
			}
		}

		/// <summary>The form the field is in, or null.</summary>
		public GeckoFormElement Form
		{
			get
			{
				for (GeckoHtmlElement element = Parent; element != null; element = element.Parent)
				{
					if (element is GeckoFormElement)
						return (GeckoFormElement)element;
				}
				return null;
			}
		}

		int nsIDOMHTMLInputElement.GetSelectionStartAttribute()
		{
			return SelectionStart;
		}

		int nsIDOMHTMLInputElement.GetSelectionEndAttribute()
		{
			return SelectionEnd;
		}

		void nsIDOMHTMLInputElement.SetSelectionStartAttribute(int value)
		{
			SelectionStart = value;
		}

		void nsIDOMHTMLInputElement.SetSelectionEndAttribute(int value)
		{
			SelectionEnd = value;
		}
	}

	/// <summary>A text area: its value is its text.</summary>
	public class GeckoTextAreaElement : GeckoFieldElement, nsIDOMHTMLTextAreaElement
	{
		internal GeckoTextAreaElement(IElement element) : base(element)
		{
		}

		public override string Value
		{
			get { return TextContent; }
			set { TextContent = value ?? string.Empty; }
		}

		int nsIDOMHTMLTextAreaElement.GetSelectionStartAttribute()
		{
			return SelectionStart;
		}

		int nsIDOMHTMLTextAreaElement.GetSelectionEndAttribute()
		{
			return SelectionEnd;
		}

		void nsIDOMHTMLTextAreaElement.SetSelectionStartAttribute(int value)
		{
			SelectionStart = value;
		}

		void nsIDOMHTMLTextAreaElement.SetSelectionEndAttribute(int value)
		{
			SelectionEnd = value;
		}

		void nsIDOMHTMLTextAreaElement.GetValueAttribute(nsAString value)
		{
			value.SetData(Value);
		}
	}

	/// <summary>A drop-down list: its value is the value of the selected option.</summary>
	public class GeckoSelectElement : GeckoHtmlElement
	{
		bool m_noneSelected;

		internal GeckoSelectElement(IElement element) : base(element)
		{
		}

		static string OptionValue(IElement option)
		{
			return option.GetAttribute("value") ?? option.TextContent;
		}

		public string Value
		{
			get
			{
				IElement first = null;
				foreach (IElement option in Element.GetElementsByTagName("option"))
				{
					if (first == null)
						first = option;
					if (option.HasAttribute("selected"))
						return OptionValue(option);
				}
				// With no option chosen the first is shown, unless a value matching none was set.
				return first == null || m_noneSelected ? string.Empty : OptionValue(first);
			}
			set
			{
				m_noneSelected = true;
				foreach (IElement option in Element.GetElementsByTagName("option"))
				{
					if (m_noneSelected && OptionValue(option) == value)
					{
						option.SetAttribute("selected", "selected");
						m_noneSelected = false;
					}
					else
						option.RemoveAttribute("selected");
				}
			}
		}
	}
}
