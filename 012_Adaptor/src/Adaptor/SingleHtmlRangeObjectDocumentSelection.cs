namespace Adaptor
{
	/// <summary>
	/// One of the dirty hacks needed to make Firefox act like the WinForms version of
	/// WebbrowserControl.
	/// </summary>
	/// <remarks>
	/// When the editor loses and regains focus,
	/// the start/end points in textareas remain constant even when the start/end points in content editable areas changes.
	/// To deal with that, the last user selection made is saved here,
	/// so that a range can be tested against it.</remarks>
	public static class SingleHtmlRangeObjectDocumentSelection
	{
		/// <summary>
		/// Last selection range made in the document.
		/// </summary>
		private static HtmlRangeObjectAdaptor m_theDocumentSelection;

		/// <summary>
		/// Set a new range as selected 'SingleHtmlRangeObjectDocumentSelection'.
		/// </summary>
		/// <param name="newRangeObjectThatIsTheSelection">Possibly new range to save.</param>
		public static void Set(HtmlRangeObjectAdaptor newRangeObjectThatIsTheSelection)
		{
			// Only one range is kept, shared by the whole process. Setting a new range replaces
			// the previous one.
			m_theDocumentSelection = newRangeObjectThatIsTheSelection;
		}

		/// <summary>
		/// Whether '<paramref name="htmlRangeObjectAdaptor"/>' points to the location last selected by the user.
		/// </summary>
		/// <param name="htmlRangeObjectAdaptor">Object to read begin and end information from.</param>
		/// <returns>True if object is the last saved one.</returns>
		public static bool IsDocumentSelection(HtmlRangeObjectAdaptor htmlRangeObjectAdaptor)
		{
			// This compares references, not positions. A different range covering the same text
			// returns false.
			return htmlRangeObjectAdaptor == m_theDocumentSelection;
		}
	}
}
