using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Synozo.ScriptureEditor;
using Synozo.ProjectComments.TagIcons;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// An annotation source for Consultant Notes
	/// (Singleton)
	/// </summary>
	public class ConsultantNotesAnnotationSource : AnnotationSource
	{
		private List<CommentManager> consultantNoteManagers;
		private EventHandler<AnnotationsChangedEventArgs> _AnnotationsChanged;

		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_AnnotationsChanged = (EventHandler<AnnotationsChangedEventArgs>)Delegate.Combine(_AnnotationsChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_AnnotationsChanged = (EventHandler<AnnotationsChangedEventArgs>)Delegate.Remove(_AnnotationsChanged, value);
			}
		}

		/// <summary>
		/// This is the one and only instantiation of the consultant note annotation source.
		/// </summary>
		public static readonly ConsultantNotesAnnotationSource Instance = new ConsultantNotesAnnotationSource();
		private readonly static Dictionary<string, HashSet<string>> showAnnotations = new Dictionary<string, HashSet<string>>();

		/// <summary>
		/// This class should never be instantiated directly. Use the singleton Instance member instead
		/// </summary>
		private ConsultantNotesAnnotationSource()
		{
		}

		/// <summary>
		/// Let any view subscribed for change events know that annotations have changed so that they can refresh what is displayed
		/// </summary>
		/// <param name="scrTextName">
		/// The name of the text whose comments have changed.
		/// null indicates that there is nothing to report.
		/// </param>
		internal void OnAnnotationsChanged(string scrTextName)
		{
			// A null name means there is nothing to report, so no lookup or event is raised.
			if (scrTextName == null)
				return;
			ScrText scrText = ScrTextCollection.Get(scrTextName);
			// Only notes projects (consultant and global consultant notes, the ones AssignVerses
			// shows) raise this event; changes in other project types are ignored here.
			if (!scrText.TranslationInfo.Type.IsNoteType())
				return; // The text provoking the change doesn't support consultant notes
			if (_AnnotationsChanged != null)
				_AnnotationsChanged(this, new AnnotationsChangedEventArgs(scrTextName));
		}

		/// <summary>
		/// Set the display options for a given text and a given consultant notes list for that text.
		/// </summary>
		public static void SetDisplayStatusFor(string viewedScrTextName, string noteScrTextName, bool status)
		{
			HashSet<string> listsForTextName;
			// The set for a viewed text is created on first use, so turning a list off before it
			// was ever on still leaves an empty entry.
			if (!showAnnotations.TryGetValue(viewedScrTextName, out listsForTextName))
				showAnnotations[viewedScrTextName] = listsForTextName = new HashSet<string>();
			if (status)
				listsForTextName.Add(noteScrTextName);
			else
				listsForTextName.Remove(noteScrTextName);
			// Every change is reported for the viewed text, even when the add or remove left the
			// set as it was.
			if (ConsultantNotesAnnotationSource.Instance._AnnotationsChanged != null)
				ConsultantNotesAnnotationSource.Instance._AnnotationsChanged(ConsultantNotesAnnotationSource.Instance,
						new AnnotationsChangedEventArgs(viewedScrTextName));
		}

		/// <summary>
		/// Get the list of note projects available to a project as requested on the basis of an editing or annotation context.
		/// </summary>
		public static HashSet<string> GetNoteProjectsDisplayedFor(string viewedScrTextName)
		{
			HashSet<string> noteProjectList;
			// An unknown viewed text gets a fresh empty set, so changes made to it are not stored;
			// a known text returns the stored set itself.
			if (!showAnnotations.TryGetValue(viewedScrTextName, out noteProjectList))
				return new HashSet<string>();
			return noteProjectList;
		}

		/// <summary>
		/// Tells whether the notes of the given note project are displayed for the viewed text.
		/// </summary>
		public static bool AreAnnotationsDisplayedFor(string viewedScrTextName, string noteScrTextName)
		{
			HashSet<string> listsForTextName;
			return showAnnotations.TryGetValue(viewedScrTextName, out listsForTextName) && listsForTextName.Contains(noteScrTextName);
		}

		/// <summary>
		/// This must run before GetAnnotations, which walks consultantNoteManagers and would fail
		/// while it is still unset.
		/// </summary>
		public void AssignVerses(string viewedScrTextName, List<VerseRef> verses)
		{
			// Use all the consultant ScrText names that we should show now, and
			// get their CommentManagers, and use these to try to shuffle all
			// the comments on the heaps they provoke
			this.consultantNoteManagers =
					ScrTextCollection.ScrTexts(true, true)
					.Where(scr => scr.TranslationInfo.Type.IsNoteType() && AreAnnotationsDisplayedFor(viewedScrTextName, scr.Name))
					.Select(scr => CommentManager.GetCommentManager(scr.Name))
					.ToList();
			consultantNoteManagers.ForEach(cm => cm.AssignVerses(verses));
		}

		public Action<ScrText, VerseRef> ShowNotes
		{
			set;
			get;
		}
		
		#region IAnnotationSource Members

		/// <summary>
		/// Gets the annotations for the verse; the usfm is not used.
		/// </summary>
		public IEnumerable<Annotation> GetAnnotations(string viewedScrTextName, VerseRef verseRef, string usfm)
		{
			return GetAnnotations(viewedScrTextName, verseRef);
		}

		/// <summary>
		/// Gets one annotation per tag for each displayed consultant note project.
		/// </summary>
		public IEnumerable<Annotation> GetAnnotations(string viewedScrTextName, VerseRef verseRef)
		{
			// The managers were picked for the text passed to AssignVerses, so each one is checked
			// again against the text asked for now.
			foreach (CommentManager cm in consultantNoteManagers)
			{
				if (!AreAnnotationsDisplayedFor(viewedScrTextName, cm.ScrText.Name))
					continue;
				var anns = cm.GetAnnotations(viewedScrTextName, verseRef).Cast<CommentAnnotation>();
				// Notes are grouped by their first tag only, so a note with several tags is
				// counted under one icon; a thread with no tags makes First throw.
				var groups = anns.GroupBy(ann => ann.Thread.TagIds.First());
				// One annotation stands for each tag group and carries the first thread of the
				// group and the group's size; for example, three notes tagged A and one tagged B
				// give two annotations, counts 3 and 1.
				foreach (var group in groups)
					yield return new ConsultantNotesAnnotation(cm, group.First().Thread, group.Count(), ShowNotes);
			}
		}


		/// <summary>
		/// Gets the CSS for use in the local browser so we can show icons for notes.
		/// </summary>
		public string GetCss(double zoom)
		{
			// Both states draw the same dashed underline; zoom does not change the CSS.
			String CSS = @"
.annot_comment_todo {
	border-bottom: 1px dashed #888888;
}

.annot_comment_done {
	border-bottom: 1px dashed #888888;
}
";
			return CSS;
		}

		public bool MaintainSelectionsOnWordBoundaries()
		{
			return false;
		}

		#endregion
	}

	public class TagIconDropDown : ToolStripDropDown
	{
		private const int rowsDisplayed = 5;

		private TagIcons.TagIcon chosenTag;

		private IContainer components;

		/// <summary>
		/// Pops up with a set of comment icons to choose from.
		/// </summary>
		public TagIconDropDown(List<string> iconsInUse, string currentIconName, IconSetType setType)
		{
			InitializeComponent();

			TableLayoutPanel mainPanel = new TableLayoutPanel();
			mainPanel.Dock = DockStyle.Fill;
			mainPanel.ColumnCount = 1;
			// The row count is fixed at five and columns are added as icons fill them, so the grid
			// grows sideways.
			mainPanel.RowCount = rowsDisplayed;
			mainPanel.AutoSize = true;
			mainPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			mainPanel.SuspendLayout();

			int currentColumn = 0;
			int currentRow = 0;

			for (int i = 0; i  < mainPanel.RowCount; ++i)
			{
				mainPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}

			foreach (TagIcon tag in TagIconManager.AvailableCommentIcons(iconsInUse, currentIconName, setType))
			{
				// After every fifth icon a new column starts; for example, twelve icons fill
				// columns of 5, 5 and 2.
				if ((currentRow != 0) && (currentRow % rowsDisplayed == 0))
				{
					mainPanel.ColumnCount++;
					mainPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
					currentColumn++;
					currentRow = 0;
				}
				var tagButton = new Button();
				tagButton.Tag = tag;
				tagButton.Image = tag.ColorIcon;
				tagButton.Padding = new Padding(1);
				tagButton.Margin = new Padding(1);
				tagButton.AutoSize = true;
				tagButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				// Only buttons in the first three rows of each column can be clicked; rows 3 and 4
				// are drawn flat with no border and do nothing when clicked.
				if (currentRow < 3)
					// Default to the first row. This presumes that
					// the app will remove the first row or two from
					// duplicating the ones at the end.
					tagButton.Click += delegate{chosenTag = (TagIcon)tagButton.Tag;
							// ChosenIcon stays null when the drop down is closed without a click.
							Close(); }; // Dismiss the dropdown
				else
				{
					// The first three rows will duplicate the last two
					// rows as columns wrap around. This makes the behavior look much more
					// like a flow layout panel, however, it means the drop down can get
					// very narrow. The only element in the drop down that the VS2005 UI
					// does not want to have wrap around. At least not in a simple way.
					// So the hack here is to simply "hide" the duplicate rows by drawing a flat
					// control with the same color as the rest of the background.
					tagButton.FlatStyle = FlatStyle.Flat;
					tagButton.FlatAppearance.BorderSize = 0;
				}
				mainPanel.Controls.Add(tagButton, currentColumn, currentRow);
				++currentRow;
				// Add blank buttons, so the buttons that are on the picker will line up with the ones on the Note List.
				// Fixes TPS 233
				if ((currentColumn == 0) && (currentRow == 3) && (!setType.Equals(IconSetType.Project)))
				{
					if (tag.RootIconName == TagIconManager.defaultConsultantIconNameRoot || tag.RootIconName == TagIconManager.defaultGlobalConsultantIconNameRoot)
					{
						for (int extraRows = 0; extraRows < 2; extraRows ++)
						{
							Button blankButton = new Button();
							// The blank bitmap gives the auto-sized button the same size as an
							// icon button.
							blankButton.Image = new Bitmap(16, 16); // Because if there is no image, there is no button.
							blankButton.Padding = new Padding(1);
							blankButton.Margin = new Padding(1);
							blankButton.AutoSize = true;
							blankButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
							blankButton.Enabled = false;
							mainPanel.Controls.Add(blankButton, currentColumn, currentRow);
						++currentRow;
						}
					}
				}
				
			}
			mainPanel.ResumeLayout(true);

			ToolStripControlHost chh = new ToolStripControlHost(mainPanel);
			Items.Add(chh);
		}

		/// <summary>
		/// Returns the icon chosen by the user of this drop down.
		/// </summary>
		public TagIcon ChosenIcon
		{
			get { return chosenTag; }
		}

		/// <summary>
		/// Releases the components of this drop down.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
