using System;
using System.Collections.Generic;
using System.Xml;
using Synozo.ScriptureEditor;

namespace Synozo.UsfmDiff
{
	/// <summary>
	/// The core of ScrDiffControl: the text loaded by its UsfmEditorTextLoader is the new text,
	/// shown in the new pane with its additions (and, in one pane, its removals) marked; the old
	/// pane, when there is one, shows the old text with its removals marked. Both panes are drawn
	/// from one list of diff tokens (the old text against the new pane's current text), so the same
	/// "diffid:" comment marks the same change in each.
	/// </summary>
	internal class DiffLoadableUsfmEditor : LoadableUsfmEditor, IDisposable
	{
		private readonly ScrText scrText;
		private readonly ScriptureView view;
		private readonly IGetText oldGetText;
		private readonly UsfmSinglePaneControl newPane;
		private readonly UsfmSinglePaneControl oldPane;
		private VerseRef baseVerseRef;
		private bool editable;
		private bool byChapter, hideUnchangedPara, hideRemovedText, doubleSpaced;
		private string currentUsfm;
		private string oldPaneUsfm;
		private List<DiffToken> currentDiffTokens;
		private DiffViewUsfmXhtmlConverter newConverter;
		private DiffViewUsfmXhtmlConverter oldConverter;

		/// <param name="oldPane">null for one pane: the new pane then shows the removals too.</param>
		public DiffLoadableUsfmEditor(ScrText scrText, ScriptureView view, IGetText oldGetText,
			UsfmSinglePaneControl newPane, UsfmSinglePaneControl oldPane)
		{
			this.scrText = scrText;
			this.view = view;
			this.oldGetText = oldGetText;
			this.newPane = newPane;
			this.oldPane = oldPane;
			newPane.FocusNotify += newPane_FocusNotify;
			newPane.ReferenceChanged += newPane_ReferenceChanged;
		}

		public event EventHandler<FocusNotifyEventArgs> FocusNotify = delegate { };

		/// <summary>Whether the passage compared is a chapter (else a book).</summary>
		public bool ByChapter
		{
			set { byChapter = value; }
		}

		public bool HideUnchangedPara
		{
			set { hideUnchangedPara = value; SetupXslParams(); Reformat(); }
		}

		public bool HideRemovedText
		{
			set { hideRemovedText = value; SetupXslParams(); Reformat(); }
		}

		public bool DoubleSpaced
		{
			set { doubleSpaced = value; SetupXslParams(); Reformat(); }
		}

		/// <summary>The tokens the panes show, in text order.</summary>
		public List<DiffToken> CurrentDiffTokens
		{
			get { return currentDiffTokens ?? (currentDiffTokens = new List<DiffToken>()); }
		}

		public bool Editable
		{
			set
			{
				editable = value;
				newPane.Editable = value;
			}
		}

		public string Usfm
		{
			get { return newPane.Usfm; }
		}

		public void LoadUsfm(VerseRef baseVerseRef, string usfm)
		{
			this.baseVerseRef = baseVerseRef;
			currentUsfm = oldPaneUsfm = null;
			// The new pane gives its text back normalized: it is loaded so, or the loader would take
			// the text for changed at once.
			usfm = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(baseVerseRef.BookNum), usfm,
				view.Settings.PreserveWhitespace, scrText.RightToLeft);
			AnnotationSource[] noAnnotations = new AnnotationSource[0];
			newConverter = new DiffViewUsfmXhtmlConverter(view, scrText, baseVerseRef.BookNum, noAnnotations, AddDiffIds, false);
			if (oldPane != null)
				oldConverter = new DiffViewUsfmXhtmlConverter(view, scrText, baseVerseRef.BookNum, noAnnotations, OldUsfmToXml, true);
			SetupXslParams();
			newPane.LoadUsfm(scrText, view, newConverter, newConverter.ScrStylesheet, baseVerseRef, usfm);
			// The pane's setup makes a reversible pane editable: the loader decides that.
			newPane.Editable = editable && newConverter.Reversible;
			if (oldPane != null)
				oldPane.LoadUsfm(scrText, view, oldConverter, oldConverter.ScrStylesheet, baseVerseRef, usfm);
		}

