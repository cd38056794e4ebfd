using System;
using System.Linq;
using System.Windows.Forms;
using Adaptor;
using Gecko;
using Synozo.ScriptureEditor;
using Synozo.Tests.Adaptor;
using Synozo.Tests.Synozo.Projects;

namespace Synozo.Tests.Synozo.Editor
{
	/// <summary>
	/// The main window on a projects folder (with the shipped data files) holding project ABC, its
	/// Matthew as given; opens ABC from the Project menu, shows the window until the editor's
	/// panes have their pages and runs the steps in its message loop.
	/// </summary>
	sealed class EditorWindow : IDisposable
	{
		public readonly ProjectsFolder Folder = new ProjectsFolder();
		public MainForm Form;

		public EditorWindow(string matthew, string extraSettings = "")
		{
			Folder.WriteProject("ABC", extraSettings, "MAT", matthew);
			Program.CopyMissingDataFiles(Folder.Path);
			Folder.Initialize();
		}

		public ScriptureEditorControl Editor
		{
			get { return Form.Editor; }
		}

		public UsfmMultiPaneControl Panes
		{
			get { return (UsfmMultiPaneControl)Editor.UsfmPane; }
		}

		/// <summary>The pane of a view (0: the main pane, 1: its notes pane).</summary>
		public UsfmSinglePaneControl Pane(int index)
		{
			var panes = Controls(Panes).OfType<UsfmSinglePaneControl>().ToList();
			return index == 0 ? panes.Single(p => p.View.Equals(Editor.View)) : panes.Single(p => !p.View.Equals(Editor.View));
		}

		/// <summary>The browser of a pane, which clicks and types as a person would.</summary>
		public GeckoWebBrowser Browser(int index)
		{
			return (GeckoWebBrowser)Pane(index).HtmlEditor.Control;
		}

		/// <summary>The line of the main pane's USFM (reformatted) that starts so.</summary>
		public string Line(string start)
		{
			Pane(0).ReformatNow();
			return Pane(0).Usfm.Split(new[] { "\r\n" }, StringSplitOptions.None).First(l => l.StartsWith(start));
		}

		/// <summary>The text node holding words in a pane, and the words' offset in it.</summary>
		public GeckoNode TextNode(int pane, string words, out int offset)
		{
			foreach (GeckoNode node in Descendants(Browser(pane).Document.Body))
			{
				if (node.NodeType == NodeType.Text && node.TextContent.Contains(words))
				{
					offset = node.TextContent.IndexOf(words, StringComparison.Ordinal);
					return node;
				}
			}
			throw new ArgumentException("'" + words + "' is in no text node of pane " + pane);
		}

		/// <summary>Clicks in a pane just before words.</summary>
		public void ClickBefore(int pane, string words)
		{
			// the focus comes first: a pane taking it may take the other's changes into its page
			Browser(pane).Focus();
			EditorHost.Pump();
			int offset;
			GeckoNode node = TextNode(pane, words, out offset);
			Browser(pane).ClickNode(node, offset);
			EditorHost.Pump();
		}

		private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control c in Controls(child))
					yield return c;
			}
		}

		private static System.Collections.Generic.IEnumerable<GeckoNode> Descendants(GeckoNode node)
		{
			foreach (GeckoNode child in node.ChildNodes)
			{
				yield return child;
				foreach (GeckoNode d in Descendants(child))
					yield return d;
			}
		}

		/// <summary>
		/// Runs an action that may show message boxes, closing each (unanswered) as it appears;
		/// returns their captions.
		/// </summary>
		public System.Collections.Generic.List<string> CloseMessageBoxesWhile(Action action)
		{
			var captions = new System.Collections.Generic.List<string>();
			using (Timer timer = new Timer { Interval = 50 })
			{
				timer.Tick += (s, e) =>
				{
					foreach (Form box in Application.OpenForms.OfType<Form>().Where(f => f.Modal && f != Form).ToList())
					{
						captions.Add(box.Text);
						box.Close();
					}
				};
				timer.Start();
				action();
				EditorHost.Pump();
			}
			return captions;
		}

		/// <summary>
		/// Runs the loop (with its idle time, when the editor loads its pages) until the condition
		/// holds.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(20);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException("waited in vain");
				Application.RaiseIdle(EventArgs.Empty);
				EditorHost.Pump();
				System.Threading.Thread.Sleep(20);
			}
		}

		public void Run(Action steps)
		{
			Form = new MainForm();
			ToolStripMenuItem projectMenu = (ToolStripMenuItem)Form.MainMenuStrip.Items["projectMenu"];
			projectMenu.DropDownItems["project_ABC"].PerformClick();
			EditorHost.Run(Form, () => Editor.IsFullyLoaded && Pane(0).SetupComplete, () =>
			{
				try
				{
					EditorHost.Pump();
					steps();
					EditorHost.Pump();
				}
				finally
				{
					// changes a test did not save are dropped, so that closing asks nothing
					if (Editor.Modified)
						Editor.Revert();
				}
			});
		}

		public void Dispose()
		{
			if (Form != null)
				Form.Dispose();
			Folder.Dispose();
		}
	}
}
