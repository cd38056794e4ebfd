/*
 * Shows a list of markers under the caret, narrows it as the user types a name, and writes the
 * chosen marker into the editor. ShowDropdown creates the control, and Setup captures the
 * selection and whether a space follows it. Grid keystrokes change markerText, from which
 * UpdateMarkerList rebuilds displayedMarkerItems for the virtual-mode grid. A row click, Enter,
 * Space or '*' leads to Close. Close replaces or wraps the captured range, or defers to the
 * insertFigure and insertNote callbacks. Editor reformatting is off while the popup is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Synozo.FormattedEditor;
using quavitra;
using NetLoc;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Implements the dropdown window that is displayed when the user wishes to enter a marker.
    /// The user will normally type in a backslash, and when he does the dropdown window will be displayed,
    /// he can either choose a marker, or continue to type. As the user continues to type name characters
    /// the dropdown will narrow the displayed marker items based on the characters typed.
    /// 
    /// The spacebar can be typed at any point to complete the marker. Also, the user can use the up and down arrow keys to select
    /// the marker. When the user hits Enter
    /// any selected item is used to complete the marker.
    /// 
    /// Hitting escape will close the popup window without any marker being added.
    /// </summary>
    public partial class MarkerDropdownControl : UserControl
    {
        FormattedEditorControl editorControl;
        ScrStylesheet scrStylesheet;
        IHTMLTxtRange markerRange;
        /// <summary>
        /// True when the character right after the selection was a space at opening; Close uses
        /// this to avoid a doubled space and to step past it.
        /// </summary>
        private bool nextCharSpace;

        List<MarkerItem> displayedMarkerItems;
        List<MarkerItem> allMarkerItems;

        string markerText;
        Action<string> insertNote;
        Action insertFigure;
        /// <summary>
        /// Set when KeyDown has already appended the typed character, so the KeyPress that follows
        /// does not append it again.
        /// </summary>
        bool markerCharacterKeyDownSeen = false;

        public MarkerDropdownControl()
        {
            InitializeComponent();
            Localizer.Ctrl(this);
        }

        public static void ShowDropdown(FormattedEditorControl editorControl, ScrStylesheet scrStylesheet,
            List<MarkerItem> markerItems, Action<string> insertNote, Action insertFigure)
        {
            // The popup's close callback turns reformatting back on. The popup sits at the
            // selection's left edge, just below its bounding box.
            editorControl.DisableReformat();
            MarkerDropdownControl control = new MarkerDropdownControl();
            control.Setup(editorControl, scrStylesheet, markerItems, insertNote, insertFigure);
            IHTMLTextRangeMetrics selRange = GetSelectionRange(editorControl) as IHTMLTextRangeMetrics;

            PopupForm.Display(control,
                editorControl.HtmlEditor.Control,
                selRange.offsetLeft, selRange.offsetTop + selRange.boundingHeight, (a, b) => editorControl.EnableReformat());
        }

        public void Setup(FormattedEditorControl editorControl, ScrStylesheet scrStylesheet, List<MarkerItem> markerItems, Action<string> insertNote, Action insertFigure)
        {
            this.editorControl = editorControl;
            this.scrStylesheet = scrStylesheet;

            this.insertNote = insertNote;
            this.insertFigure = insertFigure;
            markerText = "";

            IHTMLTxtRange range = GetSelectionRange(editorControl).duplicate();
            range.collapse(false);
            range.moveEnd("character", 1);
            nextCharSpace = " ".Equals(range.text);

            markerRange = GetSelectionRange(editorControl);

            allMarkerItems = markerItems;
            displayedMarkerItems = new List<MarkerItem>();

            UpdateMarkerList();
        }

        private void UpdateMarkerList()
        {
            displayedMarkerItems.Clear();

            // An empty markerText matches every item, and "zpa" markers are never listed. A
            // leading '+' is ignored for prefix matching but keeps only character styles and '+'
            // markers. For example, with "+w" a character style "w" is kept and a paragraph style
            // starting with "w" is dropped.
            foreach (MarkerItem markerItem in allMarkerItems)
            {
                if (markerItem.Marker.StartsWith("zpa"))
                    continue;

                if (markerItem.Marker.StartsWith(markerText.TrimStart('+')) ||
                    markerItem.Marker.StartsWith(markerText))
                {
                    if (!markerText.StartsWith("+") ||
                        markerItem.Tag.StyleType == ScrStyleType.scCharacterStyle || markerItem.Marker.StartsWith("+"))
                    {
                        displayedMarkerItems.Add(markerItem);
                    }
                }
            }

            // A virtual-mode grid holds only a row count and pulls cell text from CellValueNeeded,
            // so every rebuild must reset RowCount and refresh.
            uiMarkerGrid.RowCount = displayedMarkerItems.Count;
            uiMarkerGrid.Refresh();
        }

        private void UpdateMarkerText(string markerText)
        {
            this.markerText = markerText;
            uiMarkerText.Text = "\\" + markerText;
            UpdateMarkerList();
        }

        static IHTMLTxtRange GetSelectionRange(FormattedEditorControl editorControl)
        {
            return editorControl.HtmlEditor.HtmlDocument2.GetSelection().createRange() as IHTMLTxtRange;
        }

        private void uiMarkerGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape, or Backspace on an empty name, hides the popup without inserting anything.
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Back)
            {
                if (markerText.Length > 0)
                {
                    UpdateMarkerText(markerText.Substring(0, markerText.Length - 1));
                }
                else
                {
                    Hide();
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                if (uiMarkerGrid.SelectedRows.Count == 1)
                {
                    UpdateMarkerText(displayedMarkerItems[uiMarkerGrid.SelectedRows[0].Index].Marker);
                    Close();
                }
            }
            else
            {
                // Characters come from key names: Keys.D7 gives "D7" and so '7', NumPad7 gives
                // '7', and Shift+A gives 'a'. Other keys keep ' ', which IsMarkerCharacter
                // rejects, as it rejects '0'.
                char newChar = ' ';
                if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z)
                {
                    newChar = e.KeyCode.ToString().ToLowerInvariant()[0];
                }
                else if (!e.Shift && e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9)
                {
                    newChar = e.KeyCode.ToString().Substring(1)[0];
                }
                else if (!e.Shift && e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9)
                {
                    newChar = e.KeyCode.ToString().Substring(6)[0];
                }
                if (IsMarkerCharacter(newChar))
                {
                    UpdateMarkerText(markerText + newChar);
                    markerCharacterKeyDownSeen = true;
                }
            }
        }

        private void uiMarkerGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Catches marker characters that KeyDown does not map, such as '+'. Space completes
            // the name as typed, and '*' is appended and completes an end marker such as "w*".
            if (!markerCharacterKeyDownSeen && IsMarkerCharacter(e.KeyChar))
            {
                UpdateMarkerText(markerText + e.KeyChar);
            }
            else if (e.KeyChar == ' ')
            {
                UpdateMarkerText(markerText);
                Close();
            }
            else if (e.KeyChar == '*')
            {
                UpdateMarkerText(markerText + '*');
                Close();
            }
            markerCharacterKeyDownSeen = false;
        }

        private bool IsMarkerCharacter(char p)
        {
            return (p >= 'a' && p <= 'z') || (p >= '1' && p <= '9') || (p == '+');
        }

        private void uiMarkerGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                UpdateMarkerText(displayedMarkerItems[e.RowIndex].Marker);
                Close();
            }
        }

        private void uiMarkerGrid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= displayedMarkerItems.Count)
                return;
            if (e.ColumnIndex == 0)
                e.Value = displayedMarkerItems[e.RowIndex].Marker;
            if (e.ColumnIndex == 1)
                e.Value = displayedMarkerItems[e.RowIndex].Name;
        }

        private void Close()
        {
            // The finally block turns reformatting back on and reformats even if an edit throws.
            editorControl.DisableReformat();

            ScrTag tag = UsfmHtmlUtilities.MarkerToTag(markerText.Trim(), scrStylesheet);

            try
            {
                Hide();
                if (tag.StyleType == ScrStyleType.scNoteStyle)
                {
                    // For a note, only the caret moves here. insertNote runs after reformatting,
                    // and only when the name exactly matches an offered marker.
                    markerRange.collapse(false);
                }
                else if (tag.Marker == "fig")
                {
                    // The figure marker is not written as text; the selection is cleared and
                    // insertFigure builds the figure.
                    markerRange.text = "";
                    insertFigure();
                }
                else
                {
                    IHTMLTxtRange range = markerRange.duplicate();

                    if (!string.IsNullOrEmpty(range.text) && tag.Endmarker.Length > 0)
                    {
                        // Marker "bd", text "word" and end marker "bd*" give "\bd word\bd*".
                        // Collapsing double spaces stops text that begins with a space from
                        // getting two.
                        string s1 = "\\" + markerText + " " + range.text + "\\" + tag.Endmarker;
                        s1 = s1.Replace("  ", " ");
                        range.text = s1;
                    }
                    else
                    if (!nextCharSpace && !markerText.EndsWith("*"))
                    {
                        // The space is added only when none already follows and the name is not an
                        // end marker ending in '*'.
                        range.text = "\\" + markerText + " ";
                    }
                    else
                    {
                        range.text = "\\" + markerText;
                    }

                    range.collapse(false);
                    range.select();

                    if (nextCharSpace)
                    {
                        // Steps the caret past the space that already followed.
                        IHTMLTxtRange nextRange = GetSelectionRange(editorControl);
                        nextRange.move("character", 1);
                        nextRange.select();
                    }
                }
            }
            finally
            {
                editorControl.EnableReformat();
                editorControl.Reformat();

                if (tag.StyleType == ScrStyleType.scNoteStyle && allMarkerItems.Any(x => x.Marker == markerText))
                {
                    insertNote(markerText);
                }
            }
        }

        private void uiMarkerGrid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= displayedMarkerItems.Count)
                return;

            if (e.ColumnIndex == 1)
            {
                e.CellStyle.ForeColor = displayedMarkerItems[e.RowIndex].ForeColor;
                if (displayedMarkerItems[e.RowIndex].Font != null)
                    e.CellStyle.Font = displayedMarkerItems[e.RowIndex].Font;
            }
            // Items whose description lacks "(basic)" get a grey background.
            if (!displayedMarkerItems[e.RowIndex].Basic)
                e.CellStyle.BackColor = Color.FromArgb(235, 235, 235);
        }
    }

    public class MarkerItem
    {
        public ScrTag Tag;
        public string Marker;
        public string Name;
        public bool Basic;
        public Color ForeColor;
        public Font Font;

        public MarkerItem()
        {
        }

        public MarkerItem(ScrTag tag)
        {
            Marker = tag.Marker;
            Name = tag.Name;
            Basic = tag.Description.Contains("(basic)");
            ForeColor = tag.ColorValue;
            // With no positive FontSize, Font stays null and the grid keeps its default font.
            if (tag.FontSize > 0)
                Font = new Font(tag.Fontname, tag.FontSize, (tag.Bold ? FontStyle.Bold : 0) | (tag.Italic ? FontStyle.Italic : 0) | (tag.Underline ? FontStyle.Underline : 0));
            Tag = tag;
        }
    }
}
