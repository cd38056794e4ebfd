/*
 * Builds a notes report from the user's choice of projects and books. The constructor fills two
 * checked lists: every given project is checked, and every book present in any given project is
 * checked only if the given BookSet selects it. Clicking Create Report runs ShowReport. ShowReport
 * loads the embedded XSLT and CSS, fills in the CSS placeholders, and hands both, with the XML
 * from CreateReportXml, to a new modeless XmlReportForm. The OK button also carries
 * DialogResult.OK, so this dialog closes afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using NetLoc;
using Synozo.FormattedEditor;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// Asks which of the given projects and which books to report on (the given books checked), then
	/// shows their notes, in verse order, as a report (XmlReportForm) that can be printed or saved.
	/// </summary>
	public class CreateCommentReportForm : Form
	{
		/// <summary>
		/// Items are the ScrText objects themselves; CreateReportXml and ShowReport cast the
		/// checked items back to ScrText.
		/// </summary>
		private readonly CheckedListBox uiProjects = new CheckedListBox { Name = "uiProjects", Dock = DockStyle.Fill, CheckOnClick = true };
		/// <summary>
		/// Items are BookItem objects, cast back in CreateReportXml.
		/// </summary>
		private readonly CheckedListBox uiBooks = new CheckedListBox { Name = "uiBooks", Dock = DockStyle.Fill, CheckOnClick = true };
		/// <summary>
		/// Starts unchecked, so by default threads with NoteStatus.Deleted are left out of the
		/// report.
		/// </summary>
		private readonly CheckBox uiIncludeResolved = new CheckBox { Name = "uiIncludeResolved", Text = "Include resolved notes", AutoSize = true };

		public CreateCommentReportForm(List<ScrText> scrTexts, BookSet books)
		{
			Name = "CreateCommentReportForm";
			Text = "Notes Report";
			ClientSize = new System.Drawing.Size(420, 340);
			StartPosition = FormStartPosition.CenterParent;
			foreach (ScrText scrText in scrTexts)
				uiProjects.Items.Add(scrText, true);
			// The book list is the union of every project's present books, without duplicates and
			// in ascending number: projects with books 40, 41 and 41, 42 give 40, 41, 42.
			foreach (int bookNum in scrTexts.SelectMany(s => s.BooksPresentSet.SelectedBookNumbers).Distinct().OrderBy(n => n))
				uiBooks.Items.Add(new BookItem(bookNum), books.IsSelected(bookNum));

			Button uiOK = new Button { Name = "uiOK", Text = "&Create Report", AutoSize = true, DialogResult = DialogResult.OK };
			Button uiCancel = new Button { Name = "uiCancel", Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };
			// The report is built in this Click handler; the button's DialogResult then ends the
			// dialog, and Enter does the same through AcceptButton.
			uiOK.Click += (s, e) => ShowReport();
			var buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			// The panel lays out right to left, so Cancel sits at the right edge, Create Report
			// beside it and the checkbox leftmost.
			buttons.Controls.AddRange(new Control[] { uiCancel, uiOK, uiIncludeResolved });
			var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3 };
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			layout.Controls.Add(new Label { Text = "Projects:", AutoSize = true }, 0, 0);
			layout.Controls.Add(new Label { Text = "Books:", AutoSize = true }, 1, 0);
			layout.Controls.Add(uiProjects, 0, 1);
			layout.Controls.Add(uiBooks, 1, 1);
			// The button row spans both columns, under the two lists.
			layout.Controls.Add(buttons, 0, 2);
			layout.SetColumnSpan(buttons, 2);
			Controls.Add(layout);
			AcceptButton = uiOK;
			CancelButton = uiCancel;
			Localizer.Ctrl(this);
		}

		/// <summary>
		/// The notes of the checked projects in the checked books (unresolved ones only, unless
		/// resolved ones are asked for), in verse order, as the XML the report is made from.
		/// </summary>
		public string CreateReportXml()
		{
			// Book numbers of the checked books; the HashSet makes the per-comment test a
			// constant-time lookup.
			var books = new HashSet<int>(uiBooks.CheckedItems.Cast<BookItem>().Select(b => b.BookNum));
			var threads = new CommentListForm.ThreadList();
			foreach (ScrText scrText in uiProjects.CheckedItems.Cast<ScrText>())
			{
				// FindThreads gets a predicate on each comment's book; with the box unchecked,
				// threads whose Status is NoteStatus.Deleted are then dropped.
				var projectThreads = CommentManager.GetCommentManager(scrText.Name)
					.FindThreads(c => books.Contains(c.VerseRef.BookNum))
					.Where(t => uiIncludeResolved.Checked || t.Status != NoteStatus.Deleted).ToList();
				// Sorting happens per project, before appending. The XML therefore lists one
				// project's threads in verse order, then the next project's, without interleaving
				// projects by verse.
				projectThreads.Sort(CommentComparer.VerseComparer);
				threads.Threads.AddRange(projectThreads);
			}
			var sw = new StringWriter();
			// The ThreadList is serialized to a string, and this is the XML the stylesheet in
			// ShowReport transforms.
			Utilities.Memento.CreateXmlSerializer(typeof(CommentListForm.ThreadList)).Serialize(sw, threads);
			return sw.ToString();
		}

		private void ShowReport()
		{
			var transform = new XslCompiledTransform();
			// Given a Type, GetManifestResourceStream looks the name up in that type's namespace,
			// so the stylesheet must be embedded as Synozo.ProjectComments.CommentReport.xslt.
			transform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CreateCommentReportForm), "CommentReport.xslt")));
			// Checked project names, in list order; they feed the tag CSS and the window title.
			List<string> names = uiProjects.CheckedItems.Cast<ScrText>().Select(s => s.Name).ToList();
			// BASEPATH becomes a URI for the ProjectComments folder under the application's base
			// directory. PROJECT_FONT becomes the first checked project's default font, or an
			// empty string when none is checked. The tag CSS for all checked projects is appended
			// after both are filled.
			string css = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(CreateCommentReportForm), "CommentListCss.css")).ReadToEnd()
				.Replace("BASEPATH", Utilities.UriHelper.CreateUri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ProjectComments")).ToString())
				.Replace("PROJECT_FONT", names.Count > 0 ? ScrTextCollection.Get(names[0]).DefaultFont : "")
				+ CommentTags.CreateCss(names);
			// In English, projects A and B give the title "Notes - A, B".
			var report = new XmlReportForm { Text = Localizer.Str("Notes") + " - " + string.Join(", ", names.ToArray()) };
			// The extension object is registered under the commentreport name before Setup and
			// Display, so it is in place when the XML is shown.
			report.XmlDisplayControl.AddXslExtension("commentreport", new CommentReportXslExtensions());
			report.Setup(css, transform);
			report.Display(CreateReportXml());
			report.Show();
		}

		/// <summary>A book of the list, shown by its name.</summary>
		private sealed class BookItem
		{
			public readonly int BookNum;

			public BookItem(int bookNum)
			{
				BookNum = bookNum;
			}

			/// <summary>
			/// CheckedListBox shows an item through ToString, so each book appears as its Canon id,
			/// a dash and its name.
			/// </summary>
			public override string ToString()
			{
				return Canon.BookNumberToId(BookNum) + " - " + Canon.BookNumberToName(BookNum);
			}
		}
	}
}
