/*
 * Keeps a local store of help topics (questions, wiki-formatted answers, tags and translation
 * links) in a DiffGram XML file, can synchronise it with a SQL Server table, and renders topics to
 * HTML through two XSLT stylesheets embedded in the assembly. The constructor loads the file and
 * then hooks column-change handlers that log question and answer edits and stamp modifier fields;
 * Save writes the whole set back. Search scores current-language items, then fallback-language
 * items whose translation link has not been seen yet, and returns hits sorted by score and then by
 * Id. Rows that are translations of one another share a TranslationLink, which the lookup and XML
 * export methods use to fall back to FallbackLanguage. Browser navigation targets beginning with
 * showhide, showtip or hidetip toggle sections and place tooltips in the rendered page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Adaptor;
using NetLoc;
using Utilities;
using quavitra;

namespace HelpSystem
{
	public class HelpManager
	{
		public static HelpManager Default;
		/// <summary>
		/// Language is stamped on new items and is the first language tried by searches and
		/// lookups; FallbackLanguage is tried when an item has no row in Language.
		/// </summary>
		public string Language = "en";
		public string FallbackLanguage = "en";
		/// <summary>
		/// Written into CreatedBy on new rows and into ModifiedBy when a row's stored value
		/// changes.
		/// </summary>
		public string User = "";
		public bool RightToLeft = false;
		public bool GuidesEnabled = true;
		public Icon FormIcon = null;
		public event EventHandler<HelpItemOpenedEventArgs> HelpItemOpened;
		public event EventHandler<HelpSearchedEventArgs> HelpSearched;
		private readonly WikiXmlConverter wikiXmlConverter = new WikiXmlConverter();
		/// <summary>
		/// Null whenever internet access is disabled; Search, SyncHelp and BackgroundSyncHelp check
		/// it before use.
		/// </summary>
		private DataTableSynchronizer helpSynchronizer;
		private string application;
		private readonly string helpFilePath;
		private readonly string dataPath;
		private readonly HelpDataSet dataSet;
		private static readonly char[] spaceSeparator = new[] { ' ' };
		private bool internetDisabled = false;

		/// <summary>
		/// Both transforms are compiled once per process by the static constructor and shared by
		/// every instance.
		/// </summary>
		private static readonly XslCompiledTransform helpBrowserXsl;
		private static readonly XslCompiledTransform helpExportXsl;

		/// <summary>
		/// Loads the two stylesheets from manifest resources named relative to HelpManager's
		/// namespace; if either resource fails to load, the type cannot be initialised.
		/// </summary>
		static HelpManager()
		{
			helpBrowserXsl = new XslCompiledTransform();
			helpBrowserXsl.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(HelpManager), "HelpBrowser.xslt")));
			helpExportXsl = new XslCompiledTransform();
			helpExportXsl.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(HelpManager), "HelpExport.xslt")));
		}

		public HelpManager(string application, string helpFilePath, bool internetDisabled)
		{
			this.application = application;
			this.helpFilePath = helpFilePath;
			// Per-user folder that receives the extracted HTML and images, the change log, and the
			// base URI substituted into rendered pages.
			dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SynozoHelp");
			dataSet = new HelpDataSet();
			// Data is read before the handlers are attached, so loading the file is neither logged
			// nor stamped; the synchronizer is created last, around the already filled table.
			LoadData();
			dataSet.HelpItems.ColumnChanging += HelpItems_ColumnChanging;
			dataSet.HelpItems.ColumnChanged += HelpItems_ColumnChanged;
			InternetDisabled = internetDisabled;
		}

		protected virtual void LoadData()
		{
			// Extracted resources are what the DataUrlBase placeholder in rendered HTML resolves
			// to, so this must run before any page is rendered.
			ResourceFileCopier.CopyResourcesToFiles(Assembly.GetExecutingAssembly(), "HelpSystem.Html.", Path.Combine(dataPath, "HelpSystemHtml"));
			ResourceFileCopier.CopyResourcesToFiles(Assembly.GetExecutingAssembly(), "HelpSystem.Images.", Path.Combine(dataPath, "HelpSystemImages"));
			// Reading as a DiffGram restores row states and original values, so unsynchronised
			// edits from an earlier session remain pending; a missing file leaves the store empty.
			if (File.Exists(helpFilePath))
				dataSet.ReadXml(helpFilePath, XmlReadMode.DiffGram);
		}
		public bool InternetDisabled
		{
			get
			{
				return internetDisabled;
			}
			set
			{
				internetDisabled = value;
				// Each assignment rebuilds or drops the synchronizer, so setting false twice
				// creates a fresh instance each time.
				helpSynchronizer = internetDisabled ? null : CreateHelpSynchronizer();
			}
		}

		public string Application
		{
			get
			{
				return application;
			}
		}

		private DataTableSynchronizer CreateHelpSynchronizer()
		{
			// Create DataTableSynchronizer
			// The login comes from the program's settings, not from the program itself.
			string connectionString = ConfigurationManager.AppSettings["HelpDbConnection"];
			DbProviderFactory factory = SqlClientFactory.Instance;
			// The query selects only the current application's rows; single quotes in the name are
			// doubled so they stay inside the SQL string literal.
			return new DataTableSynchronizer(dataSet.HelpItems, string.Format("SELECT * FROM HelpItems WHERE Application='{0}'", (application ?? "").Replace("'", "''")), connectionString, factory);
		}

		private void HelpItems_ColumnChanged(object sender, DataColumnChangeEventArgs e)
		{
			// Rows without an Original version (added and never accepted) are not stamped, and
			// neither is a write that restores the original value.
			if (e.Row.HasVersion(DataRowVersion.Original) && !Equals(e.ProposedValue, e.Row[e.Column, DataRowVersion.Original]))
			{
				// Writing the two stamp columns raises ColumnChanged again, so the handler
				// detaches itself meanwhile to avoid recursion and reattaches in finally even if a
				// write throws.
				dataSet.HelpItems.ColumnChanged -= HelpItems_ColumnChanged;
				try
				{
					e.Row["ModifiedBy"] = User;
					e.Row["ModifiedOn"] = DateTime.Now.ToUniversalTime();
				}
				finally
				{
					dataSet.HelpItems.ColumnChanged += HelpItems_ColumnChanged;
				}
			}
		}

		/// <summary>
		/// Reads the browser stylesheet's text and hands it to HelpXsltExtensions to collect the
		/// localisation keys it uses.
		/// </summary>
		[LocalizeAttribute]
		static List<LocKey> FindXsltLocKeys()
		{
			return HelpXsltExtensions.FindXsltLocKeys(new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(HelpManager), "HelpBrowser.xslt")).ReadToEnd());
		}

		public void UpdateHelpFile(string helpFilePath)
		{
			// Read file temporarily into a new dataset to avoid merge problems
			HelpDataSet dataSetCopy = new HelpDataSet();
			// The incoming file is read into a separate dataset first; reading it straight into
			// the live one would mix its rows with current row states.
			dataSetCopy.ReadXml(helpFilePath, XmlReadMode.DiffGram);

			// GetChanges returns null when nothing is pending, hence the check before merging;
			// merging local changes last lets them override the file's rows.
			DataSet localChanges = dataSet.GetChanges();
			dataSet.Clear();
			dataSet.Merge(dataSetCopy);
			if (localChanges != null)
				dataSet.Merge(localChanges);

			// Saves to the help file given to the constructor, not to the file just read.
			Save();
		}

		private void HelpItems_ColumnChanging(object sender, DataColumnChangeEventArgs e)
		{
			// Fires before the value is committed, so in LogChange e.Row[e.Column] still holds the
			// old text.
			if (e.Column.ColumnName == "Answer" || e.Column.ColumnName == "Question")
			{
				LogChange(e);
			}
		}

		protected virtual void LogChange(DataColumnChangeEventArgs e)
		{
			// The log is appended to in UTF-8 and opened and closed for each change; each entry is
			// the question, the old value and the new value between marker lines.
			StreamWriter logFile = new StreamWriter(Path.Combine(dataPath, "HelpSystemLog.txt"), true, Encoding.UTF8);
			HelpDataSet.HelpItemsRow row = (HelpDataSet.HelpItemsRow)e.Row;
			logFile.WriteLine(row.Question);
			logFile.WriteLine("--Old--");
			logFile.WriteLine(e.Row[e.Column]);
			logFile.WriteLine("--New--");
			logFile.WriteLine(e.ProposedValue);
			logFile.WriteLine("-----");
			logFile.Close();
		}

		public void Save()
		{
			// Writing as a DiffGram keeps row states and original values, which LoadData and the
			// synchronizer rely on.
			using (FlushingStream flushingStream = new FlushingStream(helpFilePath))
				dataSet.WriteXml(flushingStream, XmlWriteMode.DiffGram);
		}

		public HelpDataSet DataSet
		{
			get
			{
				return dataSet;
			}
		}

		public HelpDataSet.HelpItemsRow CreateHelpItem()
		{
			// The new row is not added to the table; callers must add it themselves.
			HelpDataSet.HelpItemsRow helpItem = dataSet.HelpItems.NewHelpItemsRow();
			helpItem.Id = Guid.NewGuid().ToString();
			helpItem.CreatedBy = User;
			helpItem.CreatedOn = DateTime.Now.ToUniversalTime();
			helpItem.Language = Language;
			helpItem.Application = application;
			// A fresh link puts the item in a translation group of its own; CreateTranslation
			// overwrites it to join an existing group.
			helpItem.TranslationLink = CreateTranslationLink();
			return helpItem;
		}

		private string CreateTranslationLink()
		{
			// Takes the first six bytes of a new GUID as two-digit hex and lowercases them, giving
			// 12 characters; bytes 0A FF 03 ... become "0aff03...".
			byte[] bytes = Guid.NewGuid().ToByteArray();
			StringBuilder sb = new StringBuilder(12);
			for (int i = 0; i < 6; i++)
				sb.Append(bytes[i].ToString("X2"));
			return sb.ToString().ToLowerInvariant();
		}

		public HelpDataSet.HelpItemsRow CreateTranslation(HelpDataSet.HelpItemsRow helpItem, bool autoTranslate)
		{
			HelpDataSet.HelpItemsRow newRow = CreateHelpItem();
			newRow.Tags = helpItem.Tags;
			newRow.Language = Language;
			// Sharing the source's TranslationLink makes the new row the source's counterpart in
			// the current Language; Question and Answer stay at their defaults unless
			// auto-translation succeeds.
			newRow.TranslationLink = helpItem.TranslationLink;

			if (autoTranslate)
			{
				try
				{
					newRow.Question = AutoTranslator.TranslateText(helpItem.Language, Language, helpItem.Question);
					// Translate nodes manually
					XmlDocument xdoc = new XmlDocument();
					xdoc.LoadXml(WikiToAnswerXml(helpItem.Answer));
					var xpn = xdoc.CreateNavigator();
					foreach (XPathNavigator nav in xpn.Select("//text()"))
					{
						nav.SetValue(AutoTranslator.TranslateText(helpItem.Language, Language, nav.Value));
					}
					foreach (XPathNavigator nav in xpn.Select("//@title"))
					{
						nav.SetValue(AutoTranslator.TranslateText(helpItem.Language, Language, nav.Value));
					}
					var xmlFromWiki = xdoc.OuterXml;
					var wikiFromXml = HelpXmlToWiki(xmlFromWiki);
					newRow.Answer = wikiFromXml;
				}
				catch (Exception e)
				{
					// On any failure the row is still returned, so the question can be translated
					// while the answer is not.
					Trace.TraceError("Error translating from {0}->{1}:{2}", helpItem.Language, Language, e.Message);
				}
			}
			return newRow;
		}

		public List<HelpDataSet.HelpItemsRow> Search(string searchString, params string[] tags)
		{
			// Changes delivered by a background receive since the last search are written to disk
			// before searching.
			if (helpSynchronizer != null && helpSynchronizer.ProcessBackgroundReceiveChanges())
				Save();
			if (searchString != "" && HelpSearched != null)
				HelpSearched(this, new HelpSearchedEventArgs(searchString));

			Dictionary<HelpDataSet.HelpItemsRow, double> searchScores = new Dictionary<HelpDataSet.HelpItemsRow, double>();
			HashSet<string> processedTopics = new HashSet<string>();
			// First search on current language
			foreach (DataRow row in dataSet.HelpItems.Select("Language='" + Language + "'", "", DataViewRowState.CurrentRows))
			{
				HelpDataSet.HelpItemsRow helpItem = (HelpDataSet.HelpItemsRow)row;
				// The link is recorded even when the item scores below the threshold, so its
				// fallback-language counterpart is skipped regardless.
				processedTopics.Add(helpItem.TranslationLink);
				double score = ScoreMatch(helpItem, searchString, tags);
				// A single plain word found only in an answer scores 0.4 and passes, as does an
				// untagged item when there are no criteria; zero scores never pass.
				if (score >= 0.399f)
					searchScores[helpItem] = score;
			}

			// ... followed by fallback language, where translations missing in the current language are included
			foreach (DataRow row in dataSet.HelpItems.Select("Language='" + FallbackLanguage + "'", "", DataViewRowState.CurrentRows))
			{
				HelpDataSet.HelpItemsRow helpItem = (HelpDataSet.HelpItemsRow)row;
				if (!processedTopics.Contains(helpItem.TranslationLink))
				{
					double score = ScoreMatch(helpItem, searchString, tags);
					if (score >= 0.399f)
						searchScores[helpItem] = score;
				}
			}

			// Sort by relevance and then by id (for consistency)
			List<HelpDataSet.HelpItemsRow> searchResults = new List<HelpDataSet.HelpItemsRow>(searchScores.Keys);
			// Sorts by descending score, treating differences within 0.0001 as equal and then
			// ordering by ordinal Id, so repeated searches return the same order.
			searchResults.Sort(
				(HelpDataSet.HelpItemsRow a, HelpDataSet.HelpItemsRow b) =>
				{
					double scoreDiff = searchScores[b] - searchScores[a];
					if (scoreDiff < -0.0001)
						return -1;
					if (scoreDiff > 0.0001)
						return 1;
					return string.Compare(a.Id, b.Id, StringComparison.Ordinal);
				}
			);
			return searchResults;
		}

		// A search may have one or more search words. Each search word must be found in an
		// item, or the item is not considered a match.
		private double ScoreMatch(HelpDataSet.HelpItemsRow helpItem, string searchString, string[] tags)
		{
			// Diagnostic searches (#error, #rterror) are checked first, then the #guide, #broken,
			// #draft and #tech markers, then one factor per search word; the item's tags are split
			// on spaces with empty entries dropped.
			string[] itemTags = helpItem.Tags.Split(spaceSeparator, StringSplitOptions.RemoveEmptyEntries);

			// Error searching
			if (Equals(searchString, "#error"))
			{
				// Matches items whose answer, once converted to XML, contains an error element.
				return WikiToAnswerXml(helpItem.Answer).Contains("<error>") ? 1 : 0;
			}

			if (Equals(searchString, "#rterror"))
			{
				// Converts the answer wiki to XML, back to wiki and to XML again, and matches when
				// the second conversion contains an error element.
				var xml = WikiToAnswerXml(helpItem.Answer);
				XmlDocument xdoc = new XmlDocument();
				xdoc.LoadXml(xml);
				var wiki = HelpXmlToWiki(xdoc.OuterXml);
				var xml2 = WikiToAnswerXml(wiki);
				return xml2.Contains("<error>") ? 1 : 0;
			}

			// Special tags
			var foundGuideTag = SearchForStartsWithSpecialTag("#guide", ref searchString, "guide:", helpItem);
			if (foundGuideTag == 1)
				return 1;
			// Matches items with at least one link id that has no item in Language or, through
			// fallback, FallbackLanguage.
			if (StartsWith(searchString, "#broken"))
			{
				// find topics that have broken links
				string xml = HelpItemToXml(helpItem);
				XmlDocument xdoc = new XmlDocument();
				xdoc.LoadXml(xml);
				foreach (XPathNavigator nav in xdoc.CreateNavigator().Select("//link/@id"))
				{
					if (FindHelpItemByLink(nav.Value, Language, true) == null)
						return 1;
				}
				return 0;
			}
			var foundDraftTag = SearchForSpecialTag("#draft", searchString, "draft", itemTags);
			if (foundDraftTag == 1)
				return 1;
			var foundTechTag = SearchForSpecialTag("#tech", searchString, "tech", itemTags);
			if (foundTechTag == 1)
				return 1;
			// A 0 from any marker check excludes the item, whereas null leaves scoring to
			// continue.
			if (foundGuideTag == 0 || foundDraftTag == 0 || foundTechTag == 0)
				return 0;

			double specifiedTagsMatchFactor = 0;
			double extraMatchFactor = 1;
			// Doubles every score below for items tagged "faq".
			double techAndDraftFactor = itemTags.Any(t => Equals(t, "faq")) ? 2 : 1;
			// Requested tags weigh by position, 1, 1/2, 1/3 and so on; with tags {"a","b"}, an
			// item carrying only "b" gets 0.5.
			for (int i = 0; i < tags.Length; ++i)
			{
				if (itemTags.Any(t => Equals(t, tags[i])))
					specifiedTagsMatchFactor += 1.0 / (i + 1);
			}

			string[] searchWords = SplitStringWithQuotes(searchString).ToArray();
			if (searchWords.Length > 1)
			{
				// With more than one word, finding the raw search string verbatim in the question
				// or the answer triples the final score.
				if (helpItem.Question.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0
					|| helpItem.Answer.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					extraMatchFactor = 3;
				}
			}

			List<double> matchFactors = new List<double>();
			foreach (string tword in searchWords)
			{
				string searchWord = tword;
				// These markers were already handled by SearchForSpecialTag and are skipped so
				// they add no zero factor.
				if (Equals(searchWord, "#draft") || Equals(searchWord, "#tech"))
					continue;
				if (Equals(searchWord, "#untranslated"))
				{
					// Matches items shown from another language, that is, fallback-language items
					// with no current-language counterpart.
					matchFactors.Add(helpItem.Language != Language ? 1.0 : 0.0);
				}
				else if (Equals(searchWord, "#translated"))
				{
					// Matches current-language items whose translation group also has a
					// FallbackLanguage row; when both languages are the same, the item finds
					// itself.
					if (helpItem.Language == Language
						&& FindHelpItemByLink(helpItem.TranslationLink, FallbackLanguage, false) != null)
					{
						matchFactors.Add(1.0);
					}
					else
					{
						matchFactors.Add(0.0);
					}
				}
				else if (Equals(searchWord, "#empty"))
				{
					matchFactors.Add(helpItem.Answer.Trim().Length == 0 ? 1.0 : 0.0);
				}
				else if (Equals(searchWord, "#notags"))
				{
					matchFactors.Add(itemTags.Length == 0 ? 1.0 : 0.0);
				}
				else if (StartsWith(searchWord, "tag:") && searchWord.Length > 4)
				{
					// The length check requires text after the prefix, otherwise the word is
					// searched as plain text; "tag:gui" matches any tag starting with "gui",
					// case-insensitively.
					bool val = itemTags.Any(tag => StartsWith(tag, searchWord.Substring(4)));
					matchFactors.Add(val ? 1.0 : 0.0);
				}
				else if (StartsWith(searchWord, "notag:") && searchWord.Length > 6)
				{
					bool val = itemTags.Any(tag => StartsWith(tag, searchWord.Substring(6)));
					matchFactors.Add(val ? 0.0 : 1.0);
				}
				else if (StartsWith(searchWord, "createdby:") && searchWord.Length > 10)
				{
					// Spaces in the name are replaced with underscores because search words split
					// on whitespace, so "createdby:first_last" matches a creator of "First Last".
					matchFactors.Add(helpItem.CreatedBy.Replace(" ", "_").IndexOf(searchWord.Substring(10), StringComparison.OrdinalIgnoreCase) >= 0 ? 1.0 : 0.0);
				}
				else if (StartsWith(searchWord, "createdin:") && searchWord.Length > 10)
				{
					if (!helpItem.IsCreatedOnNull())
					{
						try
						{
							// Whole days elapsed are compared with N: an item created 3.5 days ago
							// has Days 3, so "createdin:3" matches and "createdin:2" does not; a
							// non-numeric N makes Parse throw and scores 0.
							TimeSpan timeFrame = DateTime.Now - helpItem.CreatedOn.ToLocalTime();
							matchFactors.Add(timeFrame.Days > Int32.Parse(searchWord.Substring(10)) ? 0.0 : 1.0);
						}
						catch (Exception)
						{
							matchFactors.Add(0.0);
						}
					}
					else
					{
						matchFactors.Add(0.0);
					}
				}
				else if (StartsWith(searchWord, "modifiedby:") && searchWord.Length > 11)
				{
					// Same underscore-for-space matching as createdby, applied to ModifiedBy.
					matchFactors.Add(helpItem.ModifiedBy.Replace(" ", "_").IndexOf(searchWord.Substring(11), StringComparison.OrdinalIgnoreCase) >= 0 ? 1.0 : 0.0);
				}
				else if (StartsWith(searchWord, "modifiedin:") && searchWord.Length > 11)
				{
					if (!helpItem.IsModifiedOnNull())
					{
						try
						{
							TimeSpan timeFrame = DateTime.Now - helpItem.ModifiedOn.ToLocalTime();
							matchFactors.Add(timeFrame.Days > Int32.Parse(searchWord.Substring(11)) ? 0.0 : 1.0);
						}
						catch (Exception)
						{
							matchFactors.Add(0.0);
						}
					}
					else
					{
						matchFactors.Add(0.0);
					}
				}
				else
				{
					double match = 0.0;
					// A plain word adds 1 for the question, 1 for keywords and 0.4 for the answer;
					// found in question and answer it scores 1.4, so one word ranges from 0 to
					// 2.4.
					if (helpItem.Question.IndexOf(searchWord, StringComparison.OrdinalIgnoreCase) >= 0) match += 1.0;
					if (helpItem.Keywords.IndexOf(searchWord, StringComparison.OrdinalIgnoreCase) >= 0) match += 1.0;
					if (helpItem.Answer.IndexOf(searchWord, StringComparison.OrdinalIgnoreCase) >= 0) match += 0.4;
					matchFactors.Add(match);
				}
			}
			// Reached for an empty search without tags: every item passes, "initial" items score
			// 1000 and others 0.4, or 0.8 when tagged "faq".
			if (matchFactors.Count == 0 && tags.Length == 0)
			{
				// No criteria means return all results.
				// Items tagged "initial" are ranked above all others.
				if (Array.IndexOf(itemTags, "initial") != -1)
				{
					return 1000;
				}
				return (specifiedTagsMatchFactor + 0.4) * techAndDraftFactor;
			}
			// An empty search with requested tags scores items having any of them; items with none
			// fall through to the check below and score 0.
			if (searchString.Length == 0 && specifiedTagsMatchFactor != 0)
			{
				// No search string, but we have tags.
				return (1 + specifiedTagsMatchFactor) * techAndDraftFactor;
			}
			// Any zero factor excludes the item. "foo bar" with foo in the question (1) and bar
			// only in the answer (0.4) averages 0.7 before multipliers.
			if (matchFactors.Count == 0 || matchFactors.Contains(0.0))
				return 0;
			return matchFactors.Average() * (1 + specifiedTagsMatchFactor) * techAndDraftFactor * extraMatchFactor;

		}

		// See http://stackoverflow.com/questions/82483/does-c-have-a-split-which-ignores-char-delimiters-inside-of-quoted-strings
		public IEnumerable<string> SplitStringWithQuotes(string str)
		{
			// A quoted phrase yields its content without quotes; otherwise each run of
			// non-whitespace is one word, so `tag:ui "save file"` gives "tag:ui" and "save file",
			// and an unclosed quote stays part of its word.
			Regex r = new Regex(@"""(?<FIELD>[^""]*)""|(?<FIELD>\S+)");
			foreach (Match m in r.Matches(str))
				yield return m.Groups["FIELD"].Value;
		}

		// Returns null if no special tag specified in the search string, or specifies a behaviour
		// on whether we should search for items with or without this tag specified.
		private int? SearchForSpecialTag(string searchTag, string searchString, string helpTag, string[] itemTags)
		{
			// Tag presence is an exact, case-sensitive lookup, while the search check is a
			// case-insensitive substring test, so "#drafts" also counts as mentioning "#draft".
			bool hasSpecialTag = Array.IndexOf(itemTags, helpTag) != -1;
			if (hasSpecialTag && searchString.IndexOf(searchTag, StringComparison.OrdinalIgnoreCase) == -1)
				return 0;
			if (!hasSpecialTag && searchString.IndexOf(searchTag, StringComparison.OrdinalIgnoreCase) >= 0)
				return 0;

			// This point is reached with a tagged item only when the search contains the tag. The
			// item matches outright when nothing but the bare tag was typed.
			if (hasSpecialTag && searchString.Remove(searchString.IndexOf(searchTag, StringComparison.OrdinalIgnoreCase), searchTag.Length).Trim().Length == 0)
			{
				// For easier debugging, so you can see what items are in the "guide:", "tech", or "draft" tagged help items.
				return 1;
			}
			return null;
		}

		private int? SearchForStartsWithSpecialTag(string searchTag, ref string searchString, string helpTag, HelpDataSet.HelpItemsRow helpItem)
		{
			// Unlike SearchForSpecialTag, the marker counts only at the start of the search, and
			// the item test is a substring test on the raw Tags text, so "guide:" anywhere in it
			// counts.
			if (!StartsWith(searchString, searchTag) && helpItem.Tags.Contains(helpTag))
				return 0;
			if (StartsWith(searchString, searchTag) && !helpItem.Tags.Contains(helpTag))
				return 0;
			if (StartsWith(searchString, searchTag))
			{
				// Drop the tag so it doesn't mess up finding additional tags.
				searchString = searchString.Substring(searchTag.Length);
				if (searchString.Trim().Length == 0)
				{
					return 1;
				}
			}
			return null;
		}

		public string HelpItemsToXml(IEnumerable<HelpDataSet.HelpItemsRow> items)
		{
			StringBuilder sb = new StringBuilder();
			// Wraps every item in a HelpItems root; HelpItemToXml writes one item with no wrapper.
			XmlWriter xw = XmlWriter.Create(sb);
			xw.WriteStartDocument();
			xw.WriteStartElement("HelpItems");
			foreach (HelpDataSet.HelpItemsRow item in items)
				HelpItemToXmlWriter(xw, item);
			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Flush();
			return sb.ToString();
		}

		public string HelpItemToXml(HelpDataSet.HelpItemsRow item)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb);
			xw.WriteStartDocument();
			HelpItemToXmlWriter(xw, item);
			xw.WriteEndDocument();
			xw.Flush();
			return sb.ToString();
		}

		private void HelpItemToXmlWriter(XmlWriter xw, HelpDataSet.HelpItemsRow item)
		{
			xw.WriteStartElement("HelpItem");
			xw.WriteElementString("Id", item.Id);
			xw.WriteElementString("Language", item.Language);
			xw.WriteElementString("TranslationLink", item.TranslationLink);
			xw.WriteElementString("Question", item.Question);
			// The answer's XML is written raw, unescaped, so the converter's output is embedded as
			// elements in the item.
			xw.WriteRaw(WikiToAnswerXml(item.Answer));
			HelpDataSet.HelpItemsRow fallback = FindHelpItemByLink(item.TranslationLink, FallbackLanguage, false);
			// Holds the fallback counterpart's Id only when the two languages differ and a
			// counterpart exists, otherwise it is empty.
			xw.WriteElementString("Fallback", FallbackLanguage != Language && fallback != null ? fallback.Id : "");
			xw.WriteEndElement();
		}

		public HelpDataSet.HelpItemsRow FindHelpItemByLink(string translationLink, string language, bool fallback)
		{
			// With fallback false, only the given language is searched.
			return FindHelpItemByColumnSearch("TranslationLink", translationLink, language, fallback);
		}

		public HelpDataSet.HelpItemsRow FindHelpItemById(string helpId, string language)
		{
			return FindHelpItemByColumnSearch("ID", helpId, language, true);
		}

		public HelpDataSet.HelpItemsRow FindHelpItemByTag(string tag)
		{
			return FindHelpItemByTag(tag, Language);
		}

		private HelpDataSet.HelpItemsRow FindHelpItemByTag(string tag, string language)
		{
			// Returns the first row, in table order, that carries the exact tag, compared
			// case-insensitively.
			foreach (DataRow row in dataSet.HelpItems.Select("Language='" + language + "'", "", DataViewRowState.CurrentRows))
			{
				HelpDataSet.HelpItemsRow helpItem = (HelpDataSet.HelpItemsRow)row;
				var tags = helpItem.Tags.Split(new[] { ' ' });
				if (tags.Any(t => Equals(t, tag)))
					return helpItem;
			}
			return null;
		}

		public HelpDataSet.HelpItemsRow FindHelpItemByQuestion(string question)
		{
			foreach (DataRow row in dataSet.HelpItems.Select("Language='" + Language + "'", "", DataViewRowState.CurrentRows))
			{
				HelpDataSet.HelpItemsRow helpItem = (HelpDataSet.HelpItemsRow)row;
				if (Equals(helpItem.Question, question))
					return helpItem;
			}
			return null;
		}

		public HelpDataSet.HelpItemsRow FindGuide(string formName)
		{
			// A guide in the current language wins; the fallback language is tried only when none
			// exists.
			return FindHelpItemByTag("guide:" + formName) ?? FindHelpItemByTag("guide:" + formName, FallbackLanguage);
		}

		private static bool Equals(string s1, string s2)
		{
			// Ordinal and case-insensitive; calls with two strings bind to this overload rather
			// than object.Equals, and a null first argument throws.
			return s1.Equals(s2, StringComparison.OrdinalIgnoreCase);
		}

		private static bool StartsWith(string s, string startStr)
		{
			return s.StartsWith(startStr, StringComparison.OrdinalIgnoreCase);
		}

		public string WikiToAnswerXml(string wiki)
		{
			return wikiXmlConverter.ConvertToXml(wiki);
		}

		public string HelpXmlToBrowserHtml(string xml, string initialSelection, bool canEdit)
		{
			// The extension object gives the stylesheet access back to this manager; canEdit sets
			// the add, edit and delete parameters together.
			XsltArgumentList args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new HelpXsltExtensions(this));
			// A placeholder URL is passed and later replaced textually with the file URI of
			// dataPath.
			args.AddParam("DataUrlBase", "", "file:///ReplaceDataUrlBase");
			args.AddParam("InitialSelection", "", initialSelection);
			args.AddParam("CanAdd", "", canEdit);
			args.AddParam("CanEdit", "", canEdit);
			args.AddParam("CanDelete", "", canEdit);
			args.AddParam("Language", "", Language);
			args.AddParam("FallbackLanguage", "", FallbackLanguage);
			args.AddParam("Zoom", "", Properties.Settings.Default.Zoom);
			args.AddParam("RightToLeft", "", RightToLeft);
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb, helpBrowserXsl.OutputSettings);
			try
			{
				helpBrowserXsl.Transform(XmlReader.Create(new StringReader(xml)), args, xw);
			}
			catch (Exception e)
			{
				// Transform errors are returned as a red HTML fragment instead of being thrown.
				return @"<div style=""color:red"">" + e.Message + "</div>";
			}
			// Flushing first puts all buffered output into the builder before the placeholder is
			// replaced.
			xw.Flush();
			sb.Replace("file:///ReplaceDataUrlBase", UriHelper.CreateUri(dataPath).ToString());
			return sb.ToString();
		}

		public string HelpXmlToExportHtml(string xml)
		{
			// Same pipeline as the browser rendering, with the export stylesheet and no edit,
			// selection or zoom parameters.
			XsltArgumentList args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new HelpXsltExtensions(this));
			args.AddParam("DataUrlBase", "", "file:///ReplaceDataUrlBase");
			args.AddParam("Language", "", Language);
			args.AddParam("FallbackLanguage", "", FallbackLanguage);
			args.AddParam("RightToLeft", "", RightToLeft);
			StringBuilder sb = new StringBuilder();
			XmlWriter xw = XmlWriter.Create(sb, helpExportXsl.OutputSettings);
			try
			{
				helpExportXsl.Transform(XmlReader.Create(new StringReader(xml)), args, xw);
			}
			catch (Exception e)
			{
				return @"<div style=""color:red"">" + e.Message + "</div>";
			}
			xw.Flush();
			sb.Replace("file:///ReplaceDataUrlBase", UriHelper.CreateUri(dataPath).ToString());
			return sb.ToString();
		}

		public string HelpXmlToWiki(string xml)
		{
			return wikiXmlConverter.ConvertToWiki(xml);
		}

		public void SyncHelp(bool sendChanges)
		{
			if (helpSynchronizer == null)
				throw new InvalidOperationException("Internet disabled");
			// Synchronises the table and then writes the result to disk.
			helpSynchronizer.SyncTable(sendChanges, true);
			Save();
		}

		public void BackgroundSyncHelp()
		{
			if (helpSynchronizer == null)
				throw new InvalidOperationException("Internet disabled");
			// Results are applied later, when Search calls ProcessBackgroundReceiveChanges.
			helpSynchronizer.StartBackgroundReceiveChanges();
		}

		internal void HandleBrowserNavigate(IHtmlEditorAdaptor htmlEditor, BeforeNavigateEventArgs e)
		{
			IHTMLElement element;
			// Tip targets use a custom scheme under IE and an http-style URL with a query
			// otherwise.
			string showtip = HtmlEditorFactory.IsIE() ? "showtip:" : "http://somehost/showtip?";
			string hidetip = HtmlEditorFactory.IsIE() ? "hidetip:" : "http://somehost/hidetip?";
			if (e.Target.StartsWith("showhide:"))
			{
				string id = e.Target.Substring("showhide:".Length);
				element = htmlEditor.DocumentHTML.GetElementByID(id);
				// Toggling a collapsed element open raises HelpItemOpened with that element's id;
				// closing raises nothing.
				if (element.className == "collapsed")
				{
					element.className = "expanded";
					if (HelpItemOpened != null)
						HelpItemOpened(this, new HelpItemOpenedEventArgs { Id = id });
				}
				else
				{
					element.className = "collapsed";
				}
			}
			if (e.Target.StartsWith(showtip))
			{
				// Outside IE the navigation is cancelled so the page stays in place.
				e.Cancel = !HtmlEditorFactory.IsIE();
				element = htmlEditor.DocumentHTML.GetElementByID("tooltip_" + e.Target.Substring(showtip.Length));
				IHTMLElement tipLink = htmlEditor.DocumentHTML.GetElementByID("tiplink_" + e.Target.Substring(showtip.Length));
				// The tooltip goes 20px right of and 20px below the link's bottom, clamped 20px
				// inside the body's right edge and never left of 0. Body edge 800, tip width 300,
				// link x 600: posX 620, 620+300 > 780, so posX becomes 480.
				int browserRightEdge = htmlEditor.HtmlDocument2.GetBody().offsetLeft + htmlEditor.HtmlDocument2.GetBody().offsetWidth;
				int posX = FindPosX(tipLink) + 20;
				int posY = FindPosY(tipLink) + tipLink.offsetHeight + 20;
				if (posX + element.offsetWidth > browserRightEdge - 20)
					posX = browserRightEdge - element.offsetWidth - 20;
				if (posX < 0)
					posX = 0;
				element.style.SetTop(posY + "px");
				element.style.SetLeft(posX + "px");
				element.style.SetVisibility("visible");
			}
			if (e.Target.StartsWith(hidetip))
			{
				e.Cancel = !HtmlEditorFactory.IsIE();
				element = htmlEditor.DocumentHTML.GetElementByID("tooltip_" + e.Target.Substring(hidetip.Length));
				element.style.SetVisibility("hidden");
			}
		}

		/// <summary>
		/// Sums offsets up the offsetParent chain to get a page coordinate; FindPosY does the same
		/// with offsetTop, and both require a non-null element.
		/// </summary>
		private static int FindPosX(IHTMLElement elem)
		{
			int posX = 0;
			do
			{
				posX += elem.offsetLeft;
				elem = elem.offsetParent;
			} while (elem != null);
			return posX;
		}

		private static int FindPosY(IHTMLElement elem)
		{
			int posX = 0;
			do
			{
				posX += elem.offsetTop;
				elem = elem.offsetParent;
			} while (elem != null);
			return posX;
		}

		public void ChangeApplication(string newApplication)
		{
			// Maps every translation link to itself, so all rows keep their groups and every
			// internal link still resolves.
			Dictionary<string, string> transLinkMap = new Dictionary<string, string>();
			foreach (HelpDataSet.HelpItemsRow row in dataSet.HelpItems.Rows)
				transLinkMap[row.TranslationLink] = row.TranslationLink;
			ChangeRowApplications(newApplication, new List<HelpDataSet.HelpItemsRow>(dataSet.HelpItems.Rows.Cast<HelpDataSet.HelpItemsRow>()), transLinkMap);
		}

		public void ChangeRowApplications(string newApplication, List<HelpDataSet.HelpItemsRow> rows, Dictionary<string, string> transLinkMap)
		{
			// Requires internet access because the moved rows are sent to the server at the end.
			if (internetDisabled)
				throw new InvalidOperationException("Internet disabled");
			// Handlers are detached so the rewrite is neither logged nor stamped; they are not
			// reattached because the process exits afterwards.
			dataSet.HelpItems.ColumnChanging -= HelpItems_ColumnChanging;
			dataSet.HelpItems.ColumnChanged -= HelpItems_ColumnChanged;
			int brokenLinks = 0;
			foreach (HelpDataSet.HelpItemsRow row in rows)
			{
				row.Id = Guid.NewGuid().ToString();
				row.Application = newApplication;
				// Every row's current link must be a key in the map, otherwise the indexer throws.
				row.TranslationLink = transLinkMap[row.TranslationLink];
				var answer = row.Answer;
				var pattern = @"\{link:(.*?)\}";
				// The lazy pattern stops at the first closing brace; references missing from the
				// map are replaced and counted.
				var answer2 = Regex.Replace(answer, pattern, match =>
				{
					string translink;
					if (!transLinkMap.TryGetValue(match.Groups[1].Value, out translink))
					{
						translink = "000000000000"; // invalid translation link
						brokenLinks += 1;
					}
					return "{link:" + translink + "}";
				});
				row.Answer = answer2;
				// Accepting and then marking the row as added makes the synchronizer send it as a
				// new insert under the new application.
				row.AcceptChanges();
				row.SetAdded();
			}
			Console.WriteLine("Warning: {0} broken links", brokenLinks);
			application = newApplication;
			// The synchronizer is recreated so its query selects the new application, changes are
			// sent, and the result is saved before the process exits.
			helpSynchronizer = CreateHelpSynchronizer();
			helpSynchronizer.SyncTable(true, false);
			Save();
			Environment.Exit(0);
		}

		public void DumpAnswersAndRoundtrips()
		{
			StringBuilder beforeBuilder = new StringBuilder();
			StringBuilder afterBuilder = new StringBuilder();
			// Uses the literal "en" rather than Language; both files go to the current working
			// directory with entries in the same order for comparison.
			foreach (DataRow row in dataSet.HelpItems.Select("Language='en'"))
			{
				HelpDataSet.HelpItemsRow helpItem = (HelpDataSet.HelpItemsRow)row;
				beforeBuilder.AppendLine(helpItem.Answer);
				beforeBuilder.AppendLine("----------------------------");

				// Round-trip it, wiki->xml->wiki
				var xml = WikiToAnswerXml(helpItem.Answer);
				var doc = new XmlDocument();
				doc.LoadXml(xml);
				var wiki2 = HelpXmlToWiki(doc.OuterXml);
				afterBuilder.AppendLine(wiki2);
				afterBuilder.AppendLine("----------------------------");
			}
			File.WriteAllText("BeforeWiki.txt", beforeBuilder.ToString(), Encoding.UTF8);
			File.WriteAllText("AfterWiki.txt", afterBuilder.ToString(), Encoding.UTF8);
		}

		private HelpDataSet.HelpItemsRow FindHelpItemByColumnSearch(string searchColumn, string itemToSearchFor, string language, bool fallback)
		{
			// The filter is built by formatting the values into the expression; the first match in
			// the given language is returned, then optionally the first in FallbackLanguage,
			// otherwise null.
			DataRow[] helpItems = dataSet.HelpItems.Select(string.Format("{0}='{1}' AND Language='{2}'", searchColumn, itemToSearchFor, language), "", DataViewRowState.CurrentRows);
			if (helpItems.Length > 0)
			{
				return (HelpDataSet.HelpItemsRow)helpItems[0];
			}
			if (fallback)
			{
				helpItems = dataSet.HelpItems.Select(string.Format("{0}='{1}' AND Language='{2}'", searchColumn, itemToSearchFor, FallbackLanguage), "", DataViewRowState.CurrentRows);
				if (helpItems.Length > 0)
				{
					return (HelpDataSet.HelpItemsRow)helpItems[0];
				}
			}
			return null;
		}
	}
}
