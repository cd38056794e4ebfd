using System;
using System.Collections.Generic;
using NetLoc;
using Synozo.FormattedEditor;

namespace HelpSystem
{
	/// <summary>
	/// The extension object (urn:extensions, prefix "extensions") of the help stylesheets: the
	/// localized texts of the pages and what a link to another topic shows.
	/// </summary>
	public class HelpXsltExtensions
	{
		private readonly HelpManager helpManager;

		public HelpXsltExtensions(HelpManager helpManager)
		{
			this.helpManager = helpManager;
		}

		/// <summary>A text of a stylesheet in the user interface's language.</summary>
		public string Localize(string text)
		{
			return XsltExtensions.Localize(text);
		}

		/// <summary>
		/// The question of the topic a link names (by TranslationLink) in the help's language,
		/// else in the fallback language; the link itself when no topic has it.
		/// </summary>
		public string LinkText(string translationLink)
		{
			HelpDataSet.HelpItemsRow item = helpManager.FindHelpItemByLink(translationLink, helpManager.Language, true);
			return item != null ? item.Question : translationLink;
		}

		/// <summary>Text escaped to go in a link, e.g. "a/b c" gives "a%2Fb%20c".</summary>
		public string EscapeDataString(string text)
		{
			return Uri.EscapeDataString(text);
		}

		/// <summary>The localized texts a stylesheet asks for with extensions:Localize('...').</summary>
		public static List<LocKey> FindXsltLocKeys(string xslt)
		{
			return XsltExtensions.FindXsltLocKeys(xslt);
		}
	}
}
