using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Synozo.ProjectComments;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Provides methods to munge USX based on instructions provided from
	/// <see cref="AnnotationSource"/> instances.
	/// </summary>
	public class Annotator
	{
		private readonly List<AnnotationSource> annotationSources;
		private readonly string textName;
		private readonly int bookNum;
		private readonly ScrVers versification;

		public Annotator(List<AnnotationSource> annotationSources, string textName, int bookNum, ScrVers versification)
		{
			this.annotationSources = annotationSources;
			this.textName = textName;
			this.bookNum = bookNum;
			this.versification = versification;
		}

		/// <summary>
		/// Adds the annotations of every source to one verse's USX. Once the verse has been
		/// fragmented, later sources are asked through the USFM overload, so the fragmenting is
		/// done at most once before any splice.
		/// </summary>
		private void AnnotateVerseNode(XPathNavigator node, VerseRef verseRef, Dictionary<string, Annotation> annots)
		{
			string usfm = String.Empty;
			List<TextFragment> frags = null;
			foreach (AnnotationSource asrc in annotationSources)
			{
				IEnumerable<Annotation> annotations = null;
				if (frags == null)
				{
					annotations = asrc.GetAnnotations(textName, verseRef);

					// A source that needs the verse's USFM returns null here
					if (annotations == null)
					{
						frags = UsxFragmenter.FindFragments(node, "verse | chapter[@number!='1'] | book", out usfm);
					}
				}

				if (frags != null)
					annotations = asrc.GetAnnotations(textName, verseRef, usfm);

				foreach (Annotation a in annotations)
				{
					string id = null;
					// A start position of 0 means the annotation covers the whole verse rather
					// than selected words.
					bool annotateWholeVerse = a.ScriptureSelection.StartPosition == 0;

					if (!annotateWholeVerse)
					{
						if (frags == null)
						{
							// although this call is much slower than getting fragments from GetAnnotations
							// with usfm, we still have to break up the usx, because if a splice isn't
							// necessary then we add an annotation with just id and style information, and
							// so the viewer itself must do the work of the fragmenting in USFM.
							frags = UsxFragmenter.FindFragments(node, "verse | chapter[@number!='1'] | book", out usfm);
						}
						// The first thing that should be done, before any changes take place, is to reconcile
						// the start of selections that are not explicitly known at the start (and might be known
						// if edit handling has been successful and notified us).
						id = SpliceAnnotation(a, frags, usfm, asrc.MaintainSelectionsOnWordBoundaries());
						if (id == null)
						{
							// If the annotation fails to be spliced into the text because the search string is not found,
							// annotate the whole verse instead.
							annotateWholeVerse = true;
						}
					}

					if (annotateWholeVerse)
					{
						Guid g = Guid.NewGuid();
						id = g.ToString();
						// AppendChildElement leaves the navigator where it was, so the new element
						// is selected again as the last annot child before attributes are added.
						XPathNavigator annotation = node.CreateNavigator();
						annotation.AppendChildElement("", "annot", null, null);
						annotation = annotation.SelectSingleNode("annot[last()]");
						annotation.CreateAttribute("", "id", "", id);
						annotation.CreateAttribute("", "style", "", a.Style);
						if (a.ReadStatus == ProjectComments.TagIcons.TagReadStatus.Unread)
							annotation.CreateAttribute("", "status", "", "unread");
						if (a.Icon != null)
						{
							annotation.CreateAttribute("", "icon", "", a.Icon);
						}
					}

					// Ids are fresh GUIDs, so entries from different verses and sources never
					// overwrite each other.
					annots[id] = a;
					// Need to update frags because it might have changed.
					frags = UsxFragmenter.FindFragments(node, "verse | chapter[@number!='1'] | book", out usfm);
				}
			}
		}

		/// <summary>
		/// Chapter 1 has no selected chapter element, so a book node resets the position to 1:0.
		/// Nodes and verses are filled in step and stay index-aligned.
		/// </summary>
		private void BreakUsxIntoVerses(XPathNavigator nav, out List<XPathNavigator> nodes, out List<VerseRef> verses)
		{
			VerseRef curVerse = new VerseRef(bookNum, 1, 0, versification);
			nodes = new List<XPathNavigator>();
			verses = new List<VerseRef>();
			foreach (XPathNavigator node in nav.Select("//book | //chapter[@number!='1'] | //verse"))
			{
				if (node.Matches("book"))
				{
					curVerse.ChapterNum = 1;
					curVerse.VerseNum = 0;
				}
				if (node.Matches("chapter"))
				{
					curVerse.Chapter = node.GetAttribute("number", "");
					curVerse.VerseNum = 0;
				}
				else if (node.Matches("verse"))
				{
					curVerse.Verse = node.GetAttribute("number", "");
				}
				// Only positions with non-negative chapter and verse numbers are kept.
				if (curVerse.ChapterNum >= 0 && curVerse.VerseNum >= 0)
				{
					nodes.Add(node);
					// Cloned because curVerse keeps changing while the stored references must not.
					verses.Add(curVerse.Clone());
				}
			}
		}

		/// <summary>
		/// Annotate the USX for protection and for icons.
		/// </summary>
		/// <param name="nav">Navigator for the USX.</param>
		/// <returns>Dictionary correlating annotation IDs to <see cref="Annotation"/>
		/// objects.</returns>
		public Dictionary<string, Annotation> AnnotateUsx(XPathNavigator nav)
		{
			Dictionary<string,Annotation> annots = new Dictionary<string,Annotation>();
			if (annotationSources.Count == 0)
				return annots;
			List<XPathNavigator> nodes;
			List<VerseRef> verses;

			BreakUsxIntoVerses(nav, out nodes, out verses);

			// Warn the annotation sources that the viewer is getting ready to load this
			// block of verses.
			foreach (AnnotationSource asrc in annotationSources)
				asrc.AssignVerses(textName, verses);

			// Generate the annotations for each verse
			for (int i = 0; i < nodes.Count; i++)
				AnnotateVerseNode(nodes[i], verses[i], annots);

			return annots;
		}

		private static string SpliceAnnotation(Annotation annot,
			List<TextFragment> fragments, string usfm, bool maintainWordBoundaries)
		{
			if (fragments.Count == 0)
				return null;

			// Mark the locations of the ends of fragments, which are allowed endpoints for annotations.
			// Fragment boundaries always match annotations.
			bool[] fragmentBoundaries = new bool[usfm.Length + 1];
			foreach (TextFragment boundaryFragment in fragments)
			{
				for (int i = boundaryFragment.Offset; i <= boundaryFragment.Offset + boundaryFragment.Text.Length; i++)
					fragmentBoundaries[i] = true;
			}
			fragmentBoundaries[0] = true;

			// Reconcile annotation with usfm, starting from a previously recalculated selection if there is one.
			ScriptureSelection scrsel = annot.RecalculatedScriptureSelection ?? annot.ScriptureSelection;
			string revisedBefore = scrsel.ContextBefore;
			string revisedAfter = scrsel.ContextAfter;
			string revisedSelectedText = scrsel.SelectedText;
			int annotStartLoc = scrsel.StartPosition;
			int annotEndLoc = 0;
			if (Utilities.StringUtils.MatchAndReviseContexts(usfm,
				scrsel.ContextBefore,
				scrsel.SelectedText,
				scrsel.ContextAfter,
				scrsel.StartPosition,
				fragmentBoundaries, maintainWordBoundaries,
				ref revisedBefore,
				ref revisedSelectedText,
				ref revisedAfter, ref annotStartLoc, ref annotEndLoc))
			{
				// if we revised the selection text, tell the annotation about it so that if
				// the selection is requested later we have this on record rather than
				// the old version.
				annot.RecalculatedScriptureSelection = new ScriptureSelection(scrsel.VerseRef, revisedSelectedText,
					annotStartLoc, revisedBefore, revisedAfter);
			}

			// A start of 0 means the selection could not be matched in this USFM.
			if (annotStartLoc == 0)
				return null;		// if selected text not found, don't splice it.

			TextFragment fragment = null;
			int nodeStart = 0;
			string nodeText = "";
			// No break, so where one fragment ends and the next begins the later fragment is used.
			foreach (TextFragment frag in fragments)
			{
				if (annotStartLoc >= frag.Offset &&
					annotStartLoc <= frag.Offset + frag.Text.Length)
				{
					fragment = frag;
					nodeStart = annotStartLoc - frag.Offset;
					// The spliced text is cut off at the end of the fragment: offset 10, text
					// "abcdef", start 12, end 20 gives "cdef".
					nodeText = fragment.Text.Substring(nodeStart, Math.Min(annotEndLoc - annotStartLoc, fragment.Text.Length - nodeStart));
				}
			}

			XPathNavigator node = ((XPathNavigator)fragment.Tag).CreateNavigator();

			string start = node.Value.Substring(0, nodeStart);
			string end = node.Value.Substring(nodeStart + nodeText.Length);

			Guid g = Guid.NewGuid();
			var id = g.ToString();
			// The text node keeps the part before the selection, the annot element holds the
			// selection, and the rest follows as CDATA.
			node.SetValue(start);
			node.InsertElementAfter("", "annot", null, nodeText);
			// Moves onto the new annot so the attributes go on it, not on the text node.
			node.MoveToNext();
			node.CreateAttribute("", "id", "", id);
			node.CreateAttribute("", "style", "", annot.Style);
			if (annot.Icon != null)
			{
				node.CreateAttribute("", "icon", "", annot.Icon);
			}
			if (annot.ReadStatus == ProjectComments.TagIcons.TagReadStatus.Unread)
				node.CreateAttribute("", "status", "", "unread");
			node.InsertAfter("<![CDATA[" + end + "]]>");
			return id;
		}
	}
}
