/*
 * Interface the main window offers to hosted windows: sending verse selections to a list, opening
 * biblical terms and notes windows, and reporting the current reference.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Synozo.ProjectComments;

namespace Synozo.SynozoWindows
{
	/// <summary>
	/// Interface for the main window.
	/// </summary>
	public interface SynozoMainWindow
	{
		/// <summary>
		/// loadType chooses whether the selections create, add to, remove from or are shared with
		/// the list.
		/// </summary>
		void SendVerseList(string header, ListWindowLoadType loadType, List<ScriptureSelection> selections, SynozoWindow textForm);

		bool IsVerseListEmpty();

		VerseRef Reference { get; }

		Form[] MdiChildren { get; }

		IEnumerable<ScrText> OpenEditableProjects { get; }

		void LoadBiblicalTermsForm(string lemma, VerseRef firstVerseRef, VerseRef lastVerseRef);

		void AddToProjectBiblicalTerms(string scrTextName, string lemma, string transliteration, string gloss, List<string> categoryIds, List<VerseRef> references);

		void DisplayReference(ScrText scrText, VerseRef verseRef);

		CommentListForm GetOrOpenNotesWindowFor(string projectName, VerseRef desiredStartingRef);
	}
}
