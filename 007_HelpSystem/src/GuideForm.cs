/*
 * Docks a borderless guide window to the right of a guided form and keeps it there as that form
 * moves, resizes or changes visibility. When the guide first shows, it looks up the guide by the
 * guided form's name, turns its wiki text into XML, adds a numbered marker beside each named
 * control the XML lists, renders the XML as HTML, and then moves or shrinks the guided form so
 * both windows fit the screen. Closing unhooks the guided form's events, removes the markers and
 * restores the guided form's bounds if it was shrunk. guideXml must be set in the Shown handler
 * before AddGuideSteps runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;
using NetLoc;
using Utilities;

namespace HelpSystem
{
    /// <summary>
    /// Shows a guide that optionally points to a series of controls on another window
    /// using GuideStepControls
    /// </summary>
    [WMClass("synozo", "SynozoGuideWindow")]
    public class GuideForm : Form
    {
        readonly Form guidedForm;
        readonly string guidedFormName;
        List<GuideStepControl> guideStepControls = new List<GuideStepControl>();
        /// <summary>
        /// Set only by the resize branch of PutGuideAndFormOnScreen, and read on close to decide
        /// whether to restore originalGuidedFormBounds.
        /// </summary>
        bool guidedFormResizedToFitGuide;
        readonly HelpManager helpManager;
        string guideXml;
		/// <summary>
		/// just for Synozo use: the original guided form bounds
		/// </summary>
		private Rectangle originalGuidedFormBounds;
        /// <summary>
        /// just for Synozo use: if true, allow the guided form to be resized if it would open the guide off screen
        /// </summary>
        private bool allowResizeGuidedForm;

        private IContainer components;
        private quavitra.HtmlEditorAdaptorWithoutWsPreWrap uiHtmlEditor;

        private GuideForm()
        {
            InitializeComponent();

            // Localize the interface
            Localizer.Ctrl(this);
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GuideForm"/> class.
        /// </summary>
        public GuideForm(Form guidedForm, string guidedFormName, bool allowResizeGuidedForm)
            : this()
        {
            helpManager = HelpManager.Default;
            this.guidedForm = guidedForm;
            this.guidedFormName = guidedFormName;
            this.allowResizeGuidedForm = allowResizeGuidedForm;
            this.RightToLeft = HelpManager.Default.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
            guidedForm.LocationChanged += guidedForm_LocationChanged;
            guidedForm.SizeChanged += guidedForm_SizeChanged;
            guidedForm.VisibleChanged += guidedForm_VisibleChanged;
            FormClosed += GuideForm_FormClosed;
            // StartPosition is Manual, so this call places the guide beside the guided form before
            // it is first shown.
            ArrangeForm();
        }

        private void AddGuideSteps()
        {
            // The locations of each possible guided control, keyed by name
            var controlMap = new Dictionary<string, Control>();
            // Controls nested inside a UserControl are keyed by a dotted path such as
            // "panel.button", so a guide step's control attribute must use that same path.
            GuideStepControl.GetAllControlsByName(controlMap, guidedForm, "");

            var guideDoc = new XPathDocument(new StringReader(guideXml));
            var navigator = guideDoc.CreateNavigator();
            // Steps whose control name is not found on the guided form are skipped without error,
            // and markers are created in document order.
            foreach (XPathNavigator guideStep in navigator.Select("//guidestep"))
            {
                string controlName = guideStep.GetAttribute("control", "");
                string label = guideStep.GetAttribute("label", "");
                if (controlMap.ContainsKey(controlName))
                {
                    var guideStepControl = new GuideStepControl(guidedForm, controlMap[controlName], label);
                    guideStepControls.Add(guideStepControl);
                    guideStepControl.Attach();
                }
            }
        }

        private void RemoveGuideSteps()
        {
            foreach (GuideStepControl control in guideStepControls)
            {
                control.Detach();
            }
            // A fresh list is assigned so a later AddGuideSteps starts with no markers.
            guideStepControls = new List<GuideStepControl>();
        }

        /// <summary>
        /// Makes the window not steal the focus when showing
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Handles the FormClosed event of the GuideForm control.
        /// </summary>
        private void GuideForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            guidedForm.LocationChanged -= guidedForm_LocationChanged;
            guidedForm.SizeChanged -= guidedForm_SizeChanged;
            guidedForm.VisibleChanged -= guidedForm_VisibleChanged;
            RemoveGuideSteps();
            // Only a size change made by PutGuideAndFormOnScreen is undone; a plain sideways shift
            // is left in place.
            if (guidedFormResizedToFitGuide)
            {
                guidedForm.Bounds = originalGuidedFormBounds;
            }
        }

        private void guidedForm_VisibleChanged(object sender, EventArgs e)
        {
            // Skips mirroring the guided form's visibility while this form is being disposed.
            if (!Disposing)
            {
                Visible = guidedForm.Visible;
            }
        }

        private void guidedForm_SizeChanged(object sender, EventArgs e)
        {
            ArrangeForm();
            // A size change can lay out the guided controls again, so each marker recomputes its
            // position; a plain move needs no marker update.
            foreach (GuideStepControl control in guideStepControls)
            {
                control.UpdatePosition();
            }
        }

        private void guidedForm_LocationChanged(object sender, EventArgs e)
        {
            ArrangeForm();
        }

        private void ArrangeForm()
        {
            // For example, a guided form at (100, 50) that is 400 wide puts the guide at (500,
            // 50), with the same height as the guided form.
            Location = new Point(guidedForm.Location.X + guidedForm.Width, guidedForm.Location.Y);
            Height = guidedForm.Height;
        }

		private void uiHtmlEditor_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			// Every navigation inside the guide is cancelled. Only "link:" targets open a help
			// browser owned by the guided form.
			e.Cancel = true;
			if (e.Target.StartsWith("link:"))
			{
				// For "link:abc/key", Substring(5) gives "abc/key", and the second part after the
				// split is "key".
				var linkKey = e.Target.Substring(5).Split('/')[1];
				var linkedHelpItem = helpManager.FindHelpItemByLink(linkKey, helpManager.Language, true);

				var browserForm = new HelpBrowserForm(linkedHelpItem.Id, "", guidedForm, guidedForm.Name, new string[0]);
				browserForm.Show(guidedForm);
			}
			// Runs for every target, including the "link:" targets handled above.
			helpManager.HandleBrowserNavigate(uiHtmlEditor, e);
		}

        private void PutGuideAndFormOnScreen()
        {
            // Saved on each show so closing can restore the size the form had before the guide
            // opened.
            originalGuidedFormBounds = guidedForm.Bounds;
            var guidedFormBounds = new Rectangle(originalGuidedFormBounds.Location, originalGuidedFormBounds.Size);
            Rectangle desktopBounds = Screen.GetWorkingArea(guidedFormBounds);
            // first, if both windows wouldn't fit side-by-side (Synozo only)
            if (guidedFormBounds.Width + Width > desktopBounds.Width)
            {
                if (allowResizeGuidedForm)
                {
                    bool oldAutoSize = guidedForm.AutoSize;
                    if (oldAutoSize)
                    {
                        guidedForm.AutoSize = false;
                    }
                    // resize the guided form (down to its minimum size, if necessary)
                    guidedFormBounds.Width = Math.Max(100, Math.Max(desktopBounds.Width - Width, guidedForm.MinimumSize.Width));
                    // if the guide still won't fit, show it at least partially offscreen
                    if (guidedFormBounds.Width + Width > desktopBounds.Width)
                    {
                        // Example: with a 1280 work area, a 264 guide and a minimum width of 1100,
                        // the guided form gets max(100, max(1016, 1100)) = 1100, so the guide
                        // shrinks to max(180, 100) = 180.
                        Width = Math.Max(desktopBounds.Width - guidedFormBounds.Width, 100);
                    }

                    guidedFormBounds.X = desktopBounds.Left;
                    guidedForm.Bounds = guidedFormBounds;
                    // Only a change of size counts, so moving the form to the left edge alone does
                    // not trigger a restore.
                    guidedFormResizedToFitGuide = guidedForm.Size != originalGuidedFormBounds.Size;
                    if (oldAutoSize)
                    {
                        new DialogResizeStopper(guidedForm);
                    }
                }
            }
            // otherwise, just shift the guided form if needed
            else if (guidedFormBounds.Right + Width > desktopBounds.Right)
            {
                // move the guided form to the left if the guide would go off the screen
                guidedFormBounds.X += desktopBounds.Right - Width - guidedFormBounds.Right;
                // Example: with a work-area right edge of 1280, a guide 264 wide and a guided form
                // ending at 1200, X changes by 1280 - 264 - 1200 = -184.
                guidedForm.Bounds = guidedFormBounds;
            }
        }
        
        private void GuideForm_Shown(object sender, EventArgs e)
        {
            Trace.WriteLine("GuideForm_Shown called");
            // The guide content is loaded on Shown rather than in the constructor, and the window
            // fitting runs last, once the guide's final Width is in place.
            var guideItem = helpManager.FindGuide(guidedFormName);
            guideXml = helpManager.WikiToAnswerXml(guideItem.Answer);

            AddGuideSteps();

            string guideHtml = helpManager.HelpXmlToBrowserHtml(guideXml, "", false);
            uiHtmlEditor.LoadDocument(guideHtml);
            PutGuideAndFormOnScreen();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.uiHtmlEditor = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
            this.SuspendLayout();
            // 
            // uiHtmlEditor
            // 
            this.uiHtmlEditor.DefaultComposeSettings.BackColor = System.Drawing.Color.White;
            this.uiHtmlEditor.DefaultComposeSettings.DefaultFont = new System.Drawing.Font("Arial", 10F);
            this.uiHtmlEditor.DefaultComposeSettings.Enabled = false;
            this.uiHtmlEditor.DefaultComposeSettings.ForeColor = System.Drawing.Color.Black;
            this.uiHtmlEditor.DefaultPreamble = quavitra.EncodingType.UTF8;
            this.uiHtmlEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiHtmlEditor.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
            this.uiHtmlEditor.IsActivationEnabled = false;
            this.uiHtmlEditor.Location = new System.Drawing.Point(0, 0);
            this.uiHtmlEditor.Margin = new System.Windows.Forms.Padding(2);
            this.uiHtmlEditor.Name = "uiHtmlEditor";
            this.uiHtmlEditor.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.uiHtmlEditor.SelectionBackColor = System.Drawing.Color.Empty;
            this.uiHtmlEditor.SelectionBullets = false;
            this.uiHtmlEditor.SelectionFont = null;
            this.uiHtmlEditor.SelectionForeColor = System.Drawing.Color.Empty;
            this.uiHtmlEditor.SelectionNumbering = false;
            this.uiHtmlEditor.Size = new System.Drawing.Size(264, 277);
            this.uiHtmlEditor.TabIndex = 0;
            this.uiHtmlEditor.Text = "uiHtmlEditor";
            this.uiHtmlEditor.BeforeNavigate += new quavitra.BeforeNavigateEventHandler(this.uiHtmlEditor_BeforeNavigate);
            // 
            // GuideForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 277);
            this.Controls.Add(this.uiHtmlEditor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "GuideForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Guide";
            this.Shown += new System.EventHandler(this.GuideForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
