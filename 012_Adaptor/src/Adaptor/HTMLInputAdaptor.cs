/*
 * Wraps Gecko input elements for callers that use the IE input interfaces. HTMLInputAdaptor reads
 * type, name and maxlength as attributes, and reaches value, checked and select by casting the
 * wrapped element to GeckoInputElement. HTMLInputTextAdaptor builds on it with selection offsets
 * for text inputs. Both constructors are internal; HTMLElementAdaptor's factory creates them,
 * picking the text subclass for inputs whose type is text or missing.
 */
using System;
using System.Runtime.InteropServices;
using Gecko;
using Gecko.DOM;
using quavitra;

namespace Adaptor
{
	public class HTMLInputAdaptor : HTMLElementAdaptor, IHTMLInputElement
	{
		internal HTMLInputAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{

		}

		public string type
		{
			get
			{
				return m_wrappedElement.GetAttribute("type");
			}
			set
			{
				// Changing the type through this property always throws a COMException, and the
				// wrapper class chosen when the wrapper was built is not revisited.
				throw new COMException("Command Not Supported");
			}
		}

		public string value
		{
			get
			{
				// Casting through object moves the type check to run time. The factory builds this
				// class for input tags, and an element of any other Gecko type would make the cast
				// throw an InvalidCastException.
				return ((GeckoInputElement)(object)m_wrappedElement).Value;
			}
			set
			{
				((GeckoInputElement)(object)m_wrappedElement).Value = value;
			}
		}

		public string name
		{
			get
			{
				return m_wrappedElement.GetAttribute("name");
			}
			set
			{
				// Name is kept purely as an attribute, so a null value is passed to Gecko's
				// SetAttribute as is.
				m_wrappedElement.SetAttribute("name", value);
			}
		}

		public bool status
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public bool disabled
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object form
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public int size
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int maxLength
		{
			get
			{

				// Returns int.MaxValue, the unlimited length, when the maxlength attribute is
				// missing or not a number.
				int length;
				// For example, maxlength="20" gives 20 and maxlength="abc" gives int.MaxValue. The
				// setter writes the number back as text, so it reads back unchanged.
				if (int.TryParse(m_wrappedElement.GetAttribute("maxlength"), out length))
					return length;
				return int.MaxValue;
			}
			set
			{
				m_wrappedElement.SetAttribute("maxlength", value.ToString());
			}
		}

		public void select()
		{
			((GeckoInputElement)(object)m_wrappedElement).select();
		}

		public object onchange
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onselect
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string defaultValue
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object readOnly
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public IHTMLTxtRange createTextRange()
		{
			// Each call makes a new range object from the editor and this wrapper, so ranges from
			// separate calls are separate objects.
			return new HtmlInputRangeObjectAdaptor(m_firefoxHtmlEditor, this);
		}

		public bool indeterminate
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public bool defaultChecked
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public bool @checked
		{
			get
			{
				return ((GeckoInputElement)(object)m_wrappedElement).Checked;
			}
			set
			{
				((GeckoInputElement)(object)m_wrappedElement).Checked = value;
			}
		}

		public object border
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int vspace
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int hspace
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string alt
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string src
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string lowsrc
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string vrml
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string dynsrc
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string readyState
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public bool complete
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public object loop
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
		public string align
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onload
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onerror
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public object onabort
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int width
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public int height
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public string start
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}
	}


	public class HTMLInputTextAdaptor : HTMLInputAdaptor, IHTMLInputTextElement2
	{
		internal HTMLInputTextAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
			: base(adaptor, wrappedElement)
		{

		}

		public int selectionStart
		{
			get
			{
				// The offset is read from the raw DomObject under the Gecko wrapper and narrowed
				// by the int cast; the setter writes through the same object.
				return (int)((GeckoInputElement)(object)m_wrappedElement).DomObject.GetSelectionStartAttribute();
			}
			set
			{
				((GeckoInputElement)(object)m_wrappedElement).DomObject.SetSelectionStartAttribute(value);
			}
		}
		public int selectionEnd
		{
			get
			{
				// Works like selectionStart. When start and end are equal, the selection is a
				// caret position with nothing selected.
				return (int)((GeckoInputElement)(object)m_wrappedElement).DomObject.GetSelectionEndAttribute();
			}
			set
			{
				((GeckoInputElement)(object)m_wrappedElement).DomObject.SetSelectionEndAttribute(value);
			}
		}
		public void setSelectionRange(int start, int end)
		{
			throw new NotImplementedException();
		}
	}
}
