/*
 * A help search box that shows matching help items in a drop-down popup rendered as HTML. Typing
 * restarts a timer, and when it fires PerformSearch asks HelpManager for results using the box
 * text plus SearchTags, turns them into XML, transforms that with an embedded XSLT, and loads the
 * HTML into an editor adaptor hosted in a ToolStripDropDown. The popup and adaptor are created
 * together on the first search and reused afterwards. Focus leaving the box or popup, or the
 * parent form moving, hides the popup and restores the gray hint unless the box still has focus.
 * Link clicks, Enter and the icon each open HelpBrowserForm instead.
 */
using Adaptor;
using HelpSystem.Properties;
using NetLoc;
using quavitra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Utilities;
using Utilities.Winforms;

namespace HelpSystem
{
    public partial class HelpLauncherControl : UserControl
    {
        /// <summary>
        /// Raised after the box gains focus, once its text has been cleared and a search has been
        /// run.
        /// </summary>
        public event Action TextboxFocused;

        /// <summary>
        /// Passed to every search and to each HelpBrowserForm.ShowHelp call except the Enter key
        /// path.
        /// </summary>
        List<string> searchTags = new List<string>();

        ToolStripDropDown popup;
        IHtmlEditorAdaptor content;
        HelpManager helpManager;
        XslCompiledTransform helpXsl;

        /// <summary>
        /// Set while code writes the box text itself, so TextChanged does not schedule a search for
        /// the hint or for clearing it.
        /// </summary>
        bool ignoreTextChanges;

        public HelpLauncherControl()
        {
            InitializeComponent();
            Localizer.Ctrl(this);

            // In the designer the constructor stops here, so helpManager, helpXsl and popup stay
            // null and no focus or load handlers are attached.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            helpManager = HelpManager.Default;
            helpXsl = new XslCompiledTransform();
            // The stylesheet name is resolved against this type's namespace, and it is loaded once
            // for the control's lifetime.
            helpXsl.Load(XmlReader.Create(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "HelpSummary.xslt")));
            ShowHint();

            uiSearch.GotFocus += this.uiSearch_GotFocus;
            uiSearch.LostFocus += this.uiSearch_LostFocus;
            this.Load += HelpLauncherControl_Load;
        }

        void HelpLauncherControl_Load(object sender, EventArgs e)
        {
            // Hooked on Load rather than in the constructor because the control has no parent form
            // until it is sited.
            this.ParentForm.Move += ParentForm_Move; // listen for user moving form to hide popup
        }

        void ParentForm_Move(object sender, EventArgs e)
        {
            ClosePopupIfNotFocused();
        }

        void uiSearch_GotFocus(object sender, EventArgs e)
        {
            // Clears the hint without starting the timer; PerformSearch then runs directly with
            // empty text.
            ignoreTextChanges = true;
            uiSearch.Text = "";
            ignoreTextChanges = false;

            uiSearch.ForeColor = Color.Black;
            PerformSearch();

            if (TextboxFocused != null)
            {
                TextboxFocused();
            }
        }

        void uiSearch_LostFocus(object sender, EventArgs e)
        {
            ClosePopupIfNotFocused();
        }

        public void ClosePopupIfNotFocused()
        {
            if (popup != null && popup.Visible && !popup.Focused)
            {
                HidePopup();
            }
        }

