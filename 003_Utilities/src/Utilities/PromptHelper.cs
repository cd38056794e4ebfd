/*
 * Overlays a grey italic placeholder label on a control. The label is visible only while the
 * control is empty, unfocused and the label has text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Utilities
{
	public static class PromptHelper
	{
		public static void CreatePrompt(Control control, string initialPromptText)
		{
			var labelPrompt = new PromptLabel()
			{
				Text = initialPromptText ?? "Put Prompt Here",
				Visible = true,
				AutoSize = false,
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleLeft,
				BackColor = Color.Transparent,
				ForeColor = SystemColors.GrayText,
				AutoEllipsis = true,
				Font = new Font(SystemFonts.MenuFont, SystemFonts.MenuFont.FontFamily.IsStyleAvailable(FontStyle.Italic) ? FontStyle.Italic : SystemFonts.MenuFont.Style)
			};

			EventHandler updateHandler = ((sender, e) =>
			{
				// Rechecked on label and control text changes, Enter and Leave; for example,
				// typing one character hides the prompt.
				labelPrompt.Visible = control.Text.Length == 0 && !control.Focused && !string.IsNullOrEmpty(labelPrompt.Text);
			});

			// The label fills the control, so a click on it passes focus to the control.
			labelPrompt.Click += ((sender, e) =>
			{
				control.Focus();
			});
			labelPrompt.TextChanged += updateHandler;
			control.TextChanged += updateHandler;
			control.Enter += updateHandler;
			control.Leave += updateHandler;

			control.Controls.Add(labelPrompt);
		}

		public static void ChangePromptLabelText(Control controlWithPrompt, string newText)
		{
			// The private PromptLabel type tells the prompt apart from other child labels; nothing
			// happens if no prompt was created.
			var promptLabel =
				controlWithPrompt.Controls.OfType<PromptLabel>().FirstOrDefault();
			if (promptLabel != null)
				promptLabel.Text = newText;
		}
		class PromptLabel : Label { }
	}
}
