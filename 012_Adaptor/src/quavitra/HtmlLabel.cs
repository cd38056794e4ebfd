using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Adaptor;

namespace quavitra
{
    /// <summary>
    /// A simple class that is implemented via an HtmlEditorAdaptor as a text label.
    /// </summary>
    public class HtmlLabel : ContainerControl
    {
        private HtmlEditorAdaptor _htmlEditor;
        protected string _cachedText;
        protected Font _cachedFont;

        protected bool IsLabelReady
        {
            get
            {
                // All three must hold before the page can be written; until then the Text and Font
                // setters only cache values.
                return _htmlEditor != null && _htmlEditor.IsDocumentLoaded && GetTextContainerElement() != null;
            }
        }

        /// <summary>
        /// Built when the instance is created, so the body colour comes from DefaultBackColor at
        /// that moment. The div starts with the ellipsis class, which the ready handler may
        /// replace.
        /// </summary>
        private readonly string _htmlPage = @"<html>
				<head>
				<style>
					body.fillpage
					{
						width: 100%; 
						height: 100%; 
						padding: 0 0 0 0; 
						margin: 0 0 0 0;
						background-color:" + ConvertToRgbString(DefaultBackColor) + @";
                        overflow: hidden;
					}
                    div.overflowclip
                    {
                        font-family: Arial, sans-serif;
                        text-overflow: clip;
                        white-space: nowrap;
                        width:100%; 
                        overflow:hidden;
                    }
                    div.overflowellipsis
                    {   
                        font-family: Arial, sans-serif;
                        text-overflow: ellipsis;
                        white-space: nowrap;
                        width:100%;
                        overflow:hidden; 
                    }
                    div.autosize
                    {
						font-family: Arial, sans-serif;
                        width: 100%;
                    }
				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1""><div id=""textContainer"" class=""overflowellipsis""></div></body></html>";

        // This is for making the control put label text the same colour as a readonly textbox control.
        internal static string ConvertToRgbString(Color color)
        {
            // Example: a colour with R=240, G=240, B=240 gives "rgb(240,240,240)".
            return string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
        }

        public HtmlLabel()
        {
            FirefoxHtmlEditorOptions Options = new FirefoxHtmlEditorOptions
                {
                    CacheX11InputFocus = false
                };
            HtmlEditorAdaptorOptions _adaptorOptions = new HtmlEditorAdaptorOptions
                {
                    FirefoxOptions = Options
                };
            _htmlEditor = new HtmlEditorAdaptor(_adaptorOptions)
                {
                    IsDesignMode = false,
                    Dock = DockStyle.Fill,
                    IsContextMenuEnabled = false

                };
            _htmlEditor.LoadDocument(_htmlPage);
            _htmlEditor.ReadyStateChanged += HtmlLabel_ReadyStateChanged;
            if (HtmlEditorFactory.IsIE())
                HtmlEditorFocusFixer.Fix(_htmlEditor, this);
            Controls.Add(_htmlEditor);
        }

        private void HtmlLabel_ReadyStateChanged(object sender, ReadyStateChangedEventArgs readyStateChangedEventArgs)
        {
            // Only the "complete" state is handled. The handler unsubscribes itself below, so
            // cached values are applied once.
            if (readyStateChangedEventArgs.ReadyState == "complete")
            {
                // Apply any values that were set before the document finished loading.
                if (_cachedText != null)
                    Text = _cachedText;
                if (_cachedFont != null)
                    Font = _cachedFont;
                _htmlEditor.ReadyStateChanged -= HtmlLabel_ReadyStateChanged;
                _htmlEditor.Width = Width;
                _htmlEditor.Height = Height;
                // If the control is sized see if we need to constrain the text within some box.
                // of some size. If not CSS should have automatically made the page adopt to the page size.
                if (Width > 0)
                {
                    GetTextContainerElement().style.SetWidth(String.Format("{0}px", Width));
                }
                // AutoSize and AutoEllipsis are read only here, when loading completes. AutoSize
                // wins; otherwise clipping replaces the default ellipsis class unless AutoEllipsis
                // is set.
                if (AutoSize)
                {
                    GetTextContainerElement().className = "autosize";
                }
                else if (!AutoEllipsis)
                {
                    GetTextContainerElement().className = "overflowclip";
                }
            }
        }

        private IHTMLElement GetTextContainerElement()
        {
            if (_htmlEditor == null || _htmlEditor.DocumentHTML == null)
                return null;
            return _htmlEditor.DocumentHTML.GetElementByID("textContainer");
        }

        protected void AutoSizeControl()
        {
            if (!AutoSize)
                return;
            // The control takes the rendered pixel size of the text div.
            var width = GetTextContainerElement().offsetWidth;
            var height = GetTextContainerElement().offsetHeight;
            Size = new Size(width, height);
        }
        #region New Properties

        public bool AutoEllipsis { get; set; }

        /// <summary>
        /// Gets or sets whether the control sizes itself to the bounds of its text.
        /// </summary>
        public override bool AutoSize { get; set; }

        public virtual ContentAlignment TextAlign { get; set; }
        #endregion New Properties

        #region Alterred Properties
        public override string Text
        {
            // Before the label is ready, returns the cached text or an empty string.
            get { return IsLabelReady ? GetTextContainerElement().innerText ?? _cachedText : _cachedText ?? string.Empty; }
            set
            {
                if (IsLabelReady)
                {
                    GetTextContainerElement().innerText = value;
                    AutoSizeControl();
                }
                else
                    _cachedText = value;
            }
        }

        // Per http://gecko-dev.sourcearchive.com/documentation/1.9.0.4/nsTextControlFrame_8cpp.html#697e1e691ee5b3196a89a874d4b9c39c
        // sizeToFit = false(?) flapse mode = ellipsis
        // What this does: http://www.w3.org/TR/1999/REC-CSS1-19990111#text-overflow
        // http://www.w3.org/TR/1999/REC-CSS1-19990111#white-space
        // http://developer.mozilla.org/en/CSS/text-overflow

        protected override void OnResize(EventArgs e)
        {
            if (IsLabelReady)
            {
                // Keeps the div's pixel width equal to the control's width so the overflow styles
                // clip at the control edge.
                GetTextContainerElement().style.SetWidth(String.Format("{0}px", Width));
            }
            base.OnResize(e);
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                if (IsLabelReady)
                {
                    // A null value falls back to the current Font.
                    Font newFont = value ?? Font;
                    // Example: a 9-point font gives "9pt".
                    GetTextContainerElement().style.SetFontSize(newFont.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt");
                    GetTextContainerElement().style.SetFontFamily(newFont.FontFamily.Name);
                    GetTextContainerElement().style.SetFontWeight(newFont.Bold ? "bold" : "normal");
                    AutoSizeControl();
                }
                else
                    _cachedFont = value;
                base.Font = value; // Is OK to do this when page is loading as this is stored by WinForms
            }
        }
        #endregion Alterred Properties
    }
}