		/// <summary>
		/// Called from time to time: a pane is drawn again when the new pane's text has changed since
		/// it was drawn (so both show the same tokens), and the old pane follows the new pane's
		/// reference.
		/// </summary>
		public void SynchronizePanes()
		{
			if (oldPane == null || baseVerseRef == null || !oldPane.SetupComplete)
				return;
			string usfm = newPane.Usfm;
			if (usfm != currentUsfm)
				newPane.Reformat();
			if (usfm != oldPaneUsfm)
				oldPane.Reformat();
			newPane_ReferenceChanged(newPane, EventArgs.Empty);
		}

		private void Reformat()
		{
			newPane.ReformatLater(100);
			if (oldPane != null)
				oldPane.ReformatLater(100);
		}

		private void SetupXslParams()
		{
			// Converters are made at each load, so either one may still be null here.
			if (newConverter != null)
			{
				newConverter.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
				newConverter.XslParams["HideUnchangedPara"] = hideUnchangedPara;
				// The new pane hides removals when the old text has its own pane, or when the user
				// hides removed text.
				newConverter.XslParams["HideDiffOp"] = oldPane != null || hideRemovedText ? "remove" : "";
			}
			if (oldConverter != null)
			{
				oldConverter.XslParams["ExtraParaStyle"] = doubleSpaced ? "line-height:2;" : "";
				oldConverter.XslParams["HideUnchangedPara"] = hideUnchangedPara;
				oldConverter.XslParams["HideDiffOp"] = "add";
			}
		}

		private XmlDocument AddDiffIds(string usfm)
		{
			CreateDiffTokens(usfm);
			DiffToXml diffToXml = new DiffToXml(true);
			return diffToXml.ConvertToXmlDocument(CurrentDiffTokens);
		}

		private XmlDocument OldUsfmToXml(string usfm)
		{
			// The old pane is diffed against the current contents of the editable pane, so edits
			// made there show up in both panes.
			usfm = newPane.Usfm ?? usfm;
			oldPaneUsfm = usfm;
			CreateDiffTokens(usfm);
			DiffToXml diffToXml = new DiffToXml(false);
			return diffToXml.ConvertToXmlDocument(CurrentDiffTokens);
		}

		/// <summary>
		/// Diffs the normalized old text against the normalized given USFM and keeps the result for
		/// that USFM, so both panes drawing the same text share one token list (and one set of ids).
		/// </summary>
		private void CreateDiffTokens(string usfm)
		{
			if (usfm == currentUsfm || baseVerseRef == null)
				return;
			string oldUsfm = UsfmToken.NormalizeUsfm(scrText, baseVerseRef.BookNum,
				oldGetText.GetText(baseVerseRef, byChapter, view.Settings.DoMapping));
			string newUsfm = UsfmToken.NormalizeUsfm(scrText, baseVerseRef.BookNum, usfm);
			currentDiffTokens = DiffToken.DiffUsfm(scrText.ScrStylesheet(baseVerseRef.BookNum),
				scrText.CharacterCategorizer, oldUsfm, newUsfm);
			currentUsfm = usfm;
		}

		private void newPane_FocusNotify(object sender, FocusNotifyEventArgs e)
		{
			FocusNotify(this, e);
		}

		/// <summary>The old pane follows the new pane's verse.</summary>
		private void newPane_ReferenceChanged(object sender, EventArgs e)
		{
			if (oldPane != null && newPane.Reference != null && !newPane.Reference.Equals(oldPane.Reference))
				oldPane.Reference = newPane.Reference;
		}

		public void Dispose()
		{
			newPane.FocusNotify -= newPane_FocusNotify;
			newPane.ReferenceChanged -= newPane_ReferenceChanged;
		}
	}
}
