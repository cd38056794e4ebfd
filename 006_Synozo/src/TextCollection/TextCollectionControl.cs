/*
 * Shows a set of scripture texts side by side at one verse reference. The first split panel is a
 * read-only XML editor. ReloadMulti writes one XML element per item holding that text's verse, and
 * the editor renders it through the embedded XSLT and CSS. The second panel is a scripture editor
 * showing the current item's text at the same reference. Setup must run first, because Reload does
 * nothing beyond collapsing panels until a view source is set. Context-menu actions and link
 * clicks change the shared items, curItem and flag state and then call Reload. Each text's zoom is
 * saved with DefaultZoomMemento under this control's type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using Synozo.ScriptureEditor;
using NetLoc;
using quavitra;
using System.Drawing;

namespace Synozo.TextCollection
{
	public class TextCollectionControl : UserControl
	{
		private bool singleShown = false;
		private bool singleFootnoteShown = false;
		private VerseRef verseRef = new VerseRef();
		private List<TextCollectionItem> items = new List<TextCollectionItem>();
		/// <summary>
		/// Index into items of the text shown in the single pane, or -1 for none; when the list
		/// shrinks it is clamped down to items.Count - 1 by the CurItem getter and by Reload.
		/// </summary>
		private int curItem = -1;
		public event EventHandler CurItemChanged, ReferenceChanged;
		private ScriptureViewSource viewSource;
		private bool multiShown = true;
		/// <summary>
		/// singleZoom and the footnote fields below are only defaults: ReloadSingle applies them
		/// when a new text is loaded into the single pane, while the matching property getters read
		/// the editor's live values.
		/// </summary>
		private double singleZoom = 1;
		private double singleFootnoteZoom = 1;
		private int singleFootnoteHeight = -1;
		/// <summary>
		/// Single-pane zoom remembered per joined text name, so switching back to a text restores
		/// its zoom; a name not yet seen starts at singleZoom.
		/// </summary>
		private Dictionary<string, double> singleTextZooms = new Dictionary<string, double>();

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private Synozo.FormattedEditor.XmlEditorControl uiMultiResource;
		private Synozo.ScriptureEditor.ScriptureEditorControl uiSingleResource;

		public TextCollectionControl()
		{
			InitializeComponent();

			Localizer.Ctrl(this);
		}

		/// <summary>
		/// Loads the stylesheet and transform from resources embedded beside this type, makes the
		/// multi pane read-only and hooks link clicks and the context menu before the first Reload.
		/// </summary>
		public void Setup(ScriptureViewSource viewSource)
		{
			this.viewSource = viewSource;

			uiMultiResource.HtmlEditor.BeforeNavigate += new BeforeNavigateEventHandler(uiMultiResource_BeforeNavigate);
			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), "TextCollectionForward.xslt")));
			string css = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), "TextCollectionCss.css")).ReadToEnd();
			uiMultiResource.Setup(css, transform, null, null, new List<EditHandler>(), false);
			uiMultiResource.MakeReadOnly();
            uiMultiResource.ContextMenuEditHandler.CreateContextMenu += new EventHandler<CreateContextMenuEventArgs>(ContextMenuEditHandler_CreateContextMenu);
			Reload();
		}

        /// <summary>
        /// Builds the multi pane's right-click menu. It walks up from the clicked element to the
        /// nearest ancestor whose id starts with "item" and parses the rest as an item index (id
        /// "item2" gives 2); per-item actions are added only when such an element is found.
        /// </summary>
        void ContextMenuEditHandler_CreateContextMenu(object sender, CreateContextMenuEventArgs e)
        {
            ToolStripMenuItem modifyCollection = new ToolStripMenuItem(Localizer.Str("Modify Text Collection"), null, (s, ev) => SelectTexts());
            e.ContextMenuStrip.Items.Add(modifyCollection);

            Int32 itemNum = -1;
            IHTMLElement itemElement = e.HtmlEvent.SrcElement;
            while (itemElement != null && (itemElement.id == null || !itemElement.id.StartsWith("item")))
            {
                itemElement = itemElement.parentElement;
            }
            if (itemElement != null && itemElement.id.StartsWith("item"))
            {
                itemNum = Convert.ToInt32(itemElement.id.Substring(4));
            }

            if (itemNum != -1)
            {
                e.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                // Each lambda captures itemNum as it was when the menu was built, and each ends
                // with Reload so the pane reflects the change.
                ToolStripMenuItem closeVersion = new ToolStripMenuItem(Localizer.Str("Close"), null, (s, ev) => { items.RemoveAt(itemNum); Reload(); });
                e.ContextMenuStrip.Items.Add(closeVersion);

                // Zoom steps by a factor of 1.1 (1 to 1.1 to 1.21) and is saved for the text, so
                // SelectTexts gives the same zoom when the text is added to a collection later.
                ToolStripMenuItem zoomVersion = new ToolStripMenuItem(Localizer.Str("Zoom In"), 
                    null, (s, ev) => { items[itemNum].Zoom *= 1.1; DefaultZoomMemento.SaveZoom(items[itemNum].ScrText, this.GetType().ToString(), items[itemNum].Zoom); Reload(); });
                e.ContextMenuStrip.Items.Add(zoomVersion);

                ToolStripMenuItem unzoomVersion = new ToolStripMenuItem(Localizer.Str("Zoom Out"),
                    null, (s, ev) => { items[itemNum].Zoom /= 1.1; DefaultZoomMemento.SaveZoom(items[itemNum].ScrText, this.GetType().ToString(), items[itemNum].Zoom); Reload(); });
                e.ContextMenuStrip.Items.Add(unzoomVersion);

                ToolStripMenuItem actualVersion = new ToolStripMenuItem(Localizer.Str("Zoom Actual"),
                    null, (s, ev) => { items[itemNum].Zoom = 1; DefaultZoomMemento.SaveZoom(items[itemNum].ScrText, this.GetType().ToString(), items[itemNum].Zoom); Reload(); });
                e.ContextMenuStrip.Items.Add(actualVersion);

                // Inserting a copy at itemNum - 1 shifts the original to itemNum + 1, which is
                // then removed: [A,B,C] with itemNum 2 becomes [A,C,B,C], then [A,C,B].
                ToolStripMenuItem moveUpVersion = new ToolStripMenuItem(Localizer.Str("Move Up"),
                    null, (s, ev) => { if (itemNum > 0) { items.Insert(itemNum - 1, items[itemNum]); items.RemoveAt(itemNum + 1); Reload(); } });
                e.ContextMenuStrip.Items.Add(moveUpVersion);

                // Insert at itemNum + 2, then remove the original at itemNum: [A,B,C] with itemNum
                // 0 becomes [A,B,A,C], then [B,A,C]. The guard keeps itemNum + 2 within Count.
                ToolStripMenuItem moveDownVersion = new ToolStripMenuItem(Localizer.Str("Move Down"),
                    null, (s, ev) => { if (itemNum < items.Count - 1) { items.Insert(itemNum + 2, items[itemNum]); items.RemoveAt(itemNum); Reload(); } });
                e.ContextMenuStrip.Items.Add(moveDownVersion);
            }

            List<SavedScrTextList> savedLists = ScrTextListSelectionForm.GetSavedScrTextLists();
            if (savedLists.Count > 0)
            {

                e.ContextMenuStrip.Items.Add(new ToolStripSeparator());

                foreach (SavedScrTextList list in savedLists)
                {
                    // Gives each lambda its own variable to capture, so every menu entry loads its
                    // own saved list.
                    SavedScrTextList listCopy = list;
                    ToolStripMenuItem item = new ToolStripMenuItem(list.Name, null, (s, ev) =>
                        {
                            List<ScrText> texts = new List<ScrText>();
                            // Names no longer in ScrTextCollection are skipped, so a saved list
                            // can yield fewer texts than it names.
                            foreach (string id in listCopy.ScrTextNames)
                            {
                                if (ScrTextCollection.IsPresent(id))
                                {
                                    texts.Add(ScrTextCollection.Get(id));
                                }
                            }
                            SelectTexts(texts);
                        });
                    e.ContextMenuStrip.Items.Add(item);
                }
            }
        }

		/// <summary>
		/// Replacing the list neither reloads nor clamps curItem; the CurItem getter and the next
		/// Reload do the clamping.
		/// </summary>
		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public List<TextCollectionItem> Items 
		{ 
			get { return this.items; }
			set { this.items = value; }
		}
		
		/// <summary>
		/// The getter clamps the stored index, for example 3 with two items becomes 1, or -1 when
		/// empty. The setter ignores values outside -1..Count-1 and raises CurItemChanged even when
		/// the value is unchanged.
		/// </summary>
		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public int CurItem { get { if (curItem >= items.Count) { curItem = items.Count - 1; } 
								 return curItem; } 
			set { if (value >= -1 && value < items.Count) { this.curItem = value; 
														if (CurItemChanged != null) { CurItemChanged(this, EventArgs.Empty); } } } }

		/// <summary>
		/// Panels are collapsed to match the flags even before Setup. curItem is clamped and
		/// announced before the two panes rebuild, so ReloadSingle never indexes past the list.
		/// </summary>
		public void Reload()
		{
			this.splitContainer1.Panel1Collapsed = !multiShown;
			this.splitContainer1.Panel2Collapsed = !singleShown;
			if (viewSource == null) { return; }
			if (curItem >= items.Count) { curItem = items.Count - 1; if (CurItemChanged != null) { CurItemChanged(this, EventArgs.Empty); } }
			this.ReloadMulti();
			this.ReloadSingle();
		}

		/// <summary>
		/// Builds resources/resource/versetext XML, one resource per item, from each text joined
		/// for the current book, and hands it to the multi editor to transform.
		/// </summary>
		private void ReloadMulti()
		{
			if (!multiShown) { return; }
			StringBuilder sb = new StringBuilder();
			XmlWriter w = XmlWriter.Create(sb);
			w.WriteStartElement("resources");
			foreach (TextCollectionItem item in items)
			{
				ScrText r = item.ScrText.GetJoinedText(verseRef.Book);
				w.WriteStartElement("resource");
				w.WriteAttributeString("abbrev", item.ScrText.JoinedName);
				// A copy is converted to this text's versification so the shared verseRef stays
				// untouched; verse 0 is shown as verse 1.
				VerseRef rvr = new VerseRef(verseRef);
                rvr.ChangeVersificationWithRanges(r.Versification);
				if( rvr.VerseNum == 0 )
				{
					rvr.VerseNum = 1;
				}
				w.WriteAttributeString("verseref", rvr.ToLocalizedString());
				bool rightToLeft = false;
				string defaultFont = "Arial";
				int defaultFontSize = 10;
				// If any of these properties throws, the defaults of Arial, size 10 and
				// left-to-right are used for this text.
				try
				{
					rightToLeft = r.RightToLeft;
					defaultFont = r.DefaultFont;
					defaultFontSize = r.DefaultFontSize;
				}
				catch (Exception) { } 
				w.WriteAttributeString("align", (!rightToLeft) ? "left" : "right");
				w.WriteAttributeString("direction", (!rightToLeft) ? "ltr" : "rtl");
				// A verse past the chapter end is pulled back to the last verse, so verse 40 in a
				// 36-verse chapter shows verse 36.
				if (rvr.LastVerse < rvr.VerseNum) { rvr.VerseNum = rvr.LastVerse; }
				string text = "";
				if (rvr.Valid)
				{
					text = r.Parser.GetVerseTextSafe(rvr);
				}
				w.WriteStartElement("versetext");
				w.WriteAttributeString("name", item.ScrText.Name);
				w.WriteAttributeString("fontname", defaultFont);
				// Font size is the text's default size times the item zoom, written with the
				// invariant culture so the decimal separator is a dot; size 12 at zoom 1.5 gives
				// 18.
				w.WriteAttributeString("fontsize", (defaultFontSize * item.Zoom).ToString(System.Globalization.CultureInfo.InvariantCulture));
				w.WriteString(text);
				w.WriteEndElement();
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.Close();
			uiMultiResource.Xml = sb.ToString();
		}

		/// <summary>
		/// Does nothing while the pane is hidden or no item is current, and hides the editor for an
		/// invalid reference. A different joined text is loaded fresh with the "Preview" view,
		/// after saving the outgoing text's zoom. For the same text, the editor only moves to the
		/// new reference, or reverts when the reference is unchanged.
		/// </summary>
		private void ReloadSingle()
		{
			if (!singleShown) { return; }
			if (curItem == -1) { return; }
			if (!verseRef.Valid) { this.uiSingleResource.Visible = false; return; } else { this.uiSingleResource.Visible = true; }
			if (items[curItem].ScrText.GetJoinedText(verseRef.Book) != uiSingleResource.ScriptureText)
			{
				if (uiSingleResource.ScriptureText != null)
				{
					singleTextZooms[uiSingleResource.ScriptureText.Name] = uiSingleResource.Zoom;
				}
			    uiSingleResource.LoadText(items[curItem].ScrText.GetJoinedText(verseRef.Book), this.viewSource.GetViewByName("Preview"), verseRef, true, false);
				// Footnote defaults apply only when the editor has exactly one secondary view; a
				// height of -1 or less means none was set.
				if (uiSingleResource.SecondaryViewCollapsed.Length == 1)
				{
					uiSingleResource.SecondaryViewCollapsed = new bool[] { !singleFootnoteShown };
					if (singleFootnoteHeight > 0)
					{
						uiSingleResource.SecondaryViewSizes = new int[] { singleFootnoteHeight };
					}
					uiSingleResource.SecondaryViewZooms = new double[] { singleFootnoteZoom };
				}
				if (!singleTextZooms.ContainsKey(items[curItem].ScrText.GetJoinedText(verseRef.Book).Name))
				{
					singleTextZooms[items[curItem].ScrText.GetJoinedText(verseRef.Book).Name] = singleZoom;
				}
				uiSingleResource.Zoom = singleTextZooms[items[curItem].ScrText.GetJoinedText(verseRef.Book).Name];
			}
			else
			{
				if (!verseRef.Equals(uiSingleResource.Reference))
				{
					uiSingleResource.Reference = verseRef;
				}
				else
				{
					uiSingleResource.Revert();
				}
			}
		}

		/// <summary>
		/// These setters only store flags; Reload applies them.
		/// </summary>
		public bool MultiShown
		{
			get	{ return multiShown; }
			set { multiShown = value; }
		}

		public bool SingleShown
		{
			get { return singleShown; }
			set { singleShown = value; }
		}

		public int SplitterPosition
		{
			get { return splitContainer1.SplitterDistance; }
			set { splitContainer1.SplitterDistance = value; }
		}

		/// <summary>
		/// Asymmetric: the getter reads the editor's current zoom, but the setter only changes the
		/// default for texts not yet in singleTextZooms.
		/// </summary>
		public double SingleZoom
		{
			get { return uiSingleResource.Zoom; }
			set { singleZoom = value; }
		}

		public double SingleFootnoteZoom
		{
			// Falls back to 1, false and -1 respectively when the editor does not have exactly one
			// secondary view.
			get { return (uiSingleResource.SecondaryViewZooms.Length == 1) ? uiSingleResource.SecondaryViewZooms[0] : 1; }
			set { singleFootnoteZoom = value; }
		}

		public bool SingleFootnoteShown
		{
			get { return (uiSingleResource.SecondaryViewCollapsed.Length == 1) ? !uiSingleResource.SecondaryViewCollapsed[0] : false; }
			set { singleFootnoteShown = value; }
		}

		public int SingleFootnoteHeight
		{
			get { return (uiSingleResource.SecondaryViewSizes.Length == 1) ? uiSingleResource.SecondaryViewSizes[0] : -1; }
			set { singleFootnoteHeight = value; }
		}

		/// <summary>
		/// Clones on both get and set so callers cannot change the stored reference in place;
		/// setting it does not reload.
		/// </summary>
		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public VerseRef Reference
		{ get { return verseRef.Clone(); }
			set { verseRef = value.Clone(); } }
		
		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public ScriptureSelection Selection { set { if (!singleShown) { return; } uiSingleResource.Selection = value; } }
		
		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public string SelectedText
		{
			get
			{
				IHTMLTxtRange sel = HtmlUtilities.GetSelection(uiMultiResource.HtmlEditor.HtmlDocument2);
				if(sel != null && !string.IsNullOrEmpty(sel.text) )
				{
					return sel.text;
				}
				else
				{
					if (singleShown && uiSingleResource.Selection.SelectedText != "")
					{
						return uiSingleResource.Selection.SelectedText;
					}
				}
				return "";
			}
		}

		[System.ComponentModel.Browsable(false), System.ComponentModel.ReadOnly(true)]
		public ScrText SelectedScrText
		{
			get
			{
				IHTMLTxtRange sel = HtmlUtilities.GetSelection(uiMultiResource.HtmlEditor.HtmlDocument2);
				if (sel != null && !string.IsNullOrEmpty(sel.text))
				{
					foreach (IHTMLElement element in HtmlUtilities.Ancestors(sel.parentElement(), true))
					{
						if (element.className == "versetext")
						{
							return ScrTextCollection.Get(((((element as IHTMLDOMNode).childNodes.item(0) as IHTMLDOMNode).nodeValue).ToString()));
						}
					}
				}
				if (singleShown)
				{
					return uiSingleResource.ScriptureText;
				}
				if (items.Count > 0)
				{
					return items[0].ScrText;
				}
				return null;
			}
		}

        /// <summary>
        /// The dialog is offered texts from ScrTextCollection.ScrTexts(true, false) with the
        /// current texts preselected; the collection changes only on OK.
        /// </summary>
        public void SelectTexts()
        {
            List<ScrText> currentTexts = items.Select(item => item.ScrText).ToList();
            using (ScrTextListSelectionForm dialog = new ScrTextListSelectionForm(ScrTextCollection.ScrTexts(true, false), currentTexts ))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    SelectTexts(dialog.Selections);
                }
            }
        }

        /// <summary>
        /// Rebuilds items in the selected order. Existing items matched with == are reused and keep
        /// their zoom; new ones start at the saved zoom. CurItemChanged fires after Reload, which
        /// may already have fired it while clamping.
        /// </summary>
        private void SelectTexts(List<ScrText> selectedTexts)
        {
			List<TextCollectionItem> newItems = new List<TextCollectionItem>();
			foreach (ScrText text in selectedTexts)
			{
				bool found = false;
				foreach (TextCollectionItem p in items)
				{
					if (p.ScrText == text)
					{
						newItems.Add(p);
						found = true;
						break;
					}
				}
				if (!found)
				{
					double zoom = DefaultZoomMemento.GetZoom(text, GetType().ToString());
					newItems.Add(new TextCollectionItem(text, zoom));
				}
			}
			items = newItems;
			Reload();
			if (CurItemChanged != null) { CurItemChanged(this, EventArgs.Empty); }
        }

		/// <summary>
		/// Every navigation is cancelled. A "select:N" target such as "select:2" opens the single
		/// pane with footnotes on item 2; int.Parse throws on a non-numeric suffix. Any other
		/// target only reloads.
		/// </summary>
		void uiMultiResource_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(e.Target);
			e.Cancel = true;
			if (e.Target.StartsWith("select:"))
			{
				this.singleShown = true;
				this.singleFootnoteShown = true;
				curItem = int.Parse(e.Target.Substring(7));
				if (CurItemChanged != null) { CurItemChanged(this, EventArgs.Empty); }
			}
			Reload();
		}

		public double Zoom 
		{
			get { return uiMultiResource.Zoom; } 
			set { uiMultiResource.Zoom = value; } 
		}

		/// <summary>
		/// Routes to the single editor while it holds focus, otherwise to the multi pane's zoom.
		/// </summary>
		public double FocusedPaneZoom 
		{
			get { return (uiSingleResource.ContainsFocus) ? uiSingleResource.FocusedPaneZoom : Zoom; } 
			set { if (uiSingleResource.ContainsFocus) uiSingleResource.FocusedPaneZoom = value; else Zoom = value; } 
		}

		public bool SetupComplete { get { return uiMultiResource.SetupComplete; } }

		/// <summary>
		/// In the multi-pane case every item zoom is reset to 1 and saved, then the pane's own zoom
		/// is reset as well.
		/// </summary>
		public void FocusedPaneZoomActual()
		{
			if (uiSingleResource.ContainsFocus)
			{
				uiSingleResource.FocusedPaneZoom = 1;
			}
			else
			{
				foreach (TextCollectionItem item in items)
				{
					item.Zoom = 1;
					DefaultZoomMemento.SaveZoom(item.ScrText, this.GetType().ToString(), item.Zoom);
				}
				Reload();
				Zoom = 1;
			}
		}

		/// <summary>
		/// Drops items whose text name is no longer present; the Reload that follows clamps
		/// curItem.
		/// </summary>
		public void RemoveDeletedTexts()
		{
			this.items = items.Where(item => ScrTextCollection.IsPresent(item.ScrText.Name)).ToList();
			Reload();
		}

        /// <summary>
        /// Raised when the user moves within the single editor. Only the multi pane is rebuilt,
        /// because the single editor already shows the new reference.
        /// </summary>
        void uiSingleResource_ReferenceChanged(object sender, EventArgs e)
        {
            Reference = uiSingleResource.Reference;
            ReloadMulti();
            if (ReferenceChanged != null) { ReferenceChanged(this, EventArgs.Empty); }
        }

        public void AddContextMenuItem(IScriptureEditorRightClickMenuItem contextItem)
        {
            uiSingleResource.AddRightClickMenuItem(contextItem);
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.uiMultiResource = new Synozo.FormattedEditor.XmlEditorControl();
			this.uiSingleResource = new Synozo.ScriptureEditor.ScriptureEditorControl();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.uiMultiResource);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.uiSingleResource);
			this.splitContainer1.Size = new System.Drawing.Size(361, 347);
			this.splitContainer1.SplitterDistance = 166;
			this.splitContainer1.SplitterWidth = 3;
			this.splitContainer1.TabIndex = 6;
			// 
			// uiMultiResource
			// 
			this.uiMultiResource.AutomaticReformating = true;
			this.uiMultiResource.BackColor = System.Drawing.Color.White;
			this.uiMultiResource.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiMultiResource.KeyboardZoomEnabled = true;
			this.uiMultiResource.Location = new System.Drawing.Point(0, 0);
			this.uiMultiResource.Margin = new System.Windows.Forms.Padding(0);
			this.uiMultiResource.Name = "uiMultiResource";
			this.uiMultiResource.Size = new System.Drawing.Size(164, 345);
			this.uiMultiResource.TabIndex = 2;
			// 
			// uiSingleResource
			// 
			this.uiSingleResource.AutoSaveChanges = false;
			this.uiSingleResource.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiSingleResource.Location = new System.Drawing.Point(0, 0);
			this.uiSingleResource.Name = "uiSingleResource";
			this.uiSingleResource.Size = new System.Drawing.Size(190, 345);
			this.uiSingleResource.TabIndex = 1;
			this.uiSingleResource.UseMarkerPopup = true;
			this.uiSingleResource.ReferenceChanged += new System.EventHandler(this.uiSingleResource_ReferenceChanged);
			// 
			// TextCollectionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.Name = "TextCollectionControl";
			this.Size = new System.Drawing.Size(361, 347);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
    }

	/// <summary>
	/// Pairs a text with its multi-pane font zoom factor; the context menu changes both public
	/// fields in place.
	/// </summary>
	public class TextCollectionItem
	{
		public ScrText ScrText = null;
		public double Zoom = 1;
		public TextCollectionItem(ScrText scrText, double zoom)
		{
			this.ScrText = scrText;
			this.Zoom = zoom;
		}
	}
}
