using System;
using System.Collections.Generic;
using Synozo.ScriptureEditor;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// This annotation source returns annotations based on comments.
	/// There is only one of these, because all projects use all comments...at least on this PC,
	/// a which point the Collabortation module would be in charge of the connection to the server.
	/// </summary>
	public class CommentAnnotationSource : AnnotationSource
	{
		/// <summary>
		/// Singleton (for now).
		/// </summary>
		public static readonly CommentAnnotationSource Instance = new CommentAnnotationSource();

		private CommentAnnotationSource()
		{
		}

		/// <summary>
		/// Fires when the editor needs to reload all annotations.
		/// </summary>
		public event EventHandler<AnnotationsChangedEventArgs> AnnotationsChanged;

		/// <summary>
		/// Called by the comment manager when it has reloaded all comments for this project.
		/// </summary>
		/// <param name="scrTextName"></param>
		internal void OnAnnotationsChanged(string scrTextName)
		{
			if (scrTextName == null)
				return;
			ScrText scrText = ScrTextCollection.Get(scrTextName);
			// Annotation changes are announced only for Scripture texts. Other project types are
			// skipped.
			if (!scrText.TranslationInfo.Type.IsScripture())
				return;
			// The handler is copied first, so a subscriber removed on another thread cannot leave
			// a null delegate between the check and the call.
			EventHandler<AnnotationsChangedEventArgs> handler = AnnotationsChanged;
			if (handler != null)
				handler(this, new AnnotationsChangedEventArgs(scrTextName));
		}

		/// <summary>
		/// Assign the specified verses to annotations in this text.
		/// </summary>
		/// <param name="textName"></param>
		/// <param name="verses"></param>
		public void AssignVerses(string textName, List<VerseRef> verses)
		{
			CommentManager cm = CommentManager.GetCommentManager(textName);
			cm.AssignVerses(verses);
		}

		/// <summary>
		/// Return expected annotations (if invariant, else empty).
		/// This is needed for notes in footnotes and could be for deleted verse numbers as well.
		/// </summary>
		/// <param name="verseRef"></param>
		/// <param name="usfm"></param>
		/// <returns></returns>
		public IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef, string usfm)
		{
			// The USFM text is ignored, so footnote text gets the same annotations as the verse
			// itself.
			return GetAnnotations(textName, verseRef);
		}

		/// <summary>
		/// Return expected annotations in non-footnote text.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Annotation> GetAnnotations(string textName, VerseRef verseRef)
		{
			CommentManager cm = CommentManager.GetCommentManager(textName);
			return cm.GetAnnotations(textName, verseRef);
		}

		/// <summary>
		/// Return the CSS required for the annotations. Zoom is given so font size can be
		/// appropriately encoded. Class should not be given literal font sizes!
		/// </summary>
		/// <param name="zoom"></param>
		/// <returns></returns>
		public string GetCss(double zoom)
		{
			// Only fixed pixel sizes are used here, so zoom has no effect on this style.
			return ".annot_comment_todo { border-bottom: 1px dashed #888888; }" + Environment.NewLine +
				".annot_comment_todo { border-bottom: 1px dashed #888888; }" + Environment.NewLine +
				"span.unread img { background-color: #ffff99; position: relative; bottom: -1px; /* negative of border-width to align baseline */ border-width: 1px; border-style: solid; border-color: #808080; }" +
				Environment.NewLine;
		}

		/// <summary>
		/// We do
		/// </summary>
		public bool MaintainSelectionsOnWordBoundaries()
		{
			return true;
		}
	}
}
