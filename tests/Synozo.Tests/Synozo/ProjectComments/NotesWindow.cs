using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Windows.Forms;
using Gecko;
using Synozo.ProjectComments;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Projects;

namespace Synozo.Tests.Synozo.ProjectComments
{
	/// <summary>
	/// The main window on a projects folder holding project ABC (Matthew), opened from the Project menu;
	/// runs a test's steps in the window's message loop once the editor has its page, and helps them
	/// select words, wait for a window and type in a page as a person would.
	/// </summary>
	sealed class NotesWindow : IDisposable
	{
		public readonly ProjectsFolder Folder = new ProjectsFolder();
		public MainForm Form;

		public NotesWindow(string matthew)
		{
			Folder.WriteProject("ABC", "", "MAT", matthew);
			Program.CopyMissingDataFiles(Folder.Path);
			Folder.Initialize();
			ThreadStatus.RereadThreadStatus();
			// the notes of an ABC of an earlier test's folder
			CommentManager.RemoveCommentManager("ABC");
		}

		public ScrText Project
		{
			get { return ScrTextCollection.Get("ABC"); }
		}

		/// <summary>
		/// Opens ABC and runs a test's script in the window's message loop: the script runs up to each
		/// condition it yields, and goes on once the condition holds (the loop runs, and goes idle, in
		/// between, as the pages load on idle). Windows it left open are closed at its end.
		/// </summary>
		public void Run(IEnumerable<Func<bool>> script)
		{
			Form = new MainForm();
			((ToolStripMenuItem)Form.MainMenuStrip.Items["projectMenu"]).DropDownItems["project_ABC"].PerformClick();
			IEnumerator<Func<bool>> steps = script.GetEnumerator();
			Func<bool> waitingFor = () => Form.Editor.IsFullyLoaded && EditorBrowser(Form.Editor) != null;
			Exception failure = null;
			DateTime end = DateTime.Now.AddSeconds(30);
			var timer = new Timer { Interval = 20 };
			timer.Tick += (s, e) =>
			{
				try
				{
					if (!waitingFor())
					{
						if (DateTime.Now > end)
							throw new TimeoutException("waited in vain");
						return;
					}
					timer.Stop();
					bool more = steps.MoveNext();
					waitingFor = more ? steps.Current : null;
					if (more)
					{
						timer.Start();
						return;
					}
				}
				catch (Exception ex)
				{
					timer.Stop();
					failure = ex;
				}
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList())
					form.Close();
				if (Form.Editor.Modified)
					Form.Editor.Revert();
				Form.Close();
			};
			Form.Shown += (s, e) => timer.Start();
			// A modal loop, as Mono raises ApplicationExit at the end of each Application.Run (see EditorHost).
			Form.ShowDialog();
			timer.Dispose();
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>Clicks a menu item of the main window (by its name).</summary>
		public void ClickMenu(string menu, string item)
		{
			var dropDown = (ToolStripMenuItem)Form.MainMenuStrip.Items[menu];
			dropDown.ShowDropDown();
			dropDown.DropDownItems[item].PerformClick();
			dropDown.HideDropDown();
			EditorHost.Pump();
		}

		/// <summary>The browser showing the page of an HTML control (the first in the control, or the one holding words).</summary>
		public static GeckoWebBrowser EditorBrowser(Control control, string words = "")
		{
			return Descendants(control).OfType<GeckoWebBrowser>().FirstOrDefault(b => b.Document != null && b.Document.Body != null &&
				b.Document.Body.TextContent.Contains(words));
		}

		/// <summary>
		/// Selects words in the page of a control's browser that holds them, as a person would with the
		/// mouse; returns that browser.
		/// </summary>
		public static GeckoWebBrowser Select(Control control, string words)
		{
			foreach (GeckoWebBrowser browser in Descendants(control).OfType<GeckoWebBrowser>().Where(b => b.Document != null && b.Document.Body != null))
			{
				foreach (GeckoNode node in Nodes(browser.Document.Body))
				{
					int offset = node.NodeType == NodeType.Text ? node.TextContent.IndexOf(words, StringComparison.Ordinal) : -1;
					if (offset < 0)
						continue;
					// a click there first, which makes the pane the active one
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
			}
			throw new ArgumentException("'" + words + "' is not in a page");
		}

		/// <summary>The open window of a type once its page shows an element with the given id, or null.</summary>
		public static T OpenForm<T>(string id) where T : Form
		{
			return Application.OpenForms.OfType<T>().FirstOrDefault(f => EditorBrowser(f) != null &&
				EditorBrowser(f).Document.GetHtmlElementById(id) != null);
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

		public void Dispose()
		{
			if (Form != null)
				Form.Dispose();
			Folder.Dispose();
		}
	}
}
