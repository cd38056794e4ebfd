using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Synozo.ProjectComments;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Editor;

namespace Synozo.Tests.Synozo.ProjectComments
{
	/// <summary>
	/// The notes' windows beside the main window of an EditorWindow: notes of an earlier test's ABC
	/// forgotten, menu items clicked, words selected in a page as a person would, the windows the notes
	/// open found once their pages are loaded.
	/// </summary>
	static class NotesWindow
	{
		/// <summary>Forgets the notes and read marks of an ABC of an earlier test's folder.</summary>
		public static void Reset()
		{
			ThreadStatus.RereadThreadStatus();
			CommentManager.RemoveCommentManager("ABC");
		}

		/// <summary>Clicks a menu item of the main window (by its name).</summary>
		public static void ClickMenu(MainForm form, string menu, string item)
		{
			var dropDown = (ToolStripMenuItem)form.MainMenuStrip.Items[menu];
			dropDown.ShowDropDown();
			dropDown.DropDownItems[item].PerformClick();
			dropDown.HideDropDown();
			EditorHost.Pump();
		}

		/// <summary>The browser of a control whose page holds the words (any loaded page without words).</summary>
		public static GeckoWebBrowser EditorBrowser(Control control, string words = "")
		{
			return Descendants(control).OfType<GeckoWebBrowser>().FirstOrDefault(b => b.Document != null && b.Document.Body != null &&
				b.Document.Body.TextContent.Contains(words));
		}

		/// <summary>
		/// Selects words in the page of a control's browser that holds them, as a person would with the
		/// mouse (a click there first, which makes the pane the active one); returns that browser.
		/// </summary>
		public static GeckoWebBrowser Select(Control control, string words)
		{
			GeckoWebBrowser browser = EditorBrowser(control, words);
			GeckoNode node = Nodes(browser.Document.Body).First(n => n.NodeType == NodeType.Text && n.TextContent.Contains(words));
			int offset = node.TextContent.IndexOf(words, StringComparison.Ordinal);
			browser.ClickNode(node, offset);
			EditorHost.Pump();
			GeckoRange range = browser.Document.CreateRange();
			range.SetStart(node, offset);
			range.SetEnd(node, offset + words.Length);
			browser.Window.Selection.RemoveAllRanges();
			browser.Window.Selection.AddRange(range);
			EditorHost.Pump();
			return browser;
		}

		/// <summary>The browser of a control whose page shows an element with the given id, or null.</summary>
		public static GeckoWebBrowser PageWith(Control control, string id)
		{
			return Descendants(control).OfType<GeckoWebBrowser>().FirstOrDefault(b => b.Document != null && b.Document.Body != null &&
				b.Document.GetHtmlElementById(id) != null);
		}

		/// <summary>The open window of a type once its page shows an element with the given id, or null.</summary>
		public static T OpenForm<T>(string id) where T : Form
		{
			return Application.OpenForms.OfType<T>().FirstOrDefault(f => PageWith(f, id) != null);
		}

		/// <summary>Closes the windows a test left open beside the main window.</summary>
		public static void CloseOthers()
		{
			foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => !(f is MainForm)).ToList())
				other.Close();
		}

		public static IEnumerable<Control> Descendants(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control c in Descendants(child))
					yield return c;
			}
		}

		private static IEnumerable<GeckoNode> Nodes(GeckoNode node)
		{
			foreach (GeckoNode child in node.ChildNodes)
			{
				yield return child;
				foreach (GeckoNode d in Nodes(child))
					yield return d;
			}
		}
	}
}
