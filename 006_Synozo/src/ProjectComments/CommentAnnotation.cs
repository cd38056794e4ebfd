/*
 * Builds the editor annotation for one comment thread: where it sits in the text, its icon and
 * style, its hover text and what a click does. The position, the conflict check and the hover text
 * all come from the thread's first comment. A recalculated position can be stored per thread id in
 * the shared comment manager. ConsultantNotesAnnotation shows a whole verse's consultant notes: it
 * has no text span, it always uses the colour icon, and a click goes to a caller-supplied delegate
 * instead of the thread editor.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Synozo.ProjectComments.TagIcons;
using Synozo.ScriptureEditor;
using Utilities;

namespace Synozo.ProjectComments
{
	public class CommentAnnotation : Annotation
	{
		readonly CommentManager source;
		readonly CommentThread thread;

		public CommentAnnotation(CommentManager source, CommentThread thread)
		{
			this.source = source;
			this.thread = thread;
		}

		public CommentThread Thread
		{
			get { return thread; }
		}

		public virtual ScriptureSelection ScriptureSelection
		{
			get
			{
				// The anchor comes from the first comment's verse, selected text, start position
				// and surrounding context.
				return new ScriptureSelection(new VerseRef(thread.Comments[0].VerseRef), thread.Comments[0].SelectedText,
					thread.Comments[0].StartPosition, thread.Comments[0].ContextBefore, thread.Comments[0].ContextAfter);
			}
		}

		public ScriptureSelection RecalculatedScriptureSelection
		{
			get
			{
				ScriptureSelection selection;
				// A selection stored for this thread id in the manager takes priority, so the
				// recalculated position survives as long as the manager keeps it; otherwise the
				// first comment's original selection is used.
				if (!source.RecalculatedScriptureSelections.TryGetValue(thread.Id, out selection))
					selection = ScriptureSelection;
				return selection;
			}
			set
			{
				source.RecalculatedScriptureSelections[thread.Id] = value;
			}
		}

		public string Style
		{
			// The CSS style name follows the thread status, so each status maps to its own
			// "comment_" style.
			get { return "comment_" + thread.Status; }
		}

		public virtual string Icon
		{
			get
			{
				CommentTags tags = CommentTags.Get(thread.ScrTextName);
				// The icon comes from the tag of the first id in TagIds; a conflict comment always
				// uses the "conflict1" base icon instead.
				CommentTag lastThreadTag = tags.Get(thread.TagIds.First());
				String baseName = thread.Comments[0].Type != NoteType.Conflict
						? lastThreadTag.Icon : "conflict1";
				TagIcon tagIcon = TagIconManager.GetIcon(baseName, thread.ScrText.TranslationInfo.Type);
				TagIconType iconType = thread.IconType;
				// A resolved thread gets no icon (null); every other icon type is turned into an
				// absolute URI string for the editor to load.
				return iconType == TagIconType.Resolved ? null
					: UriHelper.CreateAbsoluteUri(tagIcon.IconFile(iconType)).ToString();
			}
		}

		public Enum<NoteType> Type
		{
			get { return thread.Type; }
		}

		public TagReadStatus ReadStatus
		{
			get { return thread.ReadStatus; }
		}

		public virtual bool Click(int button, bool onIcon, Control control, Point point)
		{
			if (onIcon)
			{
				// Only a click on the icon opens the thread for editing and reports the click as
				// handled; the button, control and point are not used.
				source.EditCommentThread(thread, true);
				return true;
			}

			return false;
		}

		private static readonly Regex cleanUpSpacing = new Regex(@"\s+");
		private static readonly Regex formatHoverText = new Regex(@"</p>\s*<p>");
		private static readonly Regex cleanHoverText =
			new Regex(@"(<p>|</p>|<bold>|</bold>|<italic>|</italic>|<language.*?>|</language>)");
		private static readonly Regex removeDuplicateSpaces = new Regex(@" {2,}");

		public virtual string HoverText
		{
			get
			{
				// Hover text keeps the first 512 characters of the first comment. Longer contents
				// are cut there and end with "..." and a newline.
				const int charLimit = 512;
				StringBuilder sb = new StringBuilder();
				if (thread.Comments[0].Type == NoteType.Conflict)
					sb.Append(Localizer.Str("Two different people made conflicting changes in this verse"));
				else if (thread.Comments[0].Contents != null)
				{
					// Contents element contains XHTML markup, which we don't want to show
					string contents = thread.Comments[0].Contents.InnerXml;
					// Trace of the clean-up: "<p>Check  this</p>\n<p><bold>word</bold></p>"
					// becomes "<p>Check this</p> <p><bold>word</bold></p>", then "<p>Check
					// this\n<bold>word</bold></p>", then " Check this\n word  ", and after
					// trimming "Check this\n word".
					contents = cleanUpSpacing.Replace(contents, " ");
					// Bring paragraphs onto their own lines.
					contents = formatHoverText.Replace(contents, "\n");
					// Remove pure formatting elements:
					contents = cleanHoverText.Replace(contents, " ");
					// Remove unwanted spaces inserted by removing pure formatting tags
					contents = removeDuplicateSpaces.Replace(contents.Trim(), " ");
					if (contents.Length < charLimit)
					{
						sb.Append(contents);
					}
					else
					{
						sb.Append(contents.Substring(0, charLimit));
						sb.Append("...\n");
					}
				}
				// With three comments the hover ends with a line saying 2 more comment(s).
				if (thread.Comments.Count > 1)
				{
					sb.AppendLine();
					sb.AppendFormat(Localizer.Str("  --- {0} more comment(s) ---"), thread.Comments.Count - 1);
				}
				return sb.ToString();
			}
		}
	}

	public class ConsultantNotesAnnotation : CommentAnnotation
	{
		private readonly int annotationCount;
		private readonly Action<ScrText, VerseRef> showNotes;

		public ConsultantNotesAnnotation(CommentManager source, CommentThread thread, int annotationCount, Action<ScrText, VerseRef> showNotes)
			: base(source, thread)
		{
			this.annotationCount = annotationCount;
			this.showNotes = showNotes;
		}

		public override ScriptureSelection ScriptureSelection
		{
			// Keeps only the verse and drops the text, position and context, so the annotation
			// marks the verse rather than a span inside it.
			get { return new ScriptureSelection(base.ScriptureSelection.VerseRef, "", 0, "", ""); }
		}

		public override string Icon
		{
			get
			{
				CommentTags tags = CommentTags.Get(Thread.ScrTextName);
				CommentTag lastThreadTag = tags.Get(Thread.TagIds.First());
				TagIcon tagIcon = TagIconManager.GetIcon(lastThreadTag.Icon, Thread.ScrText.TranslationInfo.Type);
				// Always the colour variant, whatever the thread's resolved state.
				return UriHelper.CreateAbsoluteUri(tagIcon.IconFile(TagIconType.Color)).ToString();
			}
		}

		public override bool Click(int button, bool onIcon, Control control, Point point)
		{
			// With no delegate supplied, the click is not handled.
			if (onIcon && showNotes != null)
			{
				showNotes(Thread.ScrText, Thread.VerseRef);
				return true;
			}
			return false;
		}

		public override string HoverText
		{
			get
			{
				CommentThread comment = Thread;
				return String.Format(Localizer.Str("Notes Project: {0}\n{1} consultant note(s) found"), comment.ScrTextName, annotationCount);
			}
		}
	}
}
