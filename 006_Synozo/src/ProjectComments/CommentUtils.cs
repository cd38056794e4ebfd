using System;
using NetLoc;
using Synozo.ProjectComments;
using Utilities;

namespace Synozo.ProjectComments
{
    public class CommentUtils
    {
        public static void InsertComment(ScrText scrText, ScriptureSelection selection, Enum<NoteStatus> status)
        {
            InsertComment(scrText, scrText, selection, status);
        }

        public static void InsertComment(ScrText noteScrText, ScrText textScrText, ScriptureSelection selection, 
            Enum<NoteStatus> status)
        {
			// The manager comes from the notes project, while word breaking uses the text project.
			CommentManager cm = CommentManager.GetCommentManager(noteScrText.Name);

			// Prevent creating invalid Scripture anchors
			if (selection == null || selection.SelectedText.Contains(@"\"))
			{
                System.Windows.Forms.MessageBox.Show(Localizer.Str("Invalid selection. Selected text must be a simple word or phrase with no markers."),
                    Localizer.Str("Synozo"),
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Stop);
				return;
			}

			// Prevent creating invalid Scripture anchors for out of range versification
			// This prevents us from allowing a verse that cannot have notes due to invalid VerseRefs
			if (!selection.VerseRef.Valid)
			{
                System.Windows.Forms.MessageBox.Show(Localizer.Str("Invalid verse. Check that verse number is correct."),
                    Localizer.Str("Synozo"),
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Stop);
				return;
			}

			// User need not specifically walk back the end of the selection text
			selection.TrimEnd();

			// Previously user needed to specifically select entire words, but
			// since they do not, we need to let the editor walk their endpoints out to the nearest word,
			// or one selection past that if last selected char is a start-of-word character.
			selection.ExpandSelectionToNearestWord(textScrText.CharacterCategorizer);

	        // Context is limited after the selection is widened, so it is measured from the final
	        // word boundaries.
	        var beforeContext = LimitContextBefore(selection.ContextBefore);
			var afterContext = LimitContextAfter(selection.ContextAfter);
	        cm.EditCommentThread(CommentManager.CreateThread(noteScrText, textScrText, selection, status, beforeContext, afterContext), false);
        }

		/// <summary>
		/// Limit the context before string to 5 words.
		/// </summary>
		private static string LimitContextBefore(string text)
		{
			// A null context throws here; only an empty one is handled.
			if (text.Length == 0)
			{
				return "";
			}

			// We walk backwards through the string looking for 6 spaces.
			var index = text.Length - 1;
			var spaceCount = 0;
			// Stops at index 1, so text[0] is never examined and a short context is kept whole.
			while (index > 0)
			{
				var ch = text[index];
				if (ch == '.' || ch == '?')
				{
					// There is a chance that the punctuation
					// is part of a word "asked...who" so check if 
					// we are close to the end of the string and if so search for more. 
					// Otherwise we made it through the string without 
					// being abbreviated, so just include the period.
					if (index < text.Length - 15)
					{
						index++;
						break;
					}
				}

				if (ch == ' ')
				{
					spaceCount++;
					// Six spaces bound about five words; the returned text begins with the sixth
					// space found.
					if (spaceCount >= 6)
						break;
				}

				index--;
			}
			return text.Substring(index);
		}

		/// <summary>
		/// Limit the context after string to 5 words.
		/// </summary>
		private static string LimitContextAfter(string text)
		{
			int index = 0;
			int spaceCount = 0;
			if (text.Length == 0)
			{
				return "";
			}
			while (index < text.Length)
			{
				var ch = text[index];

				if (ch == '.' || ch == '?')
				{
					// There is a chance that the punctuation
					// is part of a word "asked...who" so
					// skip if we are early in the string
					// Otherwise we made it through the string without 
					// being abbreviated, so just include the period.
					if (index > 15)
					{
						index++;
						break;
					}
				}

				if (ch == ' ')
				{
					spaceCount++;
					// Stopping at the sixth space excludes it, so the result ends with the word
					// before it.
					if (spaceCount >= 6)
						break;
				}

				index++;
			}
			return text.Substring(0, index);
		}
	}
}
