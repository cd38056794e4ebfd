/*
 * Shows read-only text in an embedded HTML editor whose page is a body with id "textbox", and
 * colours character ranges with spans. Text, Font and one highlight set before the document is
 * ready are held in cache fields. When ready state reaches "complete", OnDocumentReady replays
 * them in the order text, highlight, font, then unsubscribes. The editor is created in the
 * constructor, disposed and nulled when the window handle is destroyed, and rebuilt when a handle
 * is created while none exists.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Adaptor;
using Utilities;


namespace quavitra
{
	public class HtmlHighlightableReadonlyTextArea : ContainerControl
	{
        private const string _htmlPage = "<body id=\"textbox\"></body>";

        protected HtmlEditorAdaptor _htmlEditor;

        /// <summary>
        /// Holds only the last highlight requested before the document is ready; earlier requests
        /// are overwritten.
        /// </summary>
        protected HightLightDetails _cachedHightlight;

        protected class HightLightDetails
        {
            public int Pos;
            public int Length;
            public string Color;
        }

        protected string _cachedText;

        protected Font _cachedFont;

		public HtmlHighlightableReadonlyTextArea()
		{
            CreateHtmlControl();
        }

		/// <summary>
		/// Before the document is ready, the request is only stored. Afterwards, it takes effect at
		/// once on the text currently in the body.
		/// </summary>
		public void HighlightText(int pos, int length, string color)
		{
			if (!IsDocumentReady)
			{
                _cachedHightlight = new HightLightDetails
                {
                    Pos = pos,
                    Length = length,
                    Color = color
                };
            }
            else
			{
                // Replaces the range with a coloured span wrapping its text. The text is
                // HTML-encoded, so markup characters in it stay text.
                var range = CreateRange(pos, length);

                range.pasteHTML(string.Format("<span style=\"background-color: {0};\">{1}</span>",
                    color, System.Net.WebUtility.HtmlEncode(range.text)));


            }
		}

		public override string Text
		{
			get 
			{

				// The getter reads innerText but the setter writes innerHTML, so markup in a set
				// value is rendered and read back without tags; setting "<b>a</b>" reads back as
				// "a".
				if (IsDocumentReady)
				{
                    return GetBodyElement().innerText;
				}
				else
				{
					return _cachedText ?? string.Empty;
				}
			}
			set
			{
				if (IsDocumentReady)
				{
                    GetBodyElement().innerHTML = value;
				}
				else
				{
					_cachedText = value;
				}

			}
		}

		public override Font Font
		{
			get { return base.Font; }
			set
			{
				// Before the document is ready, the value is only cached and base.Font is left
				// unchanged, so the getter keeps returning the old font until the replay.
				if (!IsDocumentReady) 
				{
					_cachedFont = value;
					return;
				}

				// changing font with select causes flicker. Only update the font if changed -
				if (Font.Equals(value)) return;

				base.Font = value;

                // The size is written with the invariant culture, so 9.75 becomes "9.75" whatever
                // the current culture.
                GetBodyElement().style.SetFontSize(value.SizeInPoints.ToString(CultureInfo.InvariantCulture));
                GetBodyElement().style.SetFontFamily(value.Name);
			}
		}

		/// <summary>
		/// Selection is shown as a light-blue highlight span rather than a real selection; each
		/// call adds another span.
		/// </summary>
		public void Select(int start, int length)
		{
			HighlightText(start, length, "LightBlue");
		}
		public bool Multiline { get; set; }
		public ScrollBars ScrollBars  { get; set; }
		public bool HideSelection
		{
			get
			{
				return false; 
			}
			set
			{
			}
		}
		public virtual bool ReadOnly 
		{
			get 
			{				
				return true;
			}
			set
			{
				// no real control over readonly			
			}
		}

        /// <summary>
        /// Loads the page, hooks the ready handler and adds the editor as a fill-docked child.
        /// Under IE, the focus helper is also attached.
        /// </summary>
        protected void CreateHtmlControl()
        {
            var firefoxHtmlEditorOptions = new FirefoxHtmlEditorOptions
            {
                CacheX11InputFocus = false
            };

            HtmlEditorAdaptorOptions options = new HtmlEditorAdaptorOptions
            {
                FirefoxOptions = firefoxHtmlEditorOptions,
            };
            
            _htmlEditor = new HtmlEditorAdaptor(options)
            {
                IsDesignMode = false,
                Dock = DockStyle.Fill,
                IsContextMenuEnabled = false
            };

            _htmlEditor.LoadDocument(_htmlPage);

            _htmlEditor.ReadyStateChanged += HtmlHighlightableReadonlyTextArea_ReadyStateChanged;

            if (HtmlEditorFactory.IsIE())
            {
                HtmlEditorFocusFixer.Fix(_htmlEditor, this);
            }

            Controls.Add(_htmlEditor);
        }

        /// <summary>
        /// Holds only when the editor exists, its ready state is "complete", and its document
        /// contains the "textbox" element. If any check fails, setters cache their values instead.
        /// </summary>
        protected bool IsDocumentReady
        {
            get
            {
                if (_htmlEditor == null) { return false; }
                if (_htmlEditor.ReadyState != "complete") { return false; }
                if (_htmlEditor.DocumentHTML == null) { return false; }
                if (_htmlEditor.DocumentHTML.GetElementByID("textbox") == null) { return false; }

				return true;
            } 
        }


        protected IHTMLElement GetBodyElement()
        {
            if (_htmlEditor == null) { return null; }
            if (_htmlEditor.HtmlDocument2 == null) { return null; }

            return _htmlEditor.HtmlDocument2.GetBody();
        }

        void HtmlHighlightableReadonlyTextArea_ReadyStateChanged(object sender, ReadyStateChangedEventArgs readyStateChangedEventArgs)
        {
            if (readyStateChangedEventArgs.ReadyState == "complete")
            {
                OnDocumentReady();
            }
        }

        protected virtual void OnDocumentReady()
        {
            // Multiline must be true by the time loading completes; otherwise this throws before
            // any cached value is applied.
            if (!Multiline)
            {
                throw new NotImplementedException();
            }

            // Text is replayed before the highlight because the highlight positions index into
            // that text. The replay goes through the public setters, which write to the document
            // only if IsDocumentReady holds at this point.
            if (_cachedText != null)
            {
                Text = _cachedText;
            }

            if (_cachedHightlight != null)
            {
                HighlightText(_cachedHightlight.Pos, _cachedHightlight.Length, _cachedHightlight.Color);
            }

            if (_cachedFont != null)
            {
                Font = _cachedFont;
            }

			// Unsubscribing means a later "complete" on this editor does not replay the cached
			// values again.
			_htmlEditor.ReadyStateChanged -= HtmlHighlightableReadonlyTextArea_ReadyStateChanged;
        }

        /// <summary>
        /// Builds a text range over the body, moves it start characters forward, then extends its
        /// end by length. For example, start 3 and length 4 cover characters 3 to 6. A length of
        /// zero or less leaves an empty range at start.
        /// </summary>
        internal IHTMLTxtRange CreateRange(int start, int length)
        {
            var bodyElement = (IHTMLBodyElement)(_htmlEditor.HtmlDocument2.GetBody());

            var range = bodyElement.createTextRange();

            range.move("character", start);

            if (length > 0)
            {
                range.moveEnd("character", length);
            }

            return range;
        }


        /// <summary>
        /// Rebuilds the editor only when an earlier handle destruction disposed and nulled it.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            if (_htmlEditor == null)
            {
                CreateHtmlControl();
            }
           
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Disposing and nulling the editor here lets OnHandleCreated build a fresh one if a new
        /// handle is created.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            _htmlEditor.Dispose();
            _htmlEditor = null;
            base.OnHandleDestroyed(e);
        }
	}
}
