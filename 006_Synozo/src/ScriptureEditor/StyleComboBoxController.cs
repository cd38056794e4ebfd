/*
 * Connects a toolbar combo box to the scripture editor. It shows the style at the current
 * selection, rebuilds the list of offered styles when the list drops down, and applies a chosen
 * style through StyleApplicator by replacing the editor's USFM selection. A shared
 * ignoreStyleChanges flag is set while this code itself changes the items or the selected index,
 * so SelectedIndexChanged does not apply a style at those times. Items are owner-drawn at variable
 * height: MeasureItem sizes each row from its style's font, and DrawItem paints the marker, the
 * name in its own style and a pilcrow for paragraph styles.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Synozo.ScriptureEditor
{
		public class StyleComboBoxController
		{
			/// <summary>
			/// No reference to the new controller is kept here; the event handlers subscribed in
			/// the constructor are what keep it reachable.
			/// </summary>
			public static void Setup(ToolStripComboBox styleComboBox,
				ScriptureEditorControl scriptureEditorControl)
			{
				new StyleComboBoxController(styleComboBox, scriptureEditorControl);
			}

			private StyleComboBoxController(ToolStripComboBox styleComboBox,
				ScriptureEditorControl scriptureEditorControl)
			{
				this.styleComboBox = styleComboBox;
				this.scriptureEditorControl = scriptureEditorControl;

				// OwnerDrawVariable is what makes MeasureItem and DrawItem fire for each row;
				// DropDownList stops the user from typing free text.
				styleComboBox.ComboBox.DrawMode = DrawMode.OwnerDrawVariable;
				styleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
				styleComboBox.DropDown += styleComboBox_DropDown;
				styleComboBox.SelectedIndexChanged += styleComboBox_SelectedIndexChanged;

				styleComboBox.ComboBox.MeasureItem += ComboBox_MeasureItem;
				styleComboBox.ComboBox.DrawItem += styleComboBox_DrawItem;
				styleComboBox.ComboBox.DropDownWidth = 460;

				scriptureEditorControl.SelectionChanged += scriptureEditorControl_SelectionChanged;
			}

			private void styleComboBox_DropDown(object sender, EventArgs e)
			{
				if (!CanEdit)
					return;

				try
				{
					// Set before clearing and re-selecting so those index changes are not taken as
					// a user choosing a style.
					ignoreStyleChanges = true;
					var selected = styleComboBox.SelectedItem as ScrTag;

					styleComboBox.BeginUpdate();
					styleComboBox.Items.Clear();
					var selection = scriptureEditorControl.Selection;
					if (selection != null)
					{
						// With no text selected, paragraph styles come first; with text selected,
						// character styles come first and the empty tag shown as "Clear
						// formatting" is offered.
						var modifier = new MarkerItemSource(scriptureEditorControl.ScrStylesheet, selection.SelectedText == "" ? MarkerItemSource.Modes.ParagraphThenCharacter : MarkerItemSource.Modes.CharacterThenParagraph)
						{
							IncludeSpecialStyles = false,
							IncludeNotes = false,
							IncludeCloseTag = false,
							IncludeEmptyTag = selection.SelectedText != "",
						};
                        styleComboBox.Items.AddRange(modifier.GetTags(scriptureEditorControl.SelectionStyleTags).ToArray());
					}
					// The earlier selection is put back even when it is not offered for this
					// selection, so the box keeps showing it.
					if (selected != null && !styleComboBox.Items.Contains(selected))
					{
						styleComboBox.Items.Add(selected);
					}	
					styleComboBox.SelectedItem = selected;
					styleComboBox.EndUpdate();
				}
				finally
				{
					ignoreStyleChanges = false;
				}
			}

			private static readonly Pen grayPen = new Pen(Color.DarkGray);

			private void styleComboBox_SelectedIndexChanged(object sender, EventArgs e)
			{
				// A null SelectedItem reaches ApplyStyle as null, which returns the selection
				// unchanged.
				if (ignoreStyleChanges || !CanEdit)
					return;

				var usfmSelection = scriptureEditorControl.UsfmSelection;
				if (usfmSelection == null)
					return;

				var applicator = new StyleApplicator(scriptureEditorControl.ScrStylesheet);
				var newUsfmSelection = applicator.ApplyStyle(usfmSelection, styleComboBox.SelectedItem as ScrTag);
				scriptureEditorControl.UsfmSelection = newUsfmSelection;

				scriptureEditorControl.SetFocus();
			}

			private readonly ToolStripComboBox styleComboBox;
			private readonly ScriptureEditorControl scriptureEditorControl;
			private bool ignoreStyleChanges;

			private bool CanEdit
			{
				get
				{
					// The chapter is passed to the permission check only when the editor works by
					// chapter; otherwise null is passed.
					return (scriptureEditorControl.Reference != null && scriptureEditorControl.ScriptureText.Editable
						&& ProjectUser.CanEdit(scriptureEditorControl.ScriptureText, scriptureEditorControl.Reference.Book, scriptureEditorControl.ByChapter ? scriptureEditorControl.Reference.Chapter : null));
				}
			}

			private void scriptureEditorControl_SelectionChanged(object sender, EventArgs e)
			{
				// Priority is the first character style, then the note style, then the paragraph
				// style.
				var tag = scriptureEditorControl.SelectionStyleTags.CharacterStyles.FirstOrDefault() ?? scriptureEditorControl.SelectionStyleTags.NoteStyle ?? scriptureEditorControl.SelectionStyleTags.ParagraphStyle;
				// Book id, chapter and verse markers and note styles are not offered as choices,
				// so the box is left blank for them.
				if (tag != null && (tag.Marker == "id" || tag.Marker == "c" || tag.Marker == "v" || tag.StyleType == ScrStyleType.scNoteStyle))
					tag = null;

				try
				{
					ignoreStyleChanges = true;
					if (tag == null)
					{
						styleComboBox.SelectedIndex = -1;
					}
					else
					{
						// When the tag is not in the list, the list is cut down to that one tag so
						// it can be shown; the next drop-down rebuilds the full list.
						var index = styleComboBox.Items.IndexOf(tag);
						if (index == -1)
						{
							styleComboBox.Items.Clear();
							styleComboBox.Items.Add(tag);
							index = 0;
						}
						styleComboBox.SelectedIndex = index;
					}
				}
				finally
				{
					ignoreStyleChanges = false;
				}
			}
		
void ComboBox_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
{
    //Must be enough for the default text height
    var sizeDefault = e.Graphics.MeasureString("M", styleComboBox.Font);
    var defaultItemHeight = (int)sizeDefault.Height + 1;
    // An index of -1 stands for no item, and that row is measured at the default height.
    var tag = e.Index < 0 ? null : (ScrTag) styleComboBox.Items[e.Index];

    // A row is never shorter than the default; for example a default of 14 and a styled name 20
    // high gives 21.
    if (tag != null && e.Index >= 0 && !string.IsNullOrEmpty(tag.Marker))
    {
        var font = GetFontForStyle(tag);
        var sizeNew = e.Graphics.MeasureString(tag.Name, font);
        e.ItemHeight = Math.Max(defaultItemHeight, (int)sizeNew.Height + 1);
    }
    else
    {
                       e.ItemHeight = defaultItemHeight;
    }
}
private void styleComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
{
   
    var tag = e.Index < 0 ? null : (ScrTag)styleComboBox.Items[e.Index];

    // Unselected non-basic list items get a light gray background
    if (tag != null && (e.State & DrawItemState.ComboBoxEdit) == 0 &&
        (e.State & DrawItemState.Selected) == 0 && !tag.IsBasic)
    {
        using (var solidBrush = new SolidBrush(Color.FromArgb(235, 235, 235)))
            e.Graphics.FillRectangle(solidBrush, e.Bounds);
    }
    else
    {
        e.DrawBackground();
    }

    string text;
    if (tag == null)
    {
        text = Localizer.Str("No Style");
    }
    else if (tag.Marker == "")
    {
        text = Localizer.Str("Clear formatting");
    }
    else
    {
        // List rows show the marker in the left column; the closed box shows the style name.
        text = (e.State & DrawItemState.ComboBoxEdit) == 0 ? tag.Marker : tag.Name;
    }
    var bounds = e.Bounds;
    TextRenderer.DrawText(e.Graphics, text, e.Font, bounds, e.ForeColor, TextFormatFlags.VerticalCenter);

    // Only list rows get the separator line, the name drawn 60 pixels in with the style's own font
    // and colour, and a divider at 55 pixels.
    if ((e.State & DrawItemState.ComboBoxEdit) == 0)
    {
        e.Graphics.DrawLine(grayPen, bounds.X, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);

                if (tag != null && tag.Marker != "")
                {
                    var textBounds = bounds;
                    textBounds.X += 60;
                    textBounds.Width -= 60;
                    TextRenderer.DrawText(e.Graphics, tag.Name, GetFontForStyle(tag), textBounds, tag.ColorValue,
                        TextFormatFlags.VerticalCenter);

                    e.Graphics.DrawLine(grayPen, bounds.X + 55, bounds.Y, bounds.X + 55, bounds.Bottom);
                    var previewBounds = bounds;
                    previewBounds.Width = 60;
                    if (tag.StyleType == ScrStyleType.scParagraphStyle)
                    {
                        // The pilcrow is right-aligned inside the 60-pixel marker column, 3 pixels
                        // from its edge.
                        previewBounds.X = previewBounds.Right - TextRenderer.MeasureText("¶", e.Font).Width - 3;	// Leave some empty space before column edge
                        TextRenderer.DrawText(e.Graphics, "¶", e.Font, previewBounds, e.ForeColor, TextFormatFlags.VerticalCenter);
                    }
                }
            }
            

    e.DrawFocusRectangle();
}

		private Font GetFontForStyle(ScrTag style)
		{
			// A FontSize of 0 falls back to the combo box font.
			if (style.FontSize == 0)
				return styleComboBox.Font;
			try
			{
				// FontStyle.Regular is zero, so OR-ing it in adds nothing and only the set flags
				// remain.
				return new Font(style.Fontname, style.FontSize,
				                (style.Bold ? FontStyle.Bold : FontStyle.Regular) |
				                (style.Italic ? FontStyle.Italic : FontStyle.Regular) |
				                (style.Underline ? FontStyle.Underline : FontStyle.Regular));
			}
			catch (ArgumentException)
			{
				// If the Font constructor rejects the style's name or size, the combo box font is
				// used instead.
				return styleComboBox.Font;
			}
		}

		}
	
}
