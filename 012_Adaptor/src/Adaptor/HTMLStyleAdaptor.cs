/*
 * Exposes the inline style of one Gecko HTML element through IHTMLStyle. The typed setters and
 * getters that are mapped go straight to the element's CSS style declaration. SetAttribute and
 * GetAttribute instead work on the raw "style" attribute text: ParseStyleAttributes turns it into
 * a name-to-value map, SetAttribute changes one entry and WriteStyleAttributes writes the map
 * back. Setting "zoom" also applies the number as full zoom on the editor's markup document
 * viewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Gecko;
using quavitra;

namespace Adaptor
{
	public class HTMLStyleAdaptor: IHTMLStyle
	{
		/// <summary>
		/// Used only by SetAttribute's zoom step, which resets a private field on it and fetches
		/// its markup document viewer.
		/// </summary>
		internal FirefoxHtmlEditor m_firefoxHtmlEditor;
		/// <summary>
		/// Every style read and write goes to this element, so it must not be null for any mapped
		/// member.
		/// </summary>
		internal GeckoHtmlElement m_wrappedElement;

		public HTMLStyleAdaptor(FirefoxHtmlEditor adaptor, GeckoHtmlElement wrappedElement)
		{
			m_firefoxHtmlEditor = adaptor;
			m_wrappedElement = wrappedElement;
		}

		/// <summary>
		/// The string is written as given, so a family list such as "Arial, sans-serif" goes in as
		/// one value.
		/// </summary>
		public void SetFontFamily(string p)
		{
			m_wrappedElement.Style.SetPropertyValue("font-family", p);
		}

		public string GetFontFamily()
		{
			// An empty or null value is reported as null, so callers can test for null alone.
			// GetFontWeight, GetFontSize, GetBackgroundColor, GetWidth and GetHeight follow the
			// same rule.
			string val = m_wrappedElement.Style.GetPropertyValue("font-family");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetFontStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFontStyle()
		{
			throw new NotImplementedException();
		}

		public void SetFontObject(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFontObject()
		{
			throw new NotImplementedException();
		}

		public void SetFontWeight(string p)
		{
			m_wrappedElement.Style.SetPropertyValue("font-weight", p);
		}

		public string GetFontWeight()
		{
			string val = m_wrappedElement.Style.GetPropertyValue("font-weight");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetFontSize(object p)
		{
			// The value is stringified, so a bare number such as 12 is written without a unit. A
			// null p throws NullReferenceException before the style is touched.
			m_wrappedElement.Style.SetPropertyValue("font-size", p.ToString());
		}

		public object GetFontSize()
		{
			string val = m_wrappedElement.Style.GetPropertyValue("font-size");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetFont(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFont()
		{
			throw new NotImplementedException();
		}

		public void SetColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetColor()
		{
			throw new NotImplementedException();
		}

		public void SetBackground(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackground()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundColor(object p)
		{
			// Any object is accepted and stringified, so a colour name or a "#rrggbb" string both
			// pass through unchanged.
			m_wrappedElement.Style.SetPropertyValue("background-color", p.ToString());
		}

		public object GetBackgroundColor()
		{
			string val = m_wrappedElement.Style.GetPropertyValue("background-color");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetBackgroundImage(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundImage()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundRepeat(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundRepeat()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundAttachment(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundAttachment()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPosition(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBackgroundPosition()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPositionX(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBackgroundPositionX()
		{
			throw new NotImplementedException();
		}

		public void SetBackgroundPositionY(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBackgroundPositionY()
		{
			throw new NotImplementedException();
		}

		public void SetWordSpacing(object p)
		{
			throw new NotImplementedException();
		}

		public object GetWordSpacing()
		{
			throw new NotImplementedException();
		}

		public void SetLetterSpacing(object p)
		{
			throw new NotImplementedException();
		}

		public object GetLetterSpacing()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecoration(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTextDecoration()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationNone(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationNone()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationUnderline(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationUnderline()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationOverline(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationOverline()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationLineThrough(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationLineThrough()
		{
			throw new NotImplementedException();
		}

		public void SetTextDecorationBlink(bool p)
		{
			throw new NotImplementedException();
		}

		public bool GetTextDecorationBlink()
		{
			throw new NotImplementedException();
		}

		public void SetVerticalAlign(object p)
		{
			throw new NotImplementedException();
		}

		public object GetVerticalAlign()
		{
			throw new NotImplementedException();
		}

		public void SetTextTransform(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTextTransform()
		{
			throw new NotImplementedException();
		}

		public void SetTextAlign(string p)
		{
			throw new NotImplementedException();
		}

		public string GetTextAlign()
		{
			throw new NotImplementedException();
		}

		public void SetTextIndent(object p)
		{
			throw new NotImplementedException();
		}

		public object GetTextIndent()
		{
			throw new NotImplementedException();
		}

		public void SetLineHeight(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("line-height", p.ToString());
		}

		public object GetLineHeight()
		{
			// Unlike the font and size getters, an unset line-height comes back as whatever the
			// declaration returns, not mapped to null.
			return m_wrappedElement.Style.GetPropertyValue("line-height");
		}

		public void SetMarginTop(object p)
		{
			throw new NotImplementedException();
		}

		public object GetMarginTop()
		{
			throw new NotImplementedException();
		}

		public void SetMarginRight(object p)
		{
			throw new NotImplementedException();
		}

		public object GetMarginRight()
		{
			throw new NotImplementedException();
		}

		public void SetMarginBottom(object p)
		{
			throw new NotImplementedException();
		}

		public object GetMarginBottom()
		{
			throw new NotImplementedException();
		}

		public void SetMarginLeft(object p)
		{
			throw new NotImplementedException();
		}

		public object GetMarginLeft()
		{
			throw new NotImplementedException();
		}

		public void SetMargin(string p)
		{
			throw new NotImplementedException();
		}

		public string GetMargin()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingTop(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingTop()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingRight(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingRight()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingBottom(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingBottom()
		{
			throw new NotImplementedException();
		}

		public void SetPaddingLeft(object p)
		{
			throw new NotImplementedException();
		}

		public object GetPaddingLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPadding(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPadding()
		{
			throw new NotImplementedException();
		}

		public void SetBorder(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorder()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTop(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderTop()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRight(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderRight()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottom(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderBottom()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeft(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderLeft()
		{
			throw new NotImplementedException();
		}

		public void SetBorderColor(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderTopColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderRightColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderBottomColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftColor(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderLeftColor()
		{
			throw new NotImplementedException();
		}

		public void SetBorderWidth(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderTopWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderRightWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderBottomWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftWidth(object p)
		{
			throw new NotImplementedException();
		}

		public object GetBorderLeftWidth()
		{
			throw new NotImplementedException();
		}

		public void SetBorderStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderTopStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderTopStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderRightStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderRightStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderBottomStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderBottomStyle()
		{
			throw new NotImplementedException();
		}

		public void SetBorderLeftStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetBorderLeftStyle()
		{
			throw new NotImplementedException();
		}

		public void SetWidth(object p)
		{
			// Width and height take the value's string form as it is: "100px" stays "100px", and a
			// bare 100 becomes "100".
			m_wrappedElement.Style.SetPropertyValue("width", p.ToString());
		}

		public object GetWidth()
		{
			string val = m_wrappedElement.Style.GetPropertyValue("width");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetHeight(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("height", p.ToString());
		}

		public object GetHeight()
		{
			string val = m_wrappedElement.Style.GetPropertyValue("height");
			if (!String.IsNullOrEmpty(val))
				return val;
			return null;
		}

		public void SetStyleFloat(string p)
		{
			throw new NotImplementedException();
		}

		public string GetStyleFloat()
		{
			throw new NotImplementedException();
		}

		public void SetClear(string p)
		{
			throw new NotImplementedException();
		}

		public string GetClear()
		{
			throw new NotImplementedException();
		}

		public void SetDisplay(string p)
		{
			// The string goes straight to the declaration with no check, the same as for
			// visibility below.
			m_wrappedElement.Style.SetPropertyValue("display", p);
		}

		public string GetDisplay()
		{
			// Returns the raw value, which is not mapped to null when display is unset;
			// GetVisibility behaves the same way.
			return m_wrappedElement.Style.GetPropertyValue("display");
		}

		public void SetVisibility(string p)
		{
			m_wrappedElement.Style.SetPropertyValue("visibility", p);
		}

		public string GetVisibility()
		{
			return m_wrappedElement.Style.GetPropertyValue("visibility");
		}

		public void SetListStyleType(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyleType()
		{
			throw new NotImplementedException();
		}

		public void SetListStylePosition(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStylePosition()
		{
			throw new NotImplementedException();
		}

		public void SetListStyleImage(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyleImage()
		{
			throw new NotImplementedException();
		}

		public void SetListStyle(string p)
		{
			throw new NotImplementedException();
		}

		public string GetListStyle()
		{
			throw new NotImplementedException();
		}

		public void SetWhiteSpace(string p)
		{
			throw new NotImplementedException();
		}

		public string GetWhiteSpace()
		{
			throw new NotImplementedException();
		}

		public void SetTop(object p)
		{
			// SetTop and SetLeft store the value's string form without adding a unit, unlike
			// SetPosTop, which appends "px".
			m_wrappedElement.Style.SetPropertyValue("top", p.ToString());
		}

		public object GetTop()
		{
			// Returns the raw string with its unit, e.g. "10px", and an unset value is not mapped
			// to null; GetLeft behaves the same way.
			return m_wrappedElement.Style.GetPropertyValue("top");
		}

		public void SetLeft(object p)
		{
			m_wrappedElement.Style.SetPropertyValue("left", p.ToString());
		}

		public object GetLeft()
		{
			return m_wrappedElement.Style.GetPropertyValue("left");

		}

		public string GetPosition()
		{
			throw new NotImplementedException();
		}

		public void SetZIndex(object p)
		{
			throw new NotImplementedException();
		}

		public object GetZIndex()
		{
			throw new NotImplementedException();
		}

		public void SetOverflow(string p)
		{
			throw new NotImplementedException();
		}

		public string GetOverflow()
		{
			throw new NotImplementedException();
		}

		public void SetPageBreakBefore(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPageBreakBefore()
		{
			throw new NotImplementedException();
		}

		public void SetPageBreakAfter(string p)
		{
			throw new NotImplementedException();
		}

		public string GetPageBreakAfter()
		{
			throw new NotImplementedException();
		}

		public void SetCssText(string p)
		{
			throw new NotImplementedException();
		}

		public string GetCssText()
		{
			throw new NotImplementedException();
		}

		public void SetPixelTop(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelTop()
		{
			throw new NotImplementedException();
		}

		public void SetPixelLeft(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPixelWidth(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelWidth()
		{
			throw new NotImplementedException();
		}

		public void SetPixelHeight(int p)
		{
			throw new NotImplementedException();
		}

		public int GetPixelHeight()
		{
			throw new NotImplementedException();
		}

		public void SetPosTop(float p)
		{
			// The float gets a "px" suffix, so 12 is written as "12px".
			m_wrappedElement.Style.SetPropertyValue("Top", p + "px");
		}

		public float GetPosTop()
		{
			// Unset or unparsable values read as 0; a value in pixels, such as "12px", gives 12.
			string val = m_wrappedElement.Style.GetPropertyValue("Top");
			if(string.IsNullOrEmpty(val))
				return 0;
			float topVal;
			// Only the "px" text is removed, so a value such as "2em" or "50%" fails to parse and
			// reads as 0.
			if (!float.TryParse(val.Replace("px", ""), out topVal))
				return 0;
			return topVal;
		}

		public void SetPosLeft(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosLeft()
		{
			throw new NotImplementedException();
		}

		public void SetPosWidth(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosWidth()
		{
			throw new NotImplementedException();
		}

		public void SetPosHeight(float p)
		{
			throw new NotImplementedException();
		}

		public float GetPosHeight()
		{
			throw new NotImplementedException();
		}

		public void SetCursor(string p)
		{
			throw new NotImplementedException();
		}

		public string GetCursor()
		{
			throw new NotImplementedException();
		}

		public void SetClip(string p)
		{
			throw new NotImplementedException();
		}

		public string GetClip()
		{
			throw new NotImplementedException();
		}

		public void SetFilter(string p)
		{
			throw new NotImplementedException();
		}

		public string GetFilter()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Splits "name:value;" pairs into a map keyed by lower-cased trimmed names. The value is
		/// everything after the first colon, so a URL is kept, and a repeated name keeps its last
		/// value.
		/// </summary>
		internal Dictionary<string, string> ParseStyleAttributes(string style)
		{
			// A null or empty style gives an empty map, never null, so callers can enumerate or
			// look it up straight away.
			Dictionary<string, string> attributes = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(style))
				return attributes;
			// RemoveEmptyEntries drops the empty piece after a trailing semicolon, so "color:red;"
			// yields one entry, not two.
			foreach (string att in style.Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries))
			{
				// A piece with no colon, such as a stray "bold", is dropped. So is a
				// whitespace-only piece between two semicolons, which survives the split but has
				// no colon.
				if (!String.IsNullOrEmpty(att) && att.Contains(":"))
				{
					// Splitting into at most two parts keeps later colons in the value: "
					// background:url(a:b) " gives the key "background" and the value "url(a:b)".
					string[] keys = att.Split(new[] {':'}, 2);
					if(keys.Length == 2)
						attributes[keys[0].ToLowerInvariant().Trim()] = keys[1].Trim();
				}
			}
			return attributes;
		}

		/// <summary>
		/// Writes each pair as "name:value;" with no spaces, e.g. color=red and width=10px give
		/// "color:red;width:10px;". The order follows the dictionary's enumeration, and a null
		/// value is written as nothing, as "name:;".
		/// </summary>
		internal string WriteStyleAttributes(Dictionary<string, string> attributes)
		{
			StringBuilder builder = new StringBuilder();
			foreach (string key in attributes.Keys)
			{
				builder.Append(string.Format("{0}:{1};", key, attributes[key]));
			}
			return builder.ToString();
		}

		public void SetAttribute(string strAttributeName, object AttributeValue, int lFlags)
		{
			// Working from the attribute text keeps every other declared property: all entries are
			// parsed, kept and written back with the one changed entry.
			string styleAttributeValue = m_wrappedElement.GetAttribute("style");

			// The map is built first so the assignment below only replaces or adds one key.
			// AttributeValue must be a string or null there, because it is cast, not converted; an
			// int, for example, throws InvalidCastException.
			Dictionary<string, string> styleAttributes = ParseStyleAttributes(styleAttributeValue);
			// The name is lower-cased to match the parsed keys, so an existing property is
			// replaced rather than written out twice.
			styleAttributes[strAttributeName.ToLowerInvariant()] = (string) AttributeValue;

			// here is some trick because firefox doesn't support the CSS zoom style attribute as the rest of the world
			if (strAttributeName.ToLowerInvariant() == "zoom")
			{
				double zoomVal;
				// Accepted zoom values are plain non-negative decimals in invariant format, such
				// as "1.5". "150%", "1,5" and "-1" all throw, since no sign or group separator is
				// allowed. The throw comes before SetAttribute, so the element's style attribute
				// is left as it was.
				if (AttributeValue.ToString().Contains('%') || !double.TryParse(AttributeValue.ToString(),
					System.Globalization.NumberStyles.AllowDecimalPoint,
					System.Globalization.CultureInfo.InvariantCulture, out zoomVal) || zoomVal < 0)
				{
					throw new NotImplementedException(string.Format("Non Firefox CSS style zoom emulation doesn't support this value: {0}.", AttributeValue));
				}

				// force re-creation of the viewer
				var field = typeof(GeckoWebBrowser).GetField("_MarkupDocumentViewer",
		   System.Reflection.BindingFlags.NonPublic |
		   System.Reflection.BindingFlags.Instance);

				// If the private field is not found, the reset is skipped and the viewer is
				// fetched without it.
				if (field != null)
					field.SetValue(m_firefoxHtmlEditor, null);


				var documentViewer = m_firefoxHtmlEditor.GetMarkupDocumentViewer();
				// The parsed number is used as it is, so "1.5" sets full zoom 1.5. The zoom entry
				// is still written into the style attribute below.
				documentViewer.SetFullZoomAttribute((float)zoomVal);
			}
			// The whole attribute is rewritten from the map, so the original spacing and letter
			// case are not kept: "Color: red" comes back as "color:red;".
			m_wrappedElement.SetAttribute("style", WriteStyleAttributes(styleAttributes));
		}

		internal string GetAttributeValue(string style, string strAttributeName)
		{
			// The requested name is lower-cased to match the parsed keys, so "Zoom" finds
			// "zoom:2". An absent name or a null style gives null.
			Dictionary<string, string> styleAttributes = ParseStyleAttributes(style);
			if (styleAttributes.Keys.Contains(strAttributeName.ToLowerInvariant()))
				return styleAttributes[strAttributeName.ToLowerInvariant()];
			return null;
		}

		public object GetAttribute(string strAttributeName, int lFlags)
		{
			string styleAttributeValue = m_wrappedElement.GetAttribute("style");
			return GetAttributeValue(styleAttributeValue, strAttributeName);
		}

		public bool RemoveAttribute(string strAttributeName, int lFlags)
		{
			throw new NotImplementedException();
		}
	}


}
