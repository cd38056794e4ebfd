using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Utilities.Extensions;
using Utilities.Winforms;

namespace HelpSystem
    {
    /// <summary>
    /// a control that displays static text
    /// with a convenient "What's this?" link
    /// build in.  Auto-sized to fit its text.
    /// </summary>
    public class HelpBoxControl : UserControl
        {

        #region stuff private to the overt control

        private bool     guideAvailable;
        private string   helpText = "";
        private readonly HelpManager    helpManager;
        private GuideForm  guideForm;
        private bool  pollVisibility;
        private string   overrideFormName = "";
        private bool  allowResizeGuidedForm = true;
        private bool  shown = false;

        /// <summary>
        /// The default tag is the form; it is not user-editable
        /// in this implementation, so instead it is lazily evaluated
        /// here each time MoreHelpTagsInternal is evaluated.
        /// </summary>
        private string[] moreHelpTags;


        private string[] MoreHelpTagsInternal
            {
            get
                {
                // The default is rebuilt on every read so it follows the current form name or
                // override. For a parent form named MainForm it gives {"form:MainForm"}. Setting
                // MoreHelpTags to null returns to this default.
                return moreHelpTags ?? (new [] {"form:"+ParentFormName});
                }
            }



        public HelpBoxControl()
            {
            InitializeComponent();
            NetLoc.Localizer.Ctrl(this);
            uiTextBox.Text = helpText;
            helpManager = HelpManager.Default;
            // The link stays hidden until the first UpdateShowGuide decides it.
            uiShowGuide.Visible = false;
            }



        /// <summary>
        /// Called when the user clicks on the MoreHelp link--
        /// we'll show the help browser with the explanation.
        /// </summary>
        private void uiMoreHelp_LinkClicked(object sender,
                                    LinkLabelLinkClickedEventArgs e)
            {
            HelpBrowserForm   h =
                new HelpBrowserForm("", "", ParentForm, ParentFormName, MoreHelpTagsInternal);
            h.Show(ParentForm);
            // When the browser closes, the guide link and guide are re-evaluated.
            h.FormClosed += form_FormClosed;
            }

            private void form_FormClosed(object sender, FormClosedEventArgs e)
                {
                UpdateShowGuide();
                }




        /// <summary>
        /// Called when the user clicks on the "Show Guide" link.
        /// The guide form is created and displayed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiShowGuide_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
            {
            ShowGuide();
            }



        private void ShowGuide()
            {
            guideForm = new GuideForm(ParentForm, ParentFormName, allowResizeGuidedForm);
            guideForm.FormClosed += guideForm_FormClosed;
            uiShowGuide.Visible = false;
            // Opening a guide, whether from the link or automatically, clears any saved preference
            // to hide guides for this form.
            Hidden = false;
            guideForm.Show(this);
            }



        /// <summary>
        /// Called when the guide form is closed.
        /// If the user closed it, then we respect this and note in the
        /// user's settings that this form's help should now remain hidden.
        /// </summary>
        private void guideForm_FormClosed(object sender, FormClosedEventArgs e)
            {
            // only set a "don't show guides" preference if the user closed
            // the guide form, rather than if we're hiding it because they
            // navigated to this form from another form, say.
            if (e.CloseReason == CloseReason.UserClosing)
                {
                // Marking the form hidden first makes the following UpdateShowGuide take its else
                // branch, so it shows the "Show Guide" link rather than reopening the guide that
                // was just closed.
                Hidden = true;
                UpdateShowGuide();
                // make sure the form gets refreshed as it occasionally doesn't otherwise
                if (ParentForm != null)
                    {
                    ParentForm.Refresh();
                    }
                // flash the "Show Guide" link a couple of times
                // to catch the user's eye so they see where the guide can come back from
                Color   oldColor = uiShowGuide.BackColor;
                // Five flashes of 120 ms on and 120 ms off hold the UI thread for about 1.2 s.
                // Each Refresh forces a repaint because Sleep stops normal painting messages from
                // being handled.
                for (int   i =0; i<5; i++)
                    {
                    uiShowGuide.BackColor = Color.LightBlue;
                    uiShowGuide.Refresh();
                    System.Threading.Thread.Sleep(120);
                    // Restoring the saved colour keeps any OverrideBackgroundColor after the
                    // flash.
                    uiShowGuide.BackColor = oldColor;
                    uiShowGuide.Refresh();
                    System.Threading.Thread.Sleep(120);
                    }
                }
            // This is cleared whatever the close reason, so a later UpdateShowGuide can create a
            // fresh guide.
            guideForm = null;
            }




        /// <summary>
        /// Called when things are loaded; once the parent form
        /// is shown, we update the "Show guide" link
        /// and look for more help that's available.
        /// </summary>
        private void HelpBoxControl_Load(object sender, EventArgs e)
            {
            System.Diagnostics.Trace.WriteLine("HelpBoxControl_Load called");
            if (ParentForm != null)
                {
                // Shown is hooked here because ParentForm may not be set before Load. If there is
                // no parent at Load, the Shown handler is not attached, and the "More help" search
                // and first guide check do not run from here.
                ParentForm.Shown += ParentForm_Shown;
                }
            }

            void ParentForm_Shown(object sender, EventArgs e)
                {
                System.Diagnostics.Trace.WriteLine("ParentForm_Shown called");
                UpdateShowGuide();

                // This is set after the first UpdateShowGuide. OverrideFormName only re-evaluates
                // the guide once this is true, and before that the Shown handler picks up the
                // current name.
                shown = true;

                if (helpManager == null)
                    {
                    return;
                    }

                // The search uses an empty query, so only the tags decide whether more help
                // exists.
                var res = helpManager.Search("", MoreHelpTagsInternal);

                // Holding Shift when the form appears shows the link even when the tag search
                // finds nothing.
                uiMoreHelp.Visible = (res != null && res.Count > 0) ||
                                     ControlExtensions.PortableModifierKeys == Keys.Shift;
                }



        /// <summary>
        /// Get the name of our parent form; note that if this
        /// HelpBoxControl was nested inside some panel, the panel name
        /// is *not* used--we actually take the view that nested panel
        /// stuff is supposed to be hidden from the user.
        /// </summary>
        private string ParentFormName
            {
            get
                {
                if (overrideFormName == "")
                    {
                    return (ParentForm == null ? "" : ParentForm.Name);
                    }
                return (overrideFormName);
                }
            }



        /// <summary>
        /// Whether or not the guide for this form
        /// should be hidden
        /// </summary>
        private bool Hidden
            {
            get
                {
                if (Properties.Settings.Default.HiddenGuides == null)
                    {
                    Properties.Settings.Default.HiddenGuides =
                        new System.Collections.Specialized.StringCollection();
                    }
                // The preference is keyed by ParentFormName, so forms sharing a name or override
                // also share the hidden state.
                return (Properties.Settings.Default.HiddenGuides.Contains(ParentFormName));
                }
            set
                {
                if (Properties.Settings.Default.HiddenGuides == null)
                    {
                    Properties.Settings.Default.HiddenGuides =
                        new System.Collections.Specialized.StringCollection();
                    }
                var   hg = Properties.Settings.Default.HiddenGuides;
                if (value)
                    {
                    if (!hg.Contains(ParentFormName))
                        {
                        hg.Add(ParentFormName);
                        }
                    }
                else if (hg.Contains(ParentFormName))
                    {
                    hg.Remove(ParentFormName);
                    }
                // Settings are saved on every set, even when the collection did not change.
                Properties.Settings.Default.SafeSave();
                }
            }


        private void UpdateShowGuide()
            {
            if (helpManager == null)
                {
                uiShowGuide.Visible = false;
                return;
                }


            // there is an available guide if the control
            // is visible, its parent form is visible,
            // the helpmanager has guides enabled, and if
            // there is a useful guide available
            guideAvailable =
                IsVisible(this) &&
                ParentForm != null &&
                helpManager.GuidesEnabled &&
                helpManager.FindGuide(ParentFormName) != null;

            Console.WriteLine(ParentForm);


            // If a guide exists and was not dismissed, it opens and the link stays hidden.
            // Otherwise the link appears only when a guide exists, and any open guide is closed.
            if (guideAvailable && !Hidden)
                {
                uiShowGuide.Visible = false;
                // This guard stops repeated calls, such as every poller tick, from opening a
                // second guide while one is open.
                if (guideForm == null)
                    {
                    ShowGuide();
                    }
                }
            else
                {
                uiShowGuide.Visible = guideAvailable;
                HideGuide();
                }
            }


        private void HideGuide()
            {
            if (guideForm != null && guideForm.Visible)
                {
                // Unhooking first keeps guideForm_FormClosed from running for this close, so
                // closing from code never records the form as hidden.
                guideForm.FormClosed -= guideForm_FormClosed;
                guideForm.Close();
                }
            guideForm = null;
            }


        /// <summary>
        /// If the argument control c is visible on the parent form,
        /// we return true.
        /// </summary>
        static bool IsVisible(Control c)
            {
            // This walks up the parent chain. It is false if any control in the chain is
            // invisible, has no parent, or is no longer in its parent's Controls. Otherwise the
            // result is the Visible state of the first Form reached.
            while (c != null)
                {
                if (!c.Visible ||
                    c.Parent == null)
                    {
                    return (false);
                    }
                if (c.Parent is Form)
                    {
                    return ((c.Parent as Form).Visible);
                    }
                if (!c.Parent.Controls.Contains(c))
                    {
                    return (false);
                    }
                c = c.Parent;
                }
            return (false);
            }




        private void uiVisiblePoller_Tick(object sender, EventArgs e)
            {
            // A null ParentForm means this control is no longer on a form, so the timer is stopped
            // for good.
            if (ParentForm == null)
                {
                // no need to poll anymore because the parent form has been disposed of
                uiVisiblePoller.Enabled = false;
                return;
                }

            UpdateShowGuide();
            }


        /// <summary>
        /// We need to specify this since we are autosized
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
            {
            // preferred height is the textbox's preferred height + the
            // more help link
            int   moreHelpHeight = uiMoreHelp.Height + 15;

            // Math.Max keeps the height from going negative when the proposed height is under the
            // reserve, for example 0 when unconstrained.
            Size size = new Size(proposedSize.Width,
                                     Math.Max(0, proposedSize.Height
                                        - moreHelpHeight));
            size = uiTextBox.GetPreferredSize(size);
            return (new Size(size.Width, size.Height + moreHelpHeight));
            }
        #endregion



        /// <summary>
        /// Dispose of any resources that have been used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            if (disposing && (components != null))
                {
                components.Dispose();
                }
            base.Dispose(disposing);
            }


        #region Designer generated
        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel uiMoreHelp;
        private System.Windows.Forms.TextBox uiTextBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.LinkLabel uiShowGuide;
        private System.Windows.Forms.Timer uiVisiblePoller;
        private System.Windows.Forms.ContextMenuStrip emptyContextMenu;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
            {
            this.components = new System.ComponentModel.Container();
            this.uiMoreHelp = new System.Windows.Forms.LinkLabel();
            this.uiTextBox = new System.Windows.Forms.TextBox();
            this.emptyContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.uiShowGuide = new System.Windows.Forms.LinkLabel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiVisiblePoller = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiMoreHelp
            // 
            this.uiMoreHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uiMoreHelp.AutoSize = true;
            this.uiMoreHelp.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.uiMoreHelp.Location = new System.Drawing.Point(2, 189);
            this.uiMoreHelp.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.uiMoreHelp.Name = "uiMoreHelp";
            this.uiMoreHelp.Size = new System.Drawing.Size(63, 13);
            this.uiMoreHelp.TabIndex = 5;
            this.uiMoreHelp.TabStop = true;
            this.uiMoreHelp.Text = "More help...";
            this.uiMoreHelp.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.uiMoreHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiMoreHelp_LinkClicked);
            // 
            // uiTextBox
            // 
            this.uiTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.uiTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tableLayoutPanel1.SetColumnSpan(this.uiTextBox, 2);
            this.uiTextBox.ContextMenuStrip = this.emptyContextMenu;
            this.uiTextBox.Location = new System.Drawing.Point(2, 2);
            this.uiTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.uiTextBox.Multiline = true;
            this.uiTextBox.Name = "uiTextBox";
            this.uiTextBox.ReadOnly = true;
            this.uiTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.uiTextBox.Size = new System.Drawing.Size(410, 183);
            this.uiTextBox.TabIndex = 4;
            this.uiTextBox.TabStop = false;
            // 
            // emptyContextMenu
            // 
            this.emptyContextMenu.Name = "emptyContextMenu";
            this.emptyContextMenu.Size = new System.Drawing.Size(61, 4);
            // 
            // uiShowGuide
            // 
            this.uiShowGuide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.uiShowGuide.AutoSize = true;
            this.uiShowGuide.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.uiShowGuide.Location = new System.Drawing.Point(347, 189);
            this.uiShowGuide.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.uiShowGuide.Name = "uiShowGuide";
            this.uiShowGuide.Size = new System.Drawing.Size(65, 13);
            this.uiShowGuide.TabIndex = 6;
            this.uiShowGuide.TabStop = true;
            this.uiShowGuide.Text = "Show Guide";
            this.uiShowGuide.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.uiShowGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.uiShowGuide_LinkClicked);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.uiTextBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiShowGuide, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.uiMoreHelp, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(414, 204);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // uiVisiblePoller
            // 
            this.uiVisiblePoller.Tick += new System.EventHandler(this.uiVisiblePoller_Tick);
            // 
            // HelpBoxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "HelpBoxControl";
            this.Size = new System.Drawing.Size(414, 204);
            this.Load += new System.EventHandler(this.HelpBoxControl_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

            }

        #endregion

        #region user-added properties

        [System.ComponentModel.Browsable(true)]
        [NetLoc.LocalizeAttribute]
        public string HelpText
            {
            get
                {
                return helpText;
                }
            set
                {
                helpText = value;
                // Text goes straight to the text box, so a designer-set value replaces the empty
                // text set in the constructor.
                uiTextBox.Text = helpText;
                }
            }



        /// <summary>
        /// Whether the guide shown for the parent form
        /// is allowed to resize that form.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public bool AllowResizeGuidedForm
            {
            get
                {
                return allowResizeGuidedForm;
                }
            set
                {
                allowResizeGuidedForm = value;
                }
            }



        /// <summary>
        /// Setting this property will alter the color of our area,
        /// from the default yellow help-box color to something else.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public Color OverrideBackgroundColor
            {
            get
                {
                return uiTextBox.BackColor;
                }
            set
                {
                uiTextBox.BackColor = value;
                tableLayoutPanel1.BackColor = value;
                uiMoreHelp.BackColor = value;
                uiShowGuide.BackColor = value;
                }
            }



        /// <summary>
        /// If set to a nonempty string, we override the default
        /// picking up of the parent form's name as surrogate for
        /// "what form this help pertains to".  If the string is empty,
        /// we fall back to picking up the parent form's name.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public string OverrideFormName
            {
            get
                {
                return overrideFormName;
                }
            set
                {
                if (overrideFormName == value)
                    {
                    return;
                    }
                overrideFormName = value;
                if (shown)
                    {
                    // The guide for the old name is closed before the check, so a guide for the
                    // new name can open in its place.
                    HideGuide();
                    UpdateShowGuide();
                    }
                }
            }





        /// <summary>
        /// If true, we poll the form's visibility status on a timer;
        /// otherwise, we don't.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(false)]
        public bool PollVisibility
            {
            get
                {
                return pollVisibility;
                }
            set
                {
                pollVisibility = value;
                // Enabling the timer re-runs UpdateShowGuide on every tick, using the default 100
                // ms interval because none is set. This catches visibility changes that raise no
                // event here.
                uiVisiblePoller.Enabled = pollVisibility;
                }
            }


        /// <summary>
        /// The designer doesn't support tags with an array entry;
        /// but you can set a value in the program with this property.
        /// This property overrides the default behaviour of using form:
        /// with the parent form's name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string[] MoreHelpTags
            {
            get
                {
                return moreHelpTags;
                }
            set
                {
                moreHelpTags = value;
                }
            }
        #endregion

        #endregion
        }
    }