        [Description("Search tags which will be used on all searches")]
        [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public List<string> SearchTags
        {
            get { return searchTags; }
            set { searchTags = value; }
        }


        void ShowHint()
        {
            uiSearch.BackColor = Color.White;
            uiSearch.ForeColor = Color.Gray;
            ignoreTextChanges = true;
            uiSearch.Text = Localizer.Str("Search Help");
            ignoreTextChanges = false;
        }


        void PerformSearch()
        {
            var results = helpManager.Search(uiSearch.Text, searchTags.ToArray());

            // Salmon only when text was typed and nothing matched, so an empty query never shows
            // as a failure.
            uiSearch.BackColor = results.Count == 0 && uiSearch.Text.Length > 0 ? Color.Salmon : Color.White;

            // The adaptor and popup are created in this block only, so content is non-null
            // whenever popup is.
            if (popup == null)
            {
                var options = new FirefoxHtmlEditorOptions { SimulatedBeforeNavigate = false, WhiteSpacePreWrap = false };
                content = new quavitra.HtmlEditorAdaptor(new HtmlEditorAdaptorOptions { FirefoxOptions = options })
                {
                    IsActivationEnabled = false,
                    Size = new Size(400, 300), // else control does not render
                };
                content.BeforeNavigate += content_BeforeNavigate;

                popup = new ToolStripDropDown();
                // With AutoClose off the popup stays open while typing; closing happens only
                // through HidePopup.
                popup.AutoClose = false;
                var host = new ToolStripControlHost(content.Control);
                popup.Items.Add(host);
                popup.LostFocus += popup_LostFocus;
            }


            var xslArgs = new XsltArgumentList();
            xslArgs.AddParam("RightToLeft", "", helpManager.RightToLeft);

            var data = new StringBuilder();
            var writer = XmlWriter.Create(data, helpXsl.OutputSettings);
            helpXsl.Transform(XmlReader.Create(new StringReader(helpManager.HelpItemsToXml(results))), xslArgs, writer);

            writer.Flush();
            content.LoadDocument(data.ToString());

            if (!popup.Visible)
            {
                // Removing before adding keeps exactly one subscription, since HidePopup detaches
                // it.
                popup.LostFocus -= popup_LostFocus;
                popup.LostFocus += popup_LostFocus;
                // Opens directly beneath the control, at its left edge.
                popup.Show(this, new Point(0, Height));
            }
        }

        void HidePopup()
        {
            if (popup == null)
            {
                return;
            }

            // Detached before Close so focus changes during closing do not call back into
            // HidePopup.
            popup.LostFocus -= popup_LostFocus;
            popup.Close();

            // hide the results, but keep them for later
            if (!uiSearch.Focused)
            {
                ShowHint();
            }
        }

        void popup_LostFocus(object sender, EventArgs e)
        {
            if (!(uiSearch.Focused || content.Control.Focused))
            {
                HidePopup();
            }
        }

        void content_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Every navigation is cancelled; only targets with the prefix open the help browser,
            // with the remainder as the topic.
            e.Cancel = true;
            const string prefix = "http://somehost/open:";
            if (e.Target.StartsWith(prefix))
            {
                HidePopup();
                HelpBrowserForm.ShowHelp(FindForm(), e.Target.Substring(prefix.Length), "", searchTags.ToArray());
            }
        }

        void uiSearch_TextChanged(object sender, EventArgs e)
        {
            // search without Enter key, like Google
            if (!ignoreTextChanges)
            {
                // Stop then Start restarts the 700 ms interval, so the search runs only after
                // typing pauses.
                uiSearchTimer.Stop();
                uiSearchTimer.Start();
            }
        }

        void uiIcon_Click(object sender, EventArgs e)
        {
            HelpBrowserForm.ShowHelp(FindForm(), "", "", searchTags.ToArray());
        }

        void uiSearch_KeyPress(object sender, KeyPressEventArgs e)
        {
            // support Google-like "I'm feeling lucky" search
            if (e.KeyChar == '\r')
            {
                // Marks the Enter key handled, and passes the box text as the third argument
                // without the search tags.
                e.Handled = true;
                HelpBrowserForm.ShowHelp(FindForm(), "", uiSearch.Text);
            }
        }

        void uiSearchTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first so each pause in typing yields a single search.
            uiSearchTimer.Enabled = false;
            PerformSearch();
        }

        protected override void Dispose(bool disposing)
        {
            // The popup is not held in components, so it is disposed separately here.
            if (disposing && popup != null)
            {
                popup.Dispose();
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
