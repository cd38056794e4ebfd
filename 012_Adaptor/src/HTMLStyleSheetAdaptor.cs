/*
 * Wraps one Gecko style sheet for IHTMLStyleSheet, reading and writing its whole text through the
 * sheet's rule list. SetCssText replaces all rules by cutting the given text into one rule per
 * closing brace. GetCssText joins the text of every rule back together.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Gecko;
using quavitra;

public class HTMLStyleSheetAdaptor: IHTMLStyleSheet
{
	readonly GeckoStyleSheet m_styleSheet;

	public HTMLStyleSheetAdaptor(GeckoStyleSheet styleSheet)
	{
		m_styleSheet = styleSheet;
	}

	public void SetTitle(string p)
	{
		throw new NotImplementedException();
	}

	public string GetTitle()
	{
		throw new NotImplementedException();
	}

	public IHTMLStyleSheet GetParentStyleSheet()
	{
		throw new NotImplementedException();
	}

	public IHTMLElement GetOwningElement()
	{
		throw new NotImplementedException();
	}

	public void SetDisabled(bool p)
	{
		throw new NotImplementedException();
	}

	public bool GetDisabled()
	{
		throw new NotImplementedException();
	}

	public bool GetReadOnly()
	{
		throw new NotImplementedException();
	}

	public IHTMLStyleSheetsCollection GetImports()
	{
		throw new NotImplementedException();
	}

	public void SetHref(string p)
	{
		throw new NotImplementedException();
	}

	public string GetHref()
	{
		throw new NotImplementedException();
	}

	public string GetStyleSheetType()
	{
		throw new NotImplementedException();
	}

	public string GetId()
	{
		throw new NotImplementedException();
	}

	public int AddImport(string bstrURL, int lIndex)
	{
		throw new NotImplementedException();
	}

	public int AddRule(string bstrSelector, string bstrStyle, int lIndex)
	{
		throw new NotImplementedException();
	}

	public void RemoveImport(int lIndex)
	{
		throw new NotImplementedException();
	}

	public void RemoveRule(int lIndex)
	{
		throw new NotImplementedException();
	}

	public void SetMedia(string p)
	{
		throw new NotImplementedException();
	}

	public string GetMedia()
	{
		throw new NotImplementedException();
	}

	public void SetCssText(string p)
	{
		// Existing rules are removed first, so the call replaces the sheet's content rather than
		// adding to it.
		m_styleSheet.CssRules.Clear();
		// split the style sheet text after each closing brace and add every rule to css rules
		var str = Regex.Split(p, "(?<=[}])");
		foreach (var s in str)
		{
			// The lookbehind split leaves each '}' at the end of its piece. A trailing piece with
			// no brace, such as whitespace or an unclosed rule, is skipped. E.g. "a{color:red}
			// b{}" gives "a{color:red}" and " b{}".
			if (s.Contains("}"))
				m_styleSheet.CssRules.Add(s);
		}
	}

	public string GetCssText()
	{
		var sb = new StringBuilder();
		foreach (GeckoStyleRule rule in m_styleSheet.CssRules)
		{
			// Rule texts are joined with no separator, so the result is the rules back to back as
			// Gecko writes each one.
			sb.Append(rule.CssText);
		}
		return sb.ToString();
	}

	public IHTMLStyleSheetRulesCollection GetRules()
	{
		throw new NotImplementedException();
	}
}
