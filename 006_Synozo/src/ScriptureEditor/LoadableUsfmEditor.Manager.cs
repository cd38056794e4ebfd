/*
 * Keeps a LoadableUsfmEditor in step with stored text. It loads a book or a single chapter through
 * IGetText, keeps the loaded USFM as a baseline, and writes the editor's changed USFM back through
 * IPutText. Editing is allowed only while a writable lock from IPutText is held;
 * UpdateEditableState obtains that lock when first needed and sets the editor's Editable flag to
 * match. When another party requests the lock, pending edits are saved first and the lock is
 * released. When the text changes under a different lock, the current book or chapter is reloaded.
 */
using System;
using System.ComponentModel;

namespace Synozo.ScriptureEditor
{
	// Supporting loading from a ScrText. (Combined with a ITextLock)
	internal class UsfmEditorTextLoader : IDisposable
	{
		public event EventHandler<EditBlockedEventArgs> EditBlocked = delegate { };
		public event EventHandler TextPresentChanged = delegate { };
		public event EventHandler<SaveErrorEventArgs> SaveError = delegate { };
		public event EventHandler<BeforeSaveEventArgs> BeforeSave = delegate { };

		public enum EditableStates
		{
			Editable,
			PermissionRefused,
			LockRefused,
			Readonly
		};

		public enum SaveRequestedResult
		{
			Yes,
			No,
			Cancel
		};

		/// <summary>
		/// Save calls this to ask whether pending edits should be written; if it is null, Save
		/// writes without asking.
		/// </summary>
		public delegate SaveRequestedResult SaveRequested();

		private readonly LoadableUsfmEditor loadableEditor;
		private readonly IGetText getText;
		private readonly IPutText putText;
		private readonly ScrVers versification;
		private readonly bool doMapping;
		private readonly SaveRequested saveRequested;

		/// <summary>
		/// Holds the lock obtained by putText.ObtainLock. It is null until UpdateEditableState
		/// obtains one, and it is cleared by every Load and when the lock is handed over.
		/// </summary>
		private ITextLock textLock;
		private string book;
		/// <summary>
		/// A null chapter means the whole book was loaded.
		/// </summary>
		private string chapter;
		/// <summary>
		/// Baseline USFM from the last load or save; null means nothing is loaded. Modified and
		/// Save compare the editor's text against it.
		/// </summary>
		private string usfm;
		/// <summary>
		/// Stops UpdateEditableState from starting a second lock request while ObtainLock is still
		/// running.
		/// </summary>
		private bool obtainingLock;

		public UsfmEditorTextLoader(LoadableUsfmEditor loadableEditor, IGetText getText, IPutText putText, ScrVers versification,
			bool doMapping, SaveRequested saveRequested)
		{
			this.getText = getText;
			this.putText = putText;
			this.loadableEditor = loadableEditor;
			this.versification = versification;
			this.doMapping = doMapping;
			this.saveRequested = saveRequested;

			loadableEditor.FocusNotify += loadableEditor_FocusNotify;
			getText.TextChanged += getText_TextChanged;
		}

		public bool TextPresent { get { return !string.IsNullOrEmpty(usfm); } }

		/// <summary>
		/// Ensure that a chapter that includes the specified VerseRef is loaded
		/// </summary>
		/// <param name="verseRef">Specifies the chapter to be loaded</param>
		/// <param name="singleChapter"></param>
		/// <returns>True if the specified chapter could be loaded</returns>
		public bool EnsureLoaded(VerseRef verseRef, bool singleChapter)
		{
			// Chapters are compared as null in whole-book mode, so with GEN loaded whole, any GEN
			// reference with singleChapter false matches.
			if (verseRef.Book == book && (singleChapter ? verseRef.Chapter : null) == chapter)
				return true;

			// Pending edits must be resolved before switching; a Cancel leaves the current text
			// loaded and reports false.
			if (!Save(true))
				return false;

			Load(verseRef.Book, singleChapter ? verseRef.Chapter : null);

			return true;
		}

		public bool Save(bool allowCancel, bool closing = false)
		{
			if (usfm == null)
				return true;
			string usfmToSave = loadableEditor.Usfm;
			if (usfmToSave == usfm)
				return true;

			var editableState = UpdateEditableState();
			// Without an editable lock nothing is written, and the call still reports success.
			if (editableState != EditableStates.Editable)
				return true;

			// The prompt appears only when the caller can honour a Cancel. No discards the edits
			// by reloading the stored text, except in a closing window, which is not reloaded.
			if (allowCancel && saveRequested != null)
			{
				var result = saveRequested();
				if (result == SaveRequestedResult.Cancel)
					return false;
				if (result == SaveRequestedResult.No)
				{
					if (!closing)
						Revert();
					return true;
				}
			}

			// Handlers can compare the old and new USFM and set Revert, which reloads the stored
			// text and makes the save fail.
			var args = new BeforeSaveEventArgs(usfm, usfmToSave);
			BeforeSave(this, args);
			if (args.Revert)
			{
				Revert();
				return false;
			}

			try
			{
				putText.PutText(book, chapter, doMapping, usfmToSave, textLock);
				// The baseline moves only after PutText returns without an exception.
				usfm = usfmToSave;

				// If the saved text has markers missing spaces, it is reloaded so the editor shows
				// the stored form.
				if (ScrText.HasMarkersMissingSpace(usfm))
					Revert();
			}
			catch (EncodingException exc)
			{
				var usfmToWrite = exc.ReencodedText;
				// When we load a chapter, we don't send a chapter number on the puttext, but
				// the text actually contains \c markers and therefore chapterizing will fix up
				// the usfm with the correct chapters. But with this exception we've bypassed
				// the chapterizing step. We can simply find the usfm for the particualar chapter
				// that we're interested in ourselves.
				if (chapter != null)
				{
					var chapters = ScrText.SplitIntoChapters(exc.ReencodedText);
					// Chapters are numbered from 1: chapter "3" writes chapters[2] if there are at
					// least 3 chapters, otherwise the whole re-encoded text is written.
					int chapInt = int.Parse(chapter);
					if (chapInt <= chapters.Count)
						usfmToWrite = chapters[chapInt - 1];
				}
				// The re-encoded text is written and shown by reloading; SaveError is raised, yet
				// Save still returns true.
				putText.PutText(book, chapter, doMapping, usfmToWrite, textLock);
				Revert();
				SaveError(this, new SaveErrorEventArgs(exc.Message));
			}
			catch (ChapterizationException exc)
			{
				// The edits stay in the editor and nothing is reloaded.
				SaveError(this, new SaveErrorEventArgs(exc.Message + " - " + NetLoc.Localizer.Str("Please verify chapter numbers.")));
				return false;
			}

			return true;
		}

