using System.Linq;
using quavitra;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor
{
	public class AnnotationsMappedEventArgs : System.EventArgs
	{
		public AnnotationsMappedEventArgs(System.Collections.Generic.Dictionary<string, Annotation> annotationMap)
		{
			AnnotationMap = annotationMap;
		}

		public System.Collections.Generic.Dictionary<string, Annotation> AnnotationMap { get; private set; }
	}

	public class VerseRefHtmlUtilities
	{
		/// <summary>
		/// Verse marker ids have the form "cv&lt;chapter&gt;_&lt;verse&gt;", such as "cv3_16";
		/// "cv_5" has an empty chapter.
		/// </summary>
		public static bool IsVerseRefElement(IHTMLElement elem)
		{
			if (elem.id == null || !elem.id.StartsWith("cv"))
				return false;
			int idx = elem.id.IndexOf('_');
			return idx != -1;
		}

		public static VerseRef GetReferenceForElement(IHTMLElement elem, string book, ScrVers versification)
		{
			if (elem.id == null)
				return null;
			if (!elem.id.StartsWith("cv"))
				return null;
			int idx = elem.id.IndexOf('_');
			if (idx == -1)
				return null;
			string chapter = elem.id.Substring(2, idx - 2);
			string verse = elem.id.Substring(idx + 1);
			// An empty chapter part is treated as chapter 1.
			if (chapter.Length == 0)
				chapter = "1";
			return new VerseRef(book, chapter, verse, versification);
		}

		public static IHTMLElement FindVerseRefElement(Adaptor.IHtmlEditorAdaptor htmlEditor, VerseRef verseRef, ref bool exact)
		{
			if (!htmlEditor.IsDocumentLoaded)
			{
				exact = false;
				return null;

			}
			IHTMLElement nearestAbove = null;

			// When the target has a segment, the comparison uses the key that includes it.
			// Otherwise verse-level keys are compared, so "3:16a" matches "3:16".
			bool hasSub = verseRef.Segment() != "";

			// We first check to see if this verse ref element actually exists in the document
			// so we can just return it.
			IHTMLElement startForVerseRef = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("cv" + verseRef.Chapter + "_" + verseRef.Verse);
			// If exact is true on entry, only the direct id lookup is allowed; a miss returns null
			// with exact cleared.
			if (startForVerseRef != null || exact)
			{
				exact = (startForVerseRef != null);
				return startForVerseRef;
			}

			// We didn't find the verse ref element we're looking for.
			// So we search forward from the start of the chapter for the verse ref element closest to it.
			IHTMLElement searchStart = ((IHTMLDocument3)htmlEditor.HtmlDocument2).getElementById("cv" + verseRef.Chapter + "_0");
			if (searchStart == null)
				searchStart = htmlEditor.HtmlDocument2.GetBody();
			foreach (IHTMLElement docElem in HtmlUtilities.Forward(searchStart, true))
			{
				VerseRef currVR = GetReferenceForElement(docElem, verseRef.Book, ScrVers.Unknown);
				if (currVR == null)
					continue;
				if (currVR.ChapterNum > verseRef.ChapterNum)
					break; // can't go forward any further
				int strCmp;
				if (hasSub)
					strCmp = currVR.BBBCCCVVVS.CompareTo(verseRef.BBBCCCVVVS);
				else
					strCmp = currVR.BBBCCCVVV.CompareTo(verseRef.BBBCCCVVV);
				// This will stop as soon as we find an exact element.
				if (strCmp == 0)
				{
					exact = true;
					return docElem;
				}
				if (strCmp < 0)
				{
					// An in-exact verse ref element. Remember it, because it may be
					// the last verse ref element before the one we are searching for.
					nearestAbove = docElem;
				}
			}

			// We return the verse element that comes before our target one.
			return nearestAbove;
		}

		public static IHTMLElement FindVerseRefElement(IMarkupPointer pointer)
		{
			foreach (IHTMLElement elem in pointer.PreviousElements())
			{
				if (IsVerseRefElement(elem))
					return elem;
			}
			return null;
		}

		public static IMarkupPointer FindVerseStartPointer(IMarkupPointer pointer)
		{
			foreach (IHTMLElement elem in pointer.PreviousElements())
			{
				if (IsVerseRefElement(elem))
					return elem.GetStartPointer();
			}
			return null;
		}

		public static IMarkupPointer FindVerseEndPointer(IMarkupPointer pointer)
		{
			foreach (IHTMLElement elem in pointer.NextElements())
			{
				if (IsVerseRefElement(elem))
					return elem.GetStartPointer();
			}
			return null;
		}

		public static IHTMLElement FindVerseEndElem(IHTMLElement startElem)
		{
			// Skip(1) passes over startElem itself so the next verse marker is found.
			foreach (IHTMLElement elem in startElem.GetStartPointer().NextElements().Skip(1))
			{
				if (IsVerseRefElement(elem))
					return elem;
			}
			return null;
		}

		public static VerseRef GetVerseRefForPointer(IMarkupPointer pointer, VerseRef fallback)
		{
			foreach (IHTMLElement elem in pointer.PreviousElements())
			{
				if (IsVerseRefElement(elem))
				{
					return GetReferenceForElement(elem, fallback.Book, fallback.Versification);
				}
			}
			// If no verse marker comes before the pointer, fallback itself is returned.
			return fallback;
		}

		public static ScriptureSelection ConvertRangeToScriptureSelection(
			VerseRef loadedRef,
			IHTMLTxtRange txtRange)
		{
			// Find the verse element associated with the start of the selection
			IHTMLElement startVerseElem = FindVerseRefElement(txtRange.GetStartPointer());
			if (startVerseElem == null)
				return new ScriptureSelection(loadedRef);

			VerseRef startRef = GetReferenceForElement(
				startVerseElem,
				loadedRef.Book,
				loadedRef.Versification);
			if (startRef == null)
				return new ScriptureSelection(loadedRef);

			VerseRef endRef = GetVerseRefForPointer(
				txtRange.GetEndPointer(),
				loadedRef) ?? startRef;

			string contextBefore = UsfmHtmlUtilities.GetUsfmAfter(
				startVerseElem.GetStartPointer(),
				txtRange.GetStartPointer());

			// FindVerseEndPointer gives null after the last verse, so the trailing context then
			// runs to the end of the document.
			string contextAfter = UsfmHtmlUtilities.GetUsfmAfter(
				txtRange.GetEndPointer(),
				FindVerseEndPointer(txtRange.GetEndPointer()));

			// Get the selected text.
			string selectedText =
				UsfmHtmlUtilities.GetUsfmAfter(txtRange.GetStartPointer(), txtRange.GetEndPointer());

			var selection = new ScriptureSelection(
				startRef,
				endRef,
				selectedText,
				contextBefore.Length,
				contextBefore,
				contextAfter);
			return selection;
		}
	}
}
