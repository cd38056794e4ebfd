using Synozo.AutoCorrect;

namespace LogosResources
{
	/// <summary>
	/// Typing help of the Bible library form's search box: while a source language (1 Hebrew,
	/// 2 Greek, 3 Syriac) is the input language, each key typed goes through that language's
	/// auto-correct list (AutoCorrectAdapter.Hebrew, Greek, Syriac).
	/// </summary>
	internal static class AutoCorrectModule
	{
		/// <summary>0 for plain typing, else the language whose corrections apply.</summary>
		public static int gInputLanguage;
		public static bool gAutoCorrectHEB;
		public static bool gAutoCorrectGRK;
		public static bool gAutoCorrectSYR;

		/// <summary>
		/// Whether the auto-correct list of a source text ("HEB", "GRK", "SYR") holds corrections.
		/// </summary>
		public static bool LoadAutoCorrect(string text)
		{
			AutoCorrectAdapter adapter = text == "HEB" ? AutoCorrectAdapter.Hebrew :
				text == "GRK" ? AutoCorrectAdapter.Greek : text == "SYR" ? AutoCorrectAdapter.Syriac : null;
			return adapter != null && !adapter.IsEmpty;
		}

		/// <summary>
		/// The text before the caret once the key is typed after it and the input language's
		/// corrections are applied at its end.
		/// </summary>
		public static string ProcessKey(string textBeforeCaret, char key)
		{
			string text = textBeforeCaret + key;
			AutoCorrectAdapter adapter = gInputLanguage == 1 ? AutoCorrectAdapter.Hebrew :
				gInputLanguage == 2 ? AutoCorrectAdapter.Greek : gInputLanguage == 3 ? AutoCorrectAdapter.Syriac : null;
			string corrected = text;
			int caret;
			if (adapter != null)
				adapter.AutoCorrect(text, text.Length, out corrected, out caret);
			return corrected;
		}
	}
}
