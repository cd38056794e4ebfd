using System;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Adaptor;
using Gecko.DOM;
using HelpSystem;
using quavitra;

namespace Synozo.Tests.HelpSystem
{
	/// <summary>
	/// A help file in a folder of its own, opened by a help manager that is HelpManager.Default
	/// (as the start makes it) until disposed.
	/// </summary>
	sealed class HelpFile : IDisposable
	{
		private readonly HelpManager previous = HelpManager.Default;

		public HelpFile()
		{
			Folder = Path.Combine(Path.GetTempPath(), "synozo-help-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Folder);
			Manager = Open();
			HelpManager.Default = Manager;
		}

		public string Folder { get; private set; }

		public string FilePath
		{
			get { return Path.Combine(Folder, "SynozoHelp.xml"); }
		}

		public HelpManager Manager { get; private set; }

		/// <summary>A new manager on the file, as the next start would make it.</summary>
		public HelpManager Open()
		{
			return new HelpManager("Synozo", FilePath, true) { User = "Ann Lee" };
		}

		/// <summary>A topic put in the help (not yet saved).</summary>
		public HelpDataSet.HelpItemsRow Add(string question, string answer, string tags = "", string keywords = "")
		{
			HelpDataSet.HelpItemsRow item = Manager.CreateHelpItem();
			item.Question = question;
			item.Answer = answer;
			item.Tags = tags;
			item.Keywords = keywords;
			Manager.DataSet.HelpItems.Rows.Add(item);
			return item;
		}

		public void Dispose()
		{
			HelpManager.Default = previous;
			Directory.Delete(Folder, true);
		}
	}

	static class Ui
	{
		/// <summary>
		/// Shows the form and, in its message loop, calls each step until it returns true, then the
		/// next one; closes every open form after the last. A step that opens a modal dialog posts
		/// that action (BeginInvoke), so that the following steps run in the dialog's loop.
		/// </summary>
		public static void Run(Form form, params Func<bool>[] steps)
		{
			Exception failure = null;
			int next = 0;
			DateTime end = DateTime.Now.AddSeconds(30);
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				try
				{
					if (steps[next]())
					{
						next++;
						end = DateTime.Now.AddSeconds(30);
					}
					if (next < steps.Length && DateTime.Now < end)
						return;
					if (next < steps.Length)
						throw new TimeoutException("step " + next + " did not happen");
				}
				catch (Exception ex)
				{
					failure = ex;
				}
				timer.Stop();
				foreach (Form open in Application.OpenForms.Cast<Form>().Reverse().ToList())
					open.Close();
			};
			form.Shown += (s, e) => timer.Start();
			Application.Run(form);
			timer.Dispose();
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		public static T Open<T>() where T : Form
		{
			return Application.OpenForms.OfType<T>().FirstOrDefault();
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).FirstOrDefault();
		}

		/// <summary>The text of the page an HTML view of the form shows.</summary>
		public static string PageText(Control parent, string viewName)
		{
			var view = Find<HtmlEditorAdaptor>(parent, viewName);
			return view.ReadyState == "complete" ? view.HtmlDocument2.GetBody().innerText : "";
		}

		/// <summary>Clicks the first link of the page whose target starts with prefix.</summary>
		public static void ClickLink(Control parent, string viewName, string prefix)
		{
			var page = (FirefoxHtmlEditor)Find<HtmlEditorAdaptor>(parent, viewName).Controls[0];
			GeckoAnchorElement link = page.Document.GetElementsByTagName("a").OfType<GeckoAnchorElement>().First(a => a.Href.StartsWith(prefix));
			page.ClickNode(link.FirstChild, 0);
		}
	}
}
