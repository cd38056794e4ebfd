/*
 * Checks the help manager on a temporary help file from the HelpFile fixture: saving topics and
 * reading them back, stamping edits, searching with words, tags and filters, converting wiki
 * markup to answer XML and back, and Spanish fallback and translation. xUnit builds the class anew
 * for each test, so every test gets a fresh HelpFile, which Dispose releases.
 */
using System.Linq;
using HelpSystem;
using Xunit;

namespace Synozo.Tests.HelpSystem
{
	[Collection("UI")] // HelpManager.Default
	public class HelpManagerTests : System.IDisposable
	{
		private readonly HelpFile help = new HelpFile();

		public void Dispose()
		{
			help.Dispose();
		}

		[Fact]
		public void TopicWrittenInWikiIsSavedAndReadBackFromTheHelpFile()
		{
			// Three quotes mark bold, two italic, a blank line a paragraph and a leading asterisk
			// a bullet; the assertion below shows each of them in the XML.
			string wiki = "Use '''File''' then ''Save''.\r\n\r\n* See {link:0a1b2c3d4e5f}\r\n* Or {search:backup}";
			string id = help.Add("How do I save?", wiki, "faq", "store").Id;
			help.Manager.Save();

			HelpManager reopened = help.Open();
			HelpDataSet.HelpItemsRow item = reopened.FindHelpItemById(id, "en");
			Assert.Equal("How do I save?", item.Question);
			Assert.Equal(wiki, item.Answer);
			// The creator was not passed to Add: the manager fills it in from its current user.
			Assert.Equal("Ann Lee", item.CreatedBy);
			Assert.Contains("<Answer>Use <b>File</b> then <i>Save</i>.<p/><ul><li>See <link id=\"0a1b2c3d4e5f\"/></li><li>Or <search>backup</search></li></ul></Answer>",
				reopened.HelpItemToXml(item));
		}

		[Fact]
		public void EditingASyncedTopicStampsWhoChangedItAndWhen()
		{
			HelpDataSet.HelpItemsRow item = help.Add("Q", "A");
			// AcceptChanges makes the row unchanged, as if synced. Assigning the value it already
			// holds then stamps nothing, while a real change stamps both ModifiedBy and
			// ModifiedOn.
			item.AcceptChanges();
			help.Manager.User = "Bob";
			item.Answer = "A";
			Assert.True(item.IsModifiedOnNull());

			item.Answer = "B";
			Assert.Equal("Bob", item.ModifiedBy);
			Assert.False(item.IsModifiedOnNull());
		}

		[Fact]
		public void SearchRanksTopicsAndKeepsSpecialTopicsApart()
		{
			var faq = help.Add("How do I print a book?", "Choose Print.", "faq", "print");
			var setup = help.Add("Page setup", "Before you print, choose the paper.");
			setup.CreatedBy = "Bob";
			var draft = help.Add("Print preview", "Not written yet.", "draft");
			var guide = help.Add("Printing step by step", "{guidestep:uiPrint|1} Click here.", "guide:PrintForm");
			var welcome = help.Add("Welcome", "Start here.", "initial");
			HelpManager m = help.Manager;

			// A question or keyword hit outranks an answer hit, a faq counts double; drafts and guides stay out.
			Assert.Equal(new[] { faq, setup }, m.Search("print"));
			// Every word must match, and no topic holds zebra.
			Assert.Empty(m.Search("print zebra"));
			Assert.Equal(welcome, m.Search("").First());
			Assert.Equal(new[] { guide }, m.Search("#guide"));
			Assert.Equal(new[] { draft }, m.Search("#draft"));
			// The bare tag is found wherever it stands in the box, also when the search has tags.
			Assert.Equal(new[] { draft }, m.Search(" #draft", "form:PrintForm"));
			Assert.Equal(new[] { faq }, m.Search("tag:fa"));
			Assert.Equal(new[] { setup }, m.Search("print createdby:bob"));
			// The filter ignores case, and its underscore matches the space in the default
			// creator's name.
			Assert.Equal(new[] { faq, welcome }, m.Search("createdby:ann_lee").OrderBy(t => t.Question));
		}

		[Fact]
		public void WikiTurnsIntoAnswerXmlAndBackAndBrokenMarkupIsFound()
		{
			// A backslash keeps an entity such as &lt; as text, and the XML must convert back to
			// the exact wiki string.
			string wiki = "Intro ''it'' {link:0a1b2c3d4e5f}.\r\n\r\n# one\r\n# {tip:two|the second}\r\n\r\nThen {guidestep:uiOK|1} \\&lt;done\\&gt;";
			string xml = help.Manager.WikiToAnswerXml(wiki);
			Assert.Equal("<Answer>Intro <i>it</i> <link id=\"0a1b2c3d4e5f\"/>.<p/><ol><li>one</li><li><tip title=\"the second\">two</tip></li></ol><p/>"
				+ "Then <guidestep control=\"uiOK\" label=\"1\"/> &lt;done&gt;</Answer>", xml);
			Assert.Equal(wiki, help.Manager.HelpXmlToWiki(xml));

			var broken = help.Add("Broken", "A <b>bold start");
			help.Add("Fine", "All '''well'''");
			Assert.Contains("<error>", help.Manager.WikiToAnswerXml(broken.Answer));
			Assert.Equal(new[] { broken }, help.Manager.Search("#error"));
		}

		[Fact]
		public void UntranslatedTopicsFallBackToEnglishAndARefusedAutoTranslationStillGivesATranslation()
		{
			var english = help.Add("How do I print?", "Choose Print.", "faq");
			HelpManager m = help.Manager;
			m.Language = "es";
			Assert.Equal(new[] { english }, m.Search("print"));

			// The translation service stand-in refuses: the new translation is kept, untranslated.
			HelpDataSet.HelpItemsRow spanish = m.CreateTranslation(english, true);
			Assert.Equal("es", spanish.Language);
			Assert.Equal(english.TranslationLink, spanish.TranslationLink);
			Assert.Equal("faq", spanish.Tags);
			spanish.Question = "Como imprimo?";
			m.DataSet.HelpItems.Rows.Add(spanish);

			// Once a Spanish row exists, its English original is no longer found for English
			// words.
			Assert.Equal(new[] { spanish }, m.Search("imprimo"));
			Assert.Empty(m.Search("print"));
			// The answer stays untranslated, so the XML names the English topic as its fallback.
			Assert.Contains("<Fallback>" + english.Id + "</Fallback>", m.HelpItemToXml(spanish));
		}
	}
}
