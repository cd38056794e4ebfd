using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Logos4Lib;

namespace LogosResources {
    [Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class SelectResources : System.Windows.Forms.Form {
        // Constants specifying the list of languages.
        private const int STANDARD = 0;
        private const int HEBREW = 1;
        private const int GREEK = 2;
        private const int SYRIAC = 3;
        // Constants specifying the list of source type
        private const int FAVORITES = 1;
        private const int ALL = 2;
        // Holds the selected language
        private short fLanguage;

        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel2;
        private System.Windows.Forms.TabControl withEventsField_TabControl1;
        internal System.Windows.Forms.TabPage TabPage1;
        internal System.Windows.Forms.SplitContainer SplitContainer3;
        private System.Windows.Forms.ListBox withEventsField_lstSelectedTypes;
        private System.Windows.Forms.ListBox withEventsField_lstSelectedResources;
        internal System.Windows.Forms.TabPage TabPage2;

        internal System.Windows.Forms.SplitContainer SplitContainer2;
        private System.Windows.Forms.ListBox withEventsField_lstTypes;
        private System.Windows.Forms.ListBox withEventsField_lstResources;
        internal System.Windows.Forms.Timer Timer1;
        internal System.Windows.Forms.TableLayoutPanel TableLayoutPanel3;
        private System.Windows.Forms.TextBox withEventsField_txtString;
        private System.Windows.Forms.Button withEventsField_buttonGo;
        internal System.Windows.Forms.ToolStrip ToolStrip1;
        private System.Windows.Forms.ToolStripButton withEventsField_buttonHebrew;
        private System.Windows.Forms.ToolStripButton withEventsField_buttonGreek;
        private System.Windows.Forms.ToolStripButton withEventsField_buttonSyriac;
        private System.Windows.Forms.Button withEventsField_buttonLaunch;
        internal System.Windows.Forms.ToolTip ToolTip;
        internal System.Windows.Forms.StatusStrip StatusStrip;
        internal System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.Button withEventsField_buttonClose;
        internal System.Windows.Forms.ListBox lstShadowText;
        internal System.Windows.Forms.GroupBox GroupBox1;
        private System.Windows.Forms.Button withEventsField_buttonAssign;
        internal System.Windows.Forms.ComboBox cmbText;
        private System.Windows.Forms.Button withEventsField_buttonClear;
        internal HelpSystem.HelpBoxControl HelpBoxControl1;

        private void GoLogos(short tMode, string tString)
        {
            LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
            if ((vLogosLauncher.Application != null))
            {
                // List Box for Types and Resources
                System.Windows.Forms.ListBox.SelectedObjectCollection vResources = null;
                // List for Types and Resources
                List<string> vList = new List<string>();
                // Stores the active resource type
                string vType = "";
                int vPos;
                string vTemp;
                switch (tMode)
                {
                    case 1:
                        // Favorite Resources Tab
                        vResources = lstSelectedResources.SelectedItems;
                        vList = LogosModule.gSelectedResources;
                        vType = (string)lstSelectedTypes.SelectedItem;
                        break;
                    case 2:
                        // All Resources Tab
                        vResources = lstResources.SelectedItems;
                        vList = LogosModule.gResources;
                        vType = (string)lstTypes.SelectedItem;
                        break;
                }
                List<string>.Enumerator vEnumerator;
                string vScratch;
                string vch;
                string vLanguageISO = "el";
                Logos4Lib.LogosNavigationRequest vLogosNavigationRequest;
                Logos4Lib.LogosDataTypeReference vReference;
                vEnumerator = vList.GetEnumerator();
                while (vEnumerator.MoveNext())
                {
                    vTemp = vEnumerator.Current;
                    vScratch = vTemp;
                    if (tMode == 1)
                    {
                        vPos = vScratch.IndexOf("$");
                        // Strip Tightle prefix from ResourceId
                        vScratch = vScratch.Substring((vPos + 1));
                    }
                    vPos = vScratch.IndexOf("|");
                    if (vResources.IndexOf(vScratch.Substring(0, vPos)) > -1)
                    {
                        vch = vScratch.Substring((vPos + 1));
                        vLogosNavigationRequest = vLogosLauncher.Application.CreateNavigationRequest();
                        switch (fLanguage)
                        {
                            case LogosResources.SelectResources.STANDARD:
                                vLanguageISO = "en";
                                break;
                            case LogosResources.SelectResources.HEBREW:
                                vLanguageISO = "he";
                                break;
                            case LogosResources.SelectResources.GREEK:
                                vLanguageISO = "el";
                                break;
                            case LogosResources.SelectResources.SYRIAC:
                                vLanguageISO = "sy";
                                break;
                        }
                        switch (vType)
                        {
                            case "Bible":
                            case "Bible Commentary":
                                // Reference required for Bible books
                                vReference = ((Logos4Lib.LogosDataTypeReference)(vLogosLauncher.Application.DataTypes.GetDataType("Bible").ParseReference(tString)));
                                vLogosNavigationRequest.ResourceId = vch;
								vLogosNavigationRequest.reference = vReference;
                                vLogosLauncher.Application.Navigate(vLogosNavigationRequest);
                                break;
                            default:
                                vLogosNavigationRequest.ResourceId = vch;
                                vLogosNavigationRequest.HeadwordLanguage = vLanguageISO;
                                vLogosNavigationRequest.Headword = tString;
                                vLogosLauncher.Application.Navigate(vLogosNavigationRequest);
                                break;
                        }
                    }
                }
            }
        }

        private void buttonHebrew_Click(object sender, System.EventArgs e)
        {
            if ((buttonHebrew.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                // Revoke selection
                buttonHebrew.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            else
            {
                buttonHebrew.CheckState = System.Windows.Forms.CheckState.Checked;
                buttonGreek.CheckState = System.Windows.Forms.CheckState.Unchecked;
                buttonSyriac.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            // Set font and keyboard correspondingly
            this.SetLanguage();
            // Clear the input window and set focus on it
            this.txtString.Text = "";
            this.txtString.Focus();
        }

        private void buttonGreek_Click(object sender, System.EventArgs e)
        {
            if ((this.buttonGreek.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                // Revoke selection
                buttonGreek.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            else
            {
                buttonGreek.CheckState = System.Windows.Forms.CheckState.Checked;
                buttonHebrew.CheckState = System.Windows.Forms.CheckState.Unchecked;
                buttonSyriac.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            // Set font and keyboard correspondingly
            this.SetLanguage();
            // Clear the input window and set focus on it
            this.txtString.Text = "";
            this.txtString.Focus();
        }

        private void buttonSyriac_Click(object sender, System.EventArgs e)
        {
            if ((buttonSyriac.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                // Revoke selection
                this.buttonSyriac.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            else
            {
                buttonSyriac.CheckState = System.Windows.Forms.CheckState.Checked;
                buttonHebrew.CheckState = System.Windows.Forms.CheckState.Unchecked;
                buttonGreek.CheckState = System.Windows.Forms.CheckState.Unchecked;
            }
            // Set font and keyboard correspondingly
            this.SetLanguage();
            // Clear the input window and set focus on it
            this.txtString.Text = "";
            this.txtString.Focus();
        }

        private void txtString_GotFocus(object sender, System.EventArgs e)
        {
            // When window for text input gets focus, set the input language accordingly
            AutoCorrectModule.gInputLanguage = 0;
            switch (fLanguage)
            {
                case HEBREW:
                    if (AutoCorrectModule.gAutoCorrectHEB)
                    {
                        AutoCorrectModule.gInputLanguage = HEBREW;
                    }
                    break;
                case GREEK:
                    if (AutoCorrectModule.gAutoCorrectGRK)
                    {
                        AutoCorrectModule.gInputLanguage = GREEK;
                    }
                    break;
                case SYRIAC:
                    if (AutoCorrectModule.gAutoCorrectSYR)
                    {
                        AutoCorrectModule.gInputLanguage = SYRIAC;
                    }
                    break;
            }
        }

        private void txtString_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if ((AutoCorrectModule.gInputLanguage != 0))
            {
                string vScratch;
                string vRight;
                string vLeft = string.Empty;
                int i = Strings.AscW(e.KeyChar);
                switch (i)
                {
                    case 8:
                        break;

                    default:
                        if ((string.IsNullOrEmpty(this.txtString.SelectedText) == false))
                        {
                            this.txtString.SelectedText = "";
                        }
                        // Insert String and cursor position
                        if ((this.txtString.Text.Length != this.txtString.SelectionStart))
                        {
                            vRight = this.txtString.Text.Substring(0, this.txtString.SelectionStart);
                            vLeft = this.txtString.Text.Substring(this.txtString.SelectionStart);
                        }
                        else
                        {
                            vRight = this.txtString.Text.Substring(0, this.txtString.SelectionStart);
                        }
                        // Process input and get cursor position
                        vScratch = AutoCorrectModule.ProcessKey(vRight, e.KeyChar);
                        this.txtString.Text = (vScratch + vLeft);
                        this.txtString.SelectionStart = vScratch.Length;
                        // Processing input separately seems to stop a click on another field.
                        e.Handled = true;
                        // Do not process input any further
                        break;
                }
            }
        }

        private void txtString_LostFocus(object sender, System.EventArgs e)
        {
            // Before losing focus, set input language back to standard
            AutoCorrectModule.gInputLanguage = 0;
        }

        private void SetLanguage()
        {
            // Set global variable for language according to buttons
            if ((buttonHebrew.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                fLanguage = HEBREW;
            }
            else if ((buttonGreek.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                fLanguage = GREEK;
            }
            else if ((buttonSyriac.CheckState == System.Windows.Forms.CheckState.Checked))
            {
                fLanguage = SYRIAC;
            }
            else
            {
                fLanguage = STANDARD;
            }
            // Set the font and the keyboard language according to the selected language
            AutoCorrectModule.gInputLanguage = 0;
            switch (fLanguage)
            {
                case STANDARD:
                    this.txtString.Font = new System.Drawing.Font("Arial", 10);
                    this.txtString.RightToLeft = System.Windows.Forms.RightToLeft.No;
                    AutoCorrectModule.gInputLanguage = 0;
                    break;
                case HEBREW:
                    this.txtString.Font = new System.Drawing.Font("SBL Hebrew", 16);
                    this.txtString.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    if (AutoCorrectModule.gAutoCorrectHEB)
                    {
                        AutoCorrectModule.gInputLanguage = HEBREW;
                    }
                    break;
                case GREEK:
                    this.txtString.Font = new System.Drawing.Font("Galatia SOLTATRO", 12);
                    this.txtString.RightToLeft = System.Windows.Forms.RightToLeft.No;
                    if (AutoCorrectModule.gAutoCorrectGRK)
                    {
                        AutoCorrectModule.gInputLanguage = GREEK;
                    }
                    break;
                case SYRIAC:
                    this.txtString.Font = new System.Drawing.Font("Estrangelo Edessa", 16);
                    this.txtString.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    if (AutoCorrectModule.gAutoCorrectSYR)
                    {
                        AutoCorrectModule.gInputLanguage = SYRIAC;
                    }
                    break;
            }
        }

        private void lstSelectedTypes_DoubleClick(object sender, System.EventArgs e)
        {
            if (this.lstSelectedTypes.SelectedItem != null)
            {
                string vchTemp = this.lstSelectedTypes.SelectedItem.ToString();
                RemoveSelectedType(vchTemp);
                this.lstSelectedTypes.Items.RemoveAt(this.lstSelectedTypes.SelectedIndex);
            }
        }

        private void lstSelectedResources_DoubleClick(object sender, System.EventArgs e)
        {
            if (this.lstSelectedResources.SelectedItem != null)
            {
                RemoveSelectedResource(this.lstSelectedResources.SelectedItem.ToString());
                this.lstSelectedResources.Items.RemoveAt(this.lstSelectedResources.SelectedIndex);
            }
        }

        private void lstSelectedTypes_MouseEnter(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = NetLoc.Localizer.Str("Double click on a type to remove it from the list of favorites");
        }

        private void lstSelectedTypes_MouseLeave(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = "";
        }

        private void lstSelectedTypes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Get selected type
            string vchType = (string)this.lstSelectedTypes.SelectedItem;
            // Clear the list box for selected resources
            this.lstSelectedResources.Items.Clear();
            if ((LogosModule.gSelectedResources.Count <= 0))
            {
                return;
            }
            int vPos;
            string vTemp;
            string vScratch;
            int vPos2;
            foreach (string tempLoopVar_vTemp in LogosModule.gSelectedResources)
            {
                vTemp = tempLoopVar_vTemp;
                // The resource id contains the type in front of it, so the concatenation has to be removed
                vScratch = vTemp;
                vPos = vScratch.IndexOf("|");
                // First part is the type
                if ((vScratch.Substring(0, vPos) == vchType))
                {
                    // Strip TightleID in front of '$'
                    vPos2 = vScratch.IndexOf("$");
                    vScratch = vScratch.Substring((vPos2 + 1));
                    // There is a description between the start of the resource id and '|'
                    vPos2 = vScratch.IndexOf("|");
                    // Cut the description to get the actual resource id which gets an alias in the item data part
                    this.lstSelectedResources.Items.Add(vScratch.Substring(0, vPos2));
                }
            }
        }
        public void RemoveSelectedResource(string tSelectedItem)
        {
            if (LogosModule.gSelectedResources == null)
            {
                return;
            }
            if ((LogosModule.gSelectedResources.Count <= 0))
            {
                return;
            }
            string vScratch;
            short idx = 0;
            for (idx = 0; idx <= (LogosModule.gSelectedResources.Count - 1); idx++)
            {
                vScratch = LogosModule.gSelectedResources[idx];
                // Strip TightleID in front of '$'
                int vPos2 = vScratch.IndexOf("$");
                vScratch = vScratch.Substring((vPos2 + 1));
                // There is a description between the start of the resource id and '|'
                vPos2 = vScratch.IndexOf("|");
                // Cut the description to get the actual resource id
                vScratch = vScratch.Substring(0, vPos2);
                if ((vScratch == tSelectedItem))
                {
                    LogosModule.gSelectedResources.RemoveAt(idx);
                    break;
                }
            }
        }

        public void RemoveSelectedType(string tSelectedItem)
        {
            if (LogosModule.gSelectedTypes == null)
            {
                return;
            }
            if ((LogosModule.gSelectedTypes.Count <= 0))
            {
                return;
            }
            string vScratch;
            short idx = 0;
            for (idx = 0; idx <= (LogosModule.gSelectedTypes.Count - 1); idx++)
            {
                vScratch = LogosModule.gSelectedTypes[idx];
                // There is a description after the type until '|'
                int vPos2 = vScratch.IndexOf("|");
                // Cut the description to get the actual resource type
                vScratch = vScratch.Substring(0, vPos2);
                if ((vScratch == tSelectedItem))
                {
                    LogosModule.gSelectedTypes.RemoveAt(idx);
                    // Remove all selected resources, too, because these belong to the resource type that just got removed
                    short idx2 = 0;
                    for (idx2 = 0; (idx2 <= (this.lstSelectedResources.Items.Count - 1)); idx2++)
                    {
                        vScratch = (string)this.lstSelectedResources.Items[idx2];
                        this.RemoveSelectedResource(vScratch);
                    }
                    break;
                }
            }
        }

        private void lstTypes_DoubleClick(object sender, System.EventArgs e)
        {
            LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
            if ((vLogosLauncher.Application != null))
            {
                // Selected type
                string vchTemp = (string)this.lstTypes.SelectedItem;
                int vPos = 0;
                string vec;
                string vScratch;
                List<string>.Enumerator vEnumerator = LogosModule.gTypes.GetEnumerator();
                while (vEnumerator.MoveNext())
                {
                    vec = vEnumerator.Current;
                    // There is an aditional label inside the string that does not belong to the value
                    vScratch = vec;
                    vPos = vScratch.IndexOf("|");
                    if ((vScratch.Substring(0, vPos) == vchTemp))
                    {
                        // It is in the list already, stop here
                        if ((LogosModule.gSelectedTypes.IndexOf(vScratch) != -1))
                        {
                            break;
                        }
                        LogosModule.gSelectedTypes.Add(vScratch);
                        this.lstSelectedTypes.Items.Add(vchTemp);
                        this.lstSelectedTypes.SelectedItem = vchTemp;
                        break;
                    }
                }
            }
            else
            {
                Interaction.MsgBox(NetLoc.Localizer.Str("Start Logos 4 first!"), Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void lstTypes_MouseHover(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = NetLoc.Localizer.Str("Double click on a type to copy it to the list of favorites");
        }

        private void lstTypes_MouseLeave(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = "";
        }

        private void lstTypes_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
            Logos4Lib.LogosResourceInfoCollection vCollection = null;
            if ((vLogosLauncher.Application != null))
            {
                // Selected type
                string vchTemp = (string)this.lstTypes.SelectedItem;
                int vPos;
                string vec;
                string vScratch;
                // Get resources for given type and initialize ListBox for resources with thatset
                foreach (string tempLoopVar_vec in LogosModule.gTypes)
                {
                    vec = tempLoopVar_vec;
                    vScratch = vec;
                    // There is an aditional label inside the string that does not belong to the value
                    vPos = vScratch.IndexOf("|");
                    if ((vScratch.Substring(0, vPos) == vchTemp))
                    {
                        vCollection = vLogosLauncher.Application.Library.GetResourcesByResourceType(vScratch.Substring((vPos + 1)));
                        break;
                    }
                }
                // Initialize lists for resources
                LogosModule.gResources = new System.Collections.Generic.List<string>();
                this.lstResources.Items.Clear();
                Logos4Lib.LogosResourceInfo vItem;
                // Iterate through the collection
                foreach (LogosResourceInfo tempLoopVar_vItem in vCollection)
                {
                    vItem = tempLoopVar_vItem;
                    // Build the string containing the Logos resource Title '|' the Logos-Resource-Identifier
                    LogosModule.gResources.Add(vItem.Title + "|" + vItem.ResourceId);
                    // Build the string containing the data fields of the list item
                    this.lstResources.Items.Add(vItem.Title);
                }
            }
            else
            {
                Interaction.MsgBox(NetLoc.Localizer.Str("Start Logos 4 first!"), Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void buttonLaunch_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Launch Logos 4, if it is not running already
                LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
                if ((vLogosLauncher.Application == null))
                {
                    vLogosLauncher.LaunchApplication(string.Empty);
                }
                else
                {
                    Interaction.MsgBox(NetLoc.Localizer.Str("Logos 4 is already running!"), Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
                }
            }
            catch (Exception)
            {
                Interaction.MsgBox(NetLoc.Localizer.Str("Unable to launch Logos 4!"), Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void lstResources_DoubleClick(object sender, System.EventArgs e)
        {
            LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
            if ((vLogosLauncher.Application != null))
            {
                string vchTemp = (string)this.lstTypes.SelectedItem;
                int vPos = 0;
                string vScratch2 = "";
                string vec;
                string vScratch;
                foreach (string tempLoopVar_vec in LogosModule.gTypes)
                {
                    vec = tempLoopVar_vec;
                    // There is an aditional label inside the string that does not belong to the value
                    vScratch = vec;
                    vPos = vScratch.IndexOf("|");
                    if ((vScratch.Substring(0, vPos) == vchTemp))
                    {
                        vScratch2 = vScratch;
                        // Check if the type was selected yet
                        if ((LogosModule.gSelectedTypes.IndexOf(vScratch) == -1))
                        {
                            // It was not in the list of selected types yet, so add it
                            LogosModule.gSelectedTypes.Add(vScratch);
                            lstSelectedTypes.Items.Add(vchTemp);
                        }
                        this.lstSelectedTypes.SelectedItem = vchTemp;
                        break;
                    }
                }
                vchTemp = (string)this.lstResources.SelectedItem;
                foreach (string tempLoopVar_vec in LogosModule.gResources)
                {
                    vec = tempLoopVar_vec;
                    // There is an aditional label inside the string that does not belong to the value
                    vScratch = vec;
                    vPos = vScratch.IndexOf("|");
                    if ((vScratch.Substring(0, vPos) == vchTemp))
                    {
                        // Make a string from type and identifier, so it can be added to the second list
                        string vScratch3 = vScratch2 + "$" + vScratch;
                        if ((LogosModule.gSelectedResources.IndexOf(vScratch3) != -1))
                        {
                            break;
                        }
                        LogosModule.gSelectedResources.Add(vScratch3);
                        this.lstSelectedResources.Items.Add(vchTemp);
                        this.lstSelectedResources.SelectedItem = vchTemp;
                        break;
                    }
                }
            }
            else
            {
                Interaction.MsgBox(NetLoc.Localizer.Str("Start Logos 4 first!"), Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void selectresources_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            LogosModule.SaveData();
        }

        private void buttonGo_Click(object sender, System.EventArgs e)
        {
            LogosLauncher vLogosLauncher = new Logos4Lib.LogosLauncher();
            string tString = this.txtString.Text;
            tString = tString.Trim();
            if (String.IsNullOrEmpty(tString))
            {
                string vch = NetLoc.Localizer.Str("Provide a scripture reference or search string to look up first!");
                Interaction.MsgBox(vch, Microsoft.VisualBasic.MsgBoxStyle.Exclamation, LogosModule.gApplication);
                return;
            }
            if ((vLogosLauncher.Application != null))
            {
                string vch = NetLoc.Localizer.Str("No resources selected!");
                switch (this.TabControl1.SelectedTab.Name)
                {
                    case "TabPage1":
                        if ((this.lstSelectedResources.SelectedItems.Count > 0))
                        {
                            this.GoLogos(1, tString);
                        }
                        else
                        {
                            Microsoft.VisualBasic.Interaction.MsgBox(vch, MsgBoxStyle.Exclamation, LogosModule.gApplication);
                        }
                        break;
                    case "TabPage2":
                        if ((this.lstResources.SelectedItems.Count > 0))
                        {
                            this.GoLogos(2, tString);
                        }
                        else
                        {
                            Microsoft.VisualBasic.Interaction.MsgBox(vch, MsgBoxStyle.Exclamation, LogosModule.gApplication);
                        }
                        break;
                }
            }
            else
            {
                Microsoft.VisualBasic.Interaction.MsgBox(NetLoc.Localizer.Str("Start Logos 4 first!"), MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        public SelectResources()
        {
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(selectresources_FormClosing);

            // This call is required by the Windows Form Designer
            InitializeComponent();

            // Add any initialization after the InitializeComponent() call.
            NetLoc.Localizer.Ctrl(this);
            this.Text = NetLoc.Localizer.Str("Access to Logos Resources");
            // Make button and combobox invisible by default
            this.buttonAssign.Visible = false;
            this.cmbText.Visible = false;
            AutoCorrectModule.gAutoCorrectHEB = false;
            AutoCorrectModule.gAutoCorrectGRK = false;
            AutoCorrectModule.gAutoCorrectSYR = false;
            // Create popup menu for sourcelanguage window
            if ((LogosModule.gSourceTextList != null))
            {
                if ((LogosModule.gSourceTextList.Count > 0))
                {
                    this.buttonAssign.Visible = true;
                    this.cmbText.Visible = true;
                    if ((LogosModule.gSourceTextList.IndexOf("HEB") > -1))
                    {
                        this.cmbText.Items.Add(NetLoc.Localizer.Str("Hebrew OT"));
                        // Placeholder for shadow text field
                        this.lstShadowText.Items.Add("HEB");
                        if ((AutoCorrectModule.LoadAutoCorrect("HEB") == true))
                        {
                            AutoCorrectModule.gAutoCorrectHEB = true;
                        }
                    }
                    if ((LogosModule.gSourceTextList.IndexOf("ARM") > -1))
                    {
                        this.cmbText.Items.Add(NetLoc.Localizer.Str("Aramaic OT"));
                        this.lstShadowText.Items.Add("ARM");
                        // Load autocorrect for Hebrew, because it is the same
                        if ((AutoCorrectModule.LoadAutoCorrect("HEB") == true))
                        {
                            AutoCorrectModule.gAutoCorrectHEB = true;
                        }
                    }
                    if ((LogosModule.gSourceTextList.IndexOf("GRK") > -1))
                    {
                        this.cmbText.Items.Add(NetLoc.Localizer.Str("Greek NT"));
                        this.lstShadowText.Items.Add("GRK");
                        if ((AutoCorrectModule.LoadAutoCorrect("GRK") == true))
                        {
                            AutoCorrectModule.gAutoCorrectGRK = true;
                        }
                    }
                    if ((LogosModule.gSourceTextList.IndexOf("LXX") > -1))
                    {
                        this.cmbText.Items.Add(NetLoc.Localizer.Str("Septuagint"));
                        this.lstShadowText.Items.Add("LXX");
                        // Load autocorrect for Greek, because it is the same
                        if ((AutoCorrectModule.LoadAutoCorrect("GRK") == true))
                        {
                            AutoCorrectModule.gAutoCorrectGRK = true;
                        }
                    }
                    if ((LogosModule.gSourceTextList.IndexOf("SYR") > -1))
                    {
                        this.cmbText.Items.Add(NetLoc.Localizer.Str("Peshitta"));
                        this.lstShadowText.Items.Add("SYR");
                        // Load autocorrect for Syriac
                        if ((AutoCorrectModule.LoadAutoCorrect("SYR") == true))
                        {
                            AutoCorrectModule.gAutoCorrectSYR = true;
                        }
                    }
                    this.cmbText.Items.Add(NetLoc.Localizer.Str("Other"));
                    this.lstShadowText.Items.Add("OTH");
                    if ((this.cmbText.Items.Count > 0))
                    {
                        this.cmbText.SelectedIndex = 0;
                    }
                }
            }
            // Write help text in help text box
            string vMessage = "This tool gives access to all resources that are available in Logos 4 and allows the user to create a list of favorites.";
            vMessage = vMessage + "\r\nIn addition, the user can specify words to be looked up in selected resources.";
            vMessage = vMessage + "\r\nFurthermore, select resources can be assigned to the popup menu of the Source Language window.";
            this.HelpBoxControl1.HelpText = vMessage;
            // Set Tooltips for TOOL control
            this.buttonHebrew.ToolTipText = NetLoc.Localizer.Str("Select Hebrew font and keyboard");
            this.buttonGreek.ToolTipText = NetLoc.Localizer.Str("Select Greek font and keyboard");
            this.buttonSyriac.ToolTipText = NetLoc.Localizer.Str("Select Syriac font and keyboard");
            // Set Tooltips for standard controls
            this.ToolTip.SetToolTip(this.buttonGo, NetLoc.Localizer.Str("Search Logos 4"));
            this.ToolTip.SetToolTip(this.buttonLaunch, NetLoc.Localizer.Str("Launch Logos 4"));
            this.ToolTip.SetToolTip(this.cmbText, NetLoc.Localizer.Str("Select one of the available Source Language texts"));
            this.ToolTip.SetToolTip(this.buttonAssign, NetLoc.Localizer.Str("Assign selected resources to one of the Source Language texts"));
            this.ToolTip.SetToolTip(this.buttonClose, NetLoc.Localizer.Str("Close window"));
            this.ToolTip.SetToolTip(this.lstTypes, NetLoc.Localizer.Str("All available resource types"));
            this.ToolTip.SetToolTip(this.lstSelectedTypes, NetLoc.Localizer.Str("All favorite resource types"));
            this.ToolTip.SetToolTip(this.lstResources, NetLoc.Localizer.Str("All available resources for the type that has been selected"));
            this.ToolTip.SetToolTip(this.lstSelectedResources, NetLoc.Localizer.Str("All favorite resources for the type that has been selected"));
        }

        private void lstResources_MouseEnter(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = NetLoc.Localizer.Str("Double click on a resource to copy it to the list of favorites");
        }

        private void lstSelectedResources_MouseEnter(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = NetLoc.Localizer.Str("Double click on a resource to remove it from the list of favorites");
        }

        private void lstResources_MouseLeave(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = "";
        }

        private void lstSelectedResources_MouseLeave(object sender, System.EventArgs e)
        {
            this.lblStatus.Text = "";
        }

        private void ClearMenu(string tText)
        {
            switch (tText)
            {
                case "ARM":
                    LogosModule.gResourcesARM = new System.Collections.Generic.List<string>();
                    break;
                case "HEB":
                    LogosModule.gResourcesHEB = new System.Collections.Generic.List<string>();
                    break;
                case "GRK":
                    LogosModule.gResourcesGRK = new System.Collections.Generic.List<string>();
                    break;
                case "LXX":
                    LogosModule.gResourcesLXX = new System.Collections.Generic.List<string>();
                    break;
                case "SYR":
                    LogosModule.gResourcesSYR = new System.Collections.Generic.List<string>();
                    break;
                case "OTH":
                    LogosModule.gResourcesOTH = new System.Collections.Generic.List<string>();
                    break;
            }
        }

        private void AddResourceToMenu(string tText)
        {
            string vMessage = NetLoc.Localizer.Str("No resources selected!");
            switch (tText)
            {
                case "ARM":
                    LogosModule.gResourcesARM = new System.Collections.Generic.List<string>();
                    break;
                case "HEB":
                    LogosModule.gResourcesHEB = new System.Collections.Generic.List<string>();
                    break;
                case "GRK":
                    LogosModule.gResourcesGRK = new System.Collections.Generic.List<string>();
                    break;
                case "LXX":
                    LogosModule.gResourcesLXX = new System.Collections.Generic.List<string>();
                    break;
                case "SYR":
                    LogosModule.gResourcesSYR = new System.Collections.Generic.List<string>();
                    break;
                case "OTH":
                    LogosModule.gResourcesOTH = new System.Collections.Generic.List<string>();
                    break;
            }
            short vCount = 0;
            // Check if there are any selected items
            if (this.lstSelectedResources.SelectedItems.Count > 0)
            {
                string vItem;
                int vPos;
                string vTemp;
                string vScratch;
                foreach (string tempLoopVar_vItem in this.lstSelectedResources.SelectedItems)
                {
                    vItem = tempLoopVar_vItem;
                    vPos = 0;
                    foreach (string tempLoopVar_vTemp in LogosModule.gSelectedResources)
                    {
                        vTemp = tempLoopVar_vTemp;
                        vPos = vTemp.IndexOf("$");
                        vScratch = vTemp.Substring((vPos + 1));
                        // Search for item
                        // The description of the alias not involved, just just the id
                        if ((vScratch.IndexOf((vItem + "|")) > -1))
                        {
                            vCount = (short)(vCount + 1);
                            switch (tText)
                            {
                                case "ARM":
                                    if ((LogosModule.gResourcesARM.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesARM.Add(vScratch);
                                    break;
                                case "HEB":

                                    if ((LogosModule.gResourcesHEB.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesHEB.Add(vScratch);
                                    break;
                                case "GRK":

                                    if ((LogosModule.gResourcesGRK.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesGRK.Add(vScratch);
                                    break;
                                case "LXX":

                                    if ((LogosModule.gResourcesLXX.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesLXX.Add(vScratch);
                                    break;
                                case "SYR":

                                    if ((LogosModule.gResourcesSYR.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesSYR.Add(vScratch);
                                    break;
                                case "OTH":

                                    if ((LogosModule.gResourcesOTH.IndexOf(vScratch) != -1))
                                    {
                                        break;
                                    }
                                    LogosModule.gResourcesOTH.Add(vScratch);
                                    break;
                            }
                            break;
                        }
                    }
                }
                Microsoft.VisualBasic.Interaction.MsgBox(vCount.ToString() + NetLoc.Localizer.Str(" resources in menu!"), MsgBoxStyle.Information, LogosModule.gApplication);
            }
            else
            {
                Microsoft.VisualBasic.Interaction.MsgBox(vMessage, MsgBoxStyle.Exclamation, LogosModule.gApplication);
            }
        }

        private void buttonAssign_Click(object sender, System.EventArgs e)
        {
            if ((this.cmbText.SelectedItem != null))
            {
                this.AddResourceToMenu((string)this.lstShadowText.Items[this.cmbText.SelectedIndex]);
            }
        }

        private void buttonClear_Click(object sender, System.EventArgs e)
        {
            if ((this.cmbText.SelectedItem != null))
            {
                this.ClearMenu((string)this.lstShadowText.Items[this.cmbText.SelectedIndex]);
            }
        }

        private void TabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            switch (this.TabControl1.SelectedTab.Name)
            {
                case "TabPage1":
                    this.GroupBox1.Visible = true;
                    break;
                case "TabPage2":
                    this.GroupBox1.Visible = false;
                    break;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.TabControl1 = new System.Windows.Forms.TabControl();
            this.TabPage1 = new System.Windows.Forms.TabPage();
            this.SplitContainer3 = new System.Windows.Forms.SplitContainer();
            this.lstSelectedTypes = new System.Windows.Forms.ListBox();
            this.lstSelectedResources = new System.Windows.Forms.ListBox();
            this.TabPage2 = new System.Windows.Forms.TabPage();
            this.SplitContainer2 = new System.Windows.Forms.SplitContainer();
            this.lstTypes = new System.Windows.Forms.ListBox();
            this.lstResources = new System.Windows.Forms.ListBox();
            this.TableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.txtString = new System.Windows.Forms.TextBox();
            this.buttonGo = new System.Windows.Forms.Button();
            this.ToolStrip1 = new System.Windows.Forms.ToolStrip();
            this.buttonHebrew = new System.Windows.Forms.ToolStripButton();
            this.buttonGreek = new System.Windows.Forms.ToolStripButton();
            this.buttonSyriac = new System.Windows.Forms.ToolStripButton();
            this.buttonLaunch = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonAssign = new System.Windows.Forms.Button();
            this.cmbText = new System.Windows.Forms.ComboBox();
            this.Timer1 = new System.Windows.Forms.Timer(this.components);
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.lstShadowText = new System.Windows.Forms.ListBox();
            this.HelpBoxControl1 = new HelpSystem.HelpBoxControl();
            this.TableLayoutPanel2.SuspendLayout();
            this.TabControl1.SuspendLayout();
            this.TabPage1.SuspendLayout();
            this.SplitContainer3.Panel1.SuspendLayout();
            this.SplitContainer3.Panel2.SuspendLayout();
            this.SplitContainer3.SuspendLayout();
            this.TabPage2.SuspendLayout();
            this.SplitContainer2.Panel1.SuspendLayout();
            this.SplitContainer2.Panel2.SuspendLayout();
            this.SplitContainer2.SuspendLayout();
            this.TableLayoutPanel3.SuspendLayout();
            this.ToolStrip1.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // TableLayoutPanel2
            // 
            this.TableLayoutPanel2.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.TableLayoutPanel2.ColumnCount = 2;
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            this.TableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 170f));
            this.TableLayoutPanel2.Controls.Add(this.TabControl1, 0, 0);
            this.TableLayoutPanel2.Controls.Add(this.TableLayoutPanel3, 1, 0);
            this.TableLayoutPanel2.Controls.Add(this.HelpBoxControl1, 0, 1);
            this.TableLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.TableLayoutPanel2.Name = "TableLayoutPanel2";
            this.TableLayoutPanel2.RowCount = 2;
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100f));
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 115f));
            this.TableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 345f));
            this.TableLayoutPanel2.Size = new System.Drawing.Size(804, 442);
            this.TableLayoutPanel2.TabIndex = 10;
            // 
            // TabControl1
            // 
            this.TabControl1.Controls.Add(this.TabPage1);
            this.TabControl1.Controls.Add(this.TabPage2);
            this.TabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl1.Location = new System.Drawing.Point(3, 3);
            this.TabControl1.Name = "TabControl1";
            this.TabControl1.SelectedIndex = 0;
            this.TabControl1.Size = new System.Drawing.Size(628, 321);
            this.TabControl1.TabIndex = 12;
            // 
            // TabPage1
            // 
            this.TabPage1.Controls.Add(this.SplitContainer3);
            this.TabPage1.Location = new System.Drawing.Point(4, 25);
            this.TabPage1.Name = "TabPage1";
            this.TabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.TabPage1.Size = new System.Drawing.Size(620, 292);
            this.TabPage1.TabIndex = 0;
            this.TabPage1.Text = "Favorite Resources";
            this.TabPage1.UseVisualStyleBackColor = true;
            // 
            // SplitContainer3
            // 
            this.SplitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainer3.Location = new System.Drawing.Point(3, 3);
            this.SplitContainer3.Name = "SplitContainer3";
            // 
            // SplitContainer3.Panel1
            // 
            this.SplitContainer3.Panel1.Controls.Add(this.lstSelectedTypes);
            // 
            // SplitContainer3.Panel2
            // 
            this.SplitContainer3.Panel2.Controls.Add(this.lstSelectedResources);
            this.SplitContainer3.Size = new System.Drawing.Size(614, 286);
            this.SplitContainer3.SplitterDistance = 198;
            this.SplitContainer3.TabIndex = 11;
            // 
            // lstSelectedTypes
            // 
            this.lstSelectedTypes.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lstSelectedTypes.FormattingEnabled = true;
            this.lstSelectedTypes.IntegralHeight = false;
            this.lstSelectedTypes.ItemHeight = 16;
            this.lstSelectedTypes.Location = new System.Drawing.Point(0, 0);
            this.lstSelectedTypes.Name = "lstSelectedTypes";
            this.lstSelectedTypes.Size = new System.Drawing.Size(194, 610);
            this.lstSelectedTypes.Sorted = true;
            this.lstSelectedTypes.TabIndex = 2;
            // 
            // lstSelectedResources
            // 
            this.lstSelectedResources.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lstSelectedResources.FormattingEnabled = true;
            this.lstSelectedResources.IntegralHeight = false;
            this.lstSelectedResources.ItemHeight = 16;
            this.lstSelectedResources.Location = new System.Drawing.Point(0, 0);
            this.lstSelectedResources.Name = "lstSelectedResources";
            this.lstSelectedResources.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstSelectedResources.Size = new System.Drawing.Size(409, 610);
            this.lstSelectedResources.Sorted = true;
            this.lstSelectedResources.TabIndex = 3;
            // 
            // TabPage2
            // 
            this.TabPage2.Controls.Add(this.SplitContainer2);
            this.TabPage2.Location = new System.Drawing.Point(4, 25);
            this.TabPage2.Name = "TabPage2";
            this.TabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.TabPage2.Size = new System.Drawing.Size(620, 310);
            this.TabPage2.TabIndex = 1;
            this.TabPage2.Text = "All Resources";
            this.TabPage2.UseVisualStyleBackColor = true;
            // 
            // SplitContainer2
            // 
            this.SplitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitContainer2.Location = new System.Drawing.Point(3, 3);
            this.SplitContainer2.Name = "SplitContainer2";
            // 
            // SplitContainer2.Panel1
            // 
            this.SplitContainer2.Panel1.Controls.Add(this.lstTypes);
            // 
            // SplitContainer2.Panel2
            // 
            this.SplitContainer2.Panel2.Controls.Add(this.lstResources);
            this.SplitContainer2.Size = new System.Drawing.Size(614, 304);
            this.SplitContainer2.SplitterDistance = 198;
            this.SplitContainer2.TabIndex = 11;
            // 
            // lstTypes
            // 
            this.lstTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstTypes.FormattingEnabled = true;
            this.lstTypes.IntegralHeight = false;
            this.lstTypes.ItemHeight = 16;
            this.lstTypes.Location = new System.Drawing.Point(0, 0);
            this.lstTypes.Name = "lstTypes";
            this.lstTypes.Size = new System.Drawing.Size(198, 304);
            this.lstTypes.Sorted = true;
            this.lstTypes.TabIndex = 0;
            // 
            // lstResources
            // 
            this.lstResources.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstResources.FormattingEnabled = true;
            this.lstResources.IntegralHeight = false;
            this.lstResources.ItemHeight = 16;
            this.lstResources.Location = new System.Drawing.Point(0, 0);
            this.lstResources.Name = "lstResources";
            this.lstResources.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstResources.Size = new System.Drawing.Size(412, 304);
            this.lstResources.Sorted = true;
            this.lstResources.TabIndex = 0;
            // 
            // TableLayoutPanel3
            // 
            this.TableLayoutPanel3.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.TableLayoutPanel3.ColumnCount = 1;
            this.TableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
            this.TableLayoutPanel3.Controls.Add(this.txtString, 0, 1);
            this.TableLayoutPanel3.Controls.Add(this.buttonGo, 0, 2);
            this.TableLayoutPanel3.Controls.Add(this.ToolStrip1, 0, 0);
            this.TableLayoutPanel3.Controls.Add(this.buttonLaunch, 0, 3);
            this.TableLayoutPanel3.Controls.Add(this.buttonClose, 0, 5);
            this.TableLayoutPanel3.Controls.Add(this.GroupBox1, 0, 4);
            this.TableLayoutPanel3.Location = new System.Drawing.Point(637, 3);
            this.TableLayoutPanel3.Name = "TableLayoutPanel3";
            this.TableLayoutPanel3.RowCount = 6;
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30f));
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34f));
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 45f));
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 146f));
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8f));
            this.TableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20f));
            this.TableLayoutPanel3.Size = new System.Drawing.Size(164, 318);
            this.TableLayoutPanel3.TabIndex = 8;
            // 
            // txtString
            // 
            this.txtString.Location = new System.Drawing.Point(3, 33);
            this.txtString.Name = "txtString";
            this.txtString.Size = new System.Drawing.Size(158, 22);
            this.txtString.TabIndex = 5;
            // 
            // buttonGo
            // 
            this.buttonGo.Location = new System.Drawing.Point(3, 61);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(158, 27);
            this.buttonGo.TabIndex = 6;
            this.buttonGo.Text = "Go";
            this.buttonGo.UseVisualStyleBackColor = true;
            // 
            // ToolStrip1
            // 
            this.ToolStrip1.Items.AddRange((System.Windows.Forms.ToolStripItem[])new System.Windows.Forms.ToolStripItem[] {
            this.buttonHebrew,
            this.buttonGreek,
            this.buttonSyriac});
            this.ToolStrip1.Location = new System.Drawing.Point(0, 0);
            this.ToolStrip1.Name = "ToolStrip1";
            this.ToolStrip1.Size = new System.Drawing.Size(164, 25);
            this.ToolStrip1.TabIndex = 4;
            this.ToolStrip1.Text = "ToolStrip1";
            // 
            // buttonHebrew
            // 
            this.buttonHebrew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonHebrew.Image = global::LogosResources.Resources.Resources.hebrew;
            this.buttonHebrew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonHebrew.Name = "buttonHebrew";
            this.buttonHebrew.Size = new System.Drawing.Size(23, 22);
            this.buttonHebrew.Text = "ToolStripButton1";
            // 
            // buttonGreek
            // 
            this.buttonGreek.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonGreek.Image = global::LogosResources.Resources.Resources.greek;
            this.buttonGreek.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonGreek.Name = "buttonGreek";
            this.buttonGreek.Size = new System.Drawing.Size(23, 22);
            this.buttonGreek.Text = "ToolStripButton2";
            // 
            // buttonSyriac
            // 
            this.buttonSyriac.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.buttonSyriac.Image = global::LogosResources.Resources.Resources.syriac;
            this.buttonSyriac.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.buttonSyriac.Name = "buttonSyriac";
            this.buttonSyriac.Size = new System.Drawing.Size(23, 22);
            this.buttonSyriac.Text = "ToolStripButton3";
            // 
            // buttonLaunch
            // 
            this.buttonLaunch.Location = new System.Drawing.Point(3, 95);
            this.buttonLaunch.Name = "buttonLaunch";
            this.buttonLaunch.Size = new System.Drawing.Size(158, 27);
            this.buttonLaunch.TabIndex = 7;
            this.buttonLaunch.Text = "Launch";
            this.buttonLaunch.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(3, 286);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(158, 27);
            this.buttonClose.TabIndex = 10;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // GroupBox1
            // 
            this.GroupBox1.Controls.Add(this.buttonClear);
            this.GroupBox1.Controls.Add(this.buttonAssign);
            this.GroupBox1.Controls.Add(this.cmbText);
            this.GroupBox1.Location = new System.Drawing.Point(3, 140);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(158, 140);
            this.GroupBox1.TabIndex = 11;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "SLT Menu";
            this.ToolTip.SetToolTip(this.GroupBox1, "Source Language Tools Menu");
            // 
            // buttonClear
            // 
            this.buttonClear.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClear.Location = new System.Drawing.Point(6, 84);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(146, 27);
            this.buttonClear.TabIndex = 11;
            this.buttonClear.Text = "&Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            // 
            // buttonAssign
            // 
            this.buttonAssign.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAssign.Location = new System.Drawing.Point(6, 51);
            this.buttonAssign.Name = "buttonAssign";
            this.buttonAssign.Size = new System.Drawing.Size(147, 27);
            this.buttonAssign.TabIndex = 10;
            this.buttonAssign.Text = "&Assign";
            this.buttonAssign.UseVisualStyleBackColor = true;
            // 
            // cmbText
            // 
            this.cmbText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.cmbText.FormattingEnabled = true;
            this.cmbText.Location = new System.Drawing.Point(6, 21);
            this.cmbText.Name = "cmbText";
            this.cmbText.Size = new System.Drawing.Size(146, 24);
            this.cmbText.TabIndex = 9;
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange((System.Windows.Forms.ToolStripItem[])new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
            this.StatusStrip.Location = new System.Drawing.Point(0, 448);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Size = new System.Drawing.Size(808, 22);
            this.StatusStrip.TabIndex = 11;
            this.StatusStrip.Text = "StatusStrip1";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // lstShadowText
            // 
            this.lstShadowText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.lstShadowText.FormattingEnabled = true;
            this.lstShadowText.ItemHeight = 16;
            this.lstShadowText.Location = new System.Drawing.Point(343, 228);
            this.lstShadowText.Name = "lstShadowText";
            this.lstShadowText.Size = new System.Drawing.Size(122, 52);
            this.lstShadowText.TabIndex = 16;
            // 
            // HelpBoxControl1
            // 
            this.HelpBoxControl1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.HelpBoxControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TableLayoutPanel2.SetColumnSpan(this.HelpBoxControl1, 2);
            this.HelpBoxControl1.HelpText = "";
            this.HelpBoxControl1.Location = new System.Drawing.Point(3, 329);
            this.HelpBoxControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.HelpBoxControl1.MoreHelpTags = null;
            this.HelpBoxControl1.Name = "HelpBoxControl1";
            this.HelpBoxControl1.OverrideBackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.HelpBoxControl1.OverrideFormName = "";
            this.HelpBoxControl1.Size = new System.Drawing.Size(798, 111);
            this.HelpBoxControl1.TabIndex = 13;
            // 
            // SelectResources
            // 
            this.AcceptButton = this.buttonGo;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(808, 470);
            this.Controls.Add(this.StatusStrip);
            this.Controls.Add(this.TableLayoutPanel2);
            this.Controls.Add(this.lstShadowText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectResources";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "selectresources";
            this.TableLayoutPanel2.ResumeLayout(false);
            this.TabControl1.ResumeLayout(false);
            this.TabPage1.ResumeLayout(false);
            this.SplitContainer3.Panel1.ResumeLayout(false);
            this.SplitContainer3.Panel2.ResumeLayout(false);
            this.SplitContainer3.ResumeLayout(false);
            this.TabPage2.ResumeLayout(false);
            this.SplitContainer2.Panel1.ResumeLayout(false);
            this.SplitContainer2.Panel2.ResumeLayout(false);
            this.SplitContainer2.ResumeLayout(false);
            this.TableLayoutPanel3.ResumeLayout(false);
            this.TableLayoutPanel3.PerformLayout();
            this.ToolStrip1.ResumeLayout(false);
            this.ToolStrip1.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        internal System.Windows.Forms.TabControl TabControl1 {
            get { return withEventsField_TabControl1; }
            set {
                if (withEventsField_TabControl1 != null) {
                    withEventsField_TabControl1.SelectedIndexChanged -= TabControl1_SelectedIndexChanged;
                }
                withEventsField_TabControl1 = value;
                if (withEventsField_TabControl1 != null) {
                    withEventsField_TabControl1.SelectedIndexChanged += TabControl1_SelectedIndexChanged;
                }
            }
        }
        internal System.Windows.Forms.ListBox lstSelectedTypes {
            get { return withEventsField_lstSelectedTypes; }
            set {
                if (withEventsField_lstSelectedTypes != null) {
                    withEventsField_lstSelectedTypes.DoubleClick -= lstSelectedTypes_DoubleClick;
                    withEventsField_lstSelectedTypes.MouseEnter -= lstSelectedTypes_MouseEnter;
                    withEventsField_lstSelectedTypes.MouseLeave -= lstSelectedTypes_MouseLeave;
                    withEventsField_lstSelectedTypes.SelectedIndexChanged -= lstSelectedTypes_SelectedIndexChanged;
                }
                withEventsField_lstSelectedTypes = value;
                if (withEventsField_lstSelectedTypes != null) {
                    withEventsField_lstSelectedTypes.DoubleClick += lstSelectedTypes_DoubleClick;
                    withEventsField_lstSelectedTypes.MouseEnter += lstSelectedTypes_MouseEnter;
                    withEventsField_lstSelectedTypes.MouseLeave += lstSelectedTypes_MouseLeave;
                    withEventsField_lstSelectedTypes.SelectedIndexChanged += lstSelectedTypes_SelectedIndexChanged;
                }
            }
        }
        internal System.Windows.Forms.ListBox lstSelectedResources {
            get { return withEventsField_lstSelectedResources; }
            set {
                if (withEventsField_lstSelectedResources != null) {
                    withEventsField_lstSelectedResources.DoubleClick -= lstSelectedResources_DoubleClick;
                    withEventsField_lstSelectedResources.MouseEnter -= lstSelectedResources_MouseEnter;
                    withEventsField_lstSelectedResources.MouseLeave -= lstSelectedResources_MouseLeave;
                }
                withEventsField_lstSelectedResources = value;
                if (withEventsField_lstSelectedResources != null) {
                    withEventsField_lstSelectedResources.DoubleClick += lstSelectedResources_DoubleClick;
                    withEventsField_lstSelectedResources.MouseEnter += lstSelectedResources_MouseEnter;
                    withEventsField_lstSelectedResources.MouseLeave += lstSelectedResources_MouseLeave;
                }
            }
        }
        internal System.Windows.Forms.ListBox lstTypes {
            get { return withEventsField_lstTypes; }
            set {
                if (withEventsField_lstTypes != null) {
                    withEventsField_lstTypes.DoubleClick -= lstTypes_DoubleClick;
                    withEventsField_lstTypes.MouseHover -= lstTypes_MouseHover;
                    withEventsField_lstTypes.MouseLeave -= lstTypes_MouseLeave;
                    withEventsField_lstTypes.SelectedIndexChanged -= lstTypes_SelectedIndexChanged;
                }
                withEventsField_lstTypes = value;
                if (withEventsField_lstTypes != null) {
                    withEventsField_lstTypes.DoubleClick += lstTypes_DoubleClick;
                    withEventsField_lstTypes.MouseHover += lstTypes_MouseHover;
                    withEventsField_lstTypes.MouseLeave += lstTypes_MouseLeave;
                    withEventsField_lstTypes.SelectedIndexChanged += lstTypes_SelectedIndexChanged;
                }
            }
        }
        internal System.Windows.Forms.ListBox lstResources {
            get { return withEventsField_lstResources; }
            set {
                if (withEventsField_lstResources != null) {
                    withEventsField_lstResources.DoubleClick -= lstResources_DoubleClick;
                    withEventsField_lstResources.MouseEnter -= lstResources_MouseEnter;
                    withEventsField_lstResources.MouseLeave -= lstResources_MouseLeave;
                }
                withEventsField_lstResources = value;
                if (withEventsField_lstResources != null) {
                    withEventsField_lstResources.DoubleClick += lstResources_DoubleClick;
                    withEventsField_lstResources.MouseEnter += lstResources_MouseEnter;
                    withEventsField_lstResources.MouseLeave += lstResources_MouseLeave;
                }
            }
        }
        internal System.Windows.Forms.TextBox txtString {
            get { return withEventsField_txtString; }
            set {
                if (withEventsField_txtString != null) {
                    withEventsField_txtString.GotFocus -= txtString_GotFocus;
                    withEventsField_txtString.KeyPress -= txtString_KeyPress;
                    withEventsField_txtString.LostFocus -= txtString_LostFocus;
                }
                withEventsField_txtString = value;
                if (withEventsField_txtString != null) {
                    withEventsField_txtString.GotFocus += txtString_GotFocus;
                    withEventsField_txtString.KeyPress += txtString_KeyPress;
                    withEventsField_txtString.LostFocus += txtString_LostFocus;
                }
            }
        }
        internal System.Windows.Forms.Button buttonGo {
            get { return withEventsField_buttonGo; }
            set {
                if (withEventsField_buttonGo != null) {
                    withEventsField_buttonGo.Click -= buttonGo_Click;
                }
                withEventsField_buttonGo = value;
                if (withEventsField_buttonGo != null) {
                    withEventsField_buttonGo.Click += buttonGo_Click;
                }
            }
        }
        internal System.Windows.Forms.ToolStripButton buttonHebrew {
            get { return withEventsField_buttonHebrew; }
            set {
                if (withEventsField_buttonHebrew != null) {
                    withEventsField_buttonHebrew.Click -= buttonHebrew_Click;
                }
                withEventsField_buttonHebrew = value;
                if (withEventsField_buttonHebrew != null) {
                    withEventsField_buttonHebrew.Click += buttonHebrew_Click;
                }
            }
        }
        internal System.Windows.Forms.ToolStripButton buttonGreek {
            get { return withEventsField_buttonGreek; }
            set {
                if (withEventsField_buttonGreek != null) {
                    withEventsField_buttonGreek.Click -= buttonGreek_Click;
                }
                withEventsField_buttonGreek = value;
                if (withEventsField_buttonGreek != null) {
                    withEventsField_buttonGreek.Click += buttonGreek_Click;
                }
            }
        }
        internal System.Windows.Forms.ToolStripButton buttonSyriac {
            get { return withEventsField_buttonSyriac; }
            set {
                if (withEventsField_buttonSyriac != null) {
                    withEventsField_buttonSyriac.Click -= buttonSyriac_Click;
                }
                withEventsField_buttonSyriac = value;
                if (withEventsField_buttonSyriac != null) {
                    withEventsField_buttonSyriac.Click += buttonSyriac_Click;
                }
            }
        }
        internal System.Windows.Forms.Button buttonLaunch {
            get { return withEventsField_buttonLaunch; }
            set {
                if (withEventsField_buttonLaunch != null) {
                    withEventsField_buttonLaunch.Click -= buttonLaunch_Click;
                }
                withEventsField_buttonLaunch = value;
                if (withEventsField_buttonLaunch != null) {
                    withEventsField_buttonLaunch.Click += buttonLaunch_Click;
                }
            }
        }
        internal System.Windows.Forms.Button buttonClose {
            get { return withEventsField_buttonClose; }
            set {
                if (withEventsField_buttonClose != null) {
                    withEventsField_buttonClose.Click -= buttonClose_Click;
                }
                withEventsField_buttonClose = value;
                if (withEventsField_buttonClose != null) {
                    withEventsField_buttonClose.Click += buttonClose_Click;
                }
            }
        }
        internal System.Windows.Forms.Button buttonAssign {
            get { return withEventsField_buttonAssign; }
            set {
                if (withEventsField_buttonAssign != null) {
                    withEventsField_buttonAssign.Click -= buttonAssign_Click;
                }
                withEventsField_buttonAssign = value;
                if (withEventsField_buttonAssign != null) {
                    withEventsField_buttonAssign.Click += buttonAssign_Click;
                }
            }
        }
        internal System.Windows.Forms.Button buttonClear {
            get { return withEventsField_buttonClear; }
            set {
                if (withEventsField_buttonClear != null) {
                    withEventsField_buttonClear.Click -= buttonClear_Click;
                }
                withEventsField_buttonClear = value;
                if (withEventsField_buttonClear != null) {
                    withEventsField_buttonClear.Click += buttonClear_Click;
                }
            }
        }
    }
}