		public void Revert()
		{
			Load(book, chapter);
		}

		public bool Modified
		{
			get
			{
				return loadableEditor.Usfm != usfm;
			}
		}

		private void Load(string loadBook, string loadChapter)
		{
			DiscardTextLock();

			bool singleChapter = loadChapter != null;
			var vr = new VerseRef(loadBook, loadChapter ?? "1", "0", versification);
			usfm = getText.GetText(vr, singleChapter, doMapping);
			// An empty later chapter in a book whose chapter 1 has text gets a lone marker:
			// requesting chapter 5 yields "\c 5" followed by a line break.
			if (usfm == "" && singleChapter && vr.ChapterNum != 1 &&
					getText.GetText(new VerseRef(vr.Book, "1", "0", vr.Versification), singleChapter, doMapping) != "")
				usfm = @"\c " + vr.Chapter + "\r\n";

			book = loadBook;
			chapter = loadChapter;
			loadableEditor.LoadUsfm(vr, usfm);
			// The baseline is read back from the editor, so later comparisons with
			// loadableEditor.Usfm compare like with like.
			usfm = loadableEditor.Usfm;
			TextPresentChanged(this, EventArgs.Empty);
		}

		private void getText_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Reloads only for changes made under a different lock, while text is loaded and the
			// book and chapter overlap; a null book or chapter on either side counts as a match.
			if (!object.Equals(textLock, e.TextLock) &&
				usfm != null &&
				(e.Book == null || e.Book == book) &&
				(e.Chapter == null || chapter == null || e.Chapter == chapter))
			{
				Load(book, chapter);
			}
		}

		private void DiscardTextLock()
		{
			if (textLock != null)
			{
				textLock.LockRequested -= textLock_LockRequested;
				textLock = null;
			}
		}

		/// <summary>
		/// The lock is released and the editor made read-only only if Save succeeds (a "No" answer
		/// also counts); otherwise the request is cancelled and the lock kept.
		/// </summary>
		private void textLock_LockRequested(object sender, CancelEventArgs e)
		{
			if (Save(true))
			{
				DiscardTextLock();
				loadableEditor.Editable = false;
			}
			else
				e.Cancel = true;
		}

		private void loadableEditor_FocusNotify(object sender, FocusNotifyEventArgs e)
		{
			var editableState = UpdateEditableState();
			// Moving focus alone raises nothing; only an edit attempt on a non-editable text
			// raises EditBlocked.
			if (e.IsEditActivity && editableState != EditableStates.Editable)
				EditBlocked(this, new EditBlockedEventArgs(editableState));
		}

		public EditableStates UpdateEditableState()
		{
			if (textLock == null && !obtainingLock)
			{
				if (putText != null) // Set in unit test
				{
					try
					{
						obtainingLock = true;
						textLock = putText.ObtainLock(book, chapter);
					}
					finally
					{
						obtainingLock = false;
					}
				}
				// Subscribing lets another requester trigger the save-and-release in
				// textLock_LockRequested.
				if (textLock != null)
					textLock.LockRequested += textLock_LockRequested;
			}
			EditableStates state;
			// Checked in order: no writer gives Readonly, no lock gives LockRefused, and a lock
			// that is not writable gives PermissionRefused.
			if (putText == null)
				state = EditableStates.Readonly;
			else if (textLock == null)
				state = EditableStates.LockRefused;
			else if (!textLock.Writable)
				state = EditableStates.PermissionRefused;
			else
				state = EditableStates.Editable;
			loadableEditor.Editable = state == EditableStates.Editable;
			return state;
		}

		public void Dispose()
		{
			DiscardTextLock();

			loadableEditor.FocusNotify -= loadableEditor_FocusNotify;
			getText.TextChanged -= getText_TextChanged;
		}
	}

	internal class EditBlockedEventArgs : EventArgs
	{
		public readonly UsfmEditorTextLoader.EditableStates EditableState;

		public EditBlockedEventArgs(UsfmEditorTextLoader.EditableStates editableState)
		{
			EditableState = editableState;
		}
	}

	internal class SaveErrorEventArgs : EventArgs
	{
		public readonly string Message;

		public SaveErrorEventArgs(string message)
		{
			Message = message;
		}
	}

	internal class BeforeSaveEventArgs : EventArgs
	{
		public readonly string OldUsfm;
		public readonly string NewUsfm;
		public bool Revert;

		public BeforeSaveEventArgs(string oldUsfm, string newUsfm)
		{
			OldUsfm = oldUsfm;
			NewUsfm = newUsfm;
		}
	}
}
