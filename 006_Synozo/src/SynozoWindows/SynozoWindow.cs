using System;

namespace Synozo.SynozoWindows
{
	/// <summary>
	/// Interface for a window hosted by the main window.
	/// </summary>
	public interface SynozoWindow
	{
		void SetupWindow(SynozoMainWindow mainWindow);

		bool IsQuickMode { get; }

		ScrText ScriptureText { get; }

		event EventHandler ReferenceChanged;

		VerseRef Reference { get; set; }

		string ScrollingGroup { get; set; }

		void Save();

		WindowMemento CreateMemento();

		/// <summary>
		/// Expects a memento from CreateMemento, to bring the window back to that state.
		/// </summary>
		void RestoreMemento(WindowMemento memento);

		ScriptureSelection Selection { get; set; }
	}
}
