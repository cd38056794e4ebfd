/*
 * Ties a control to a project: it applies the project's font size, text direction and keyboard,
 * and turns on Alt-X code-point entry and zoom keys. Each zoom step changes a font-size adjustment
 * on top of the project's default size and saves it to the project. Setting ScrText to null keeps
 * the existing font and keyboard.
 */
using System.Drawing;
using System.Windows.Forms;
using Synozo.Keyboarding;
using Utilities.Winforms;

namespace Synozo.ScriptureEditor
{
	public sealed class ScrControlHandler
	{
		private readonly Control owner;
		private ScrText scrText;
		int textEntryFontSizeAdjustment;
		private KeyboardHelper keyboardHelper;

		public ScrControlHandler(Control ctrl)
		{
			owner = ctrl;
			AltXHandler.Handle(ctrl);
			ctrl.KeyDown += delegate(object s, KeyEventArgs e) { HandleKeyDown(e); };
		}

		public ScrText ScrText
		{
			get { return scrText; }
			set
			{
				scrText = value;
				if (scrText != null)
				{
					textEntryFontSizeAdjustment = scrText.TextEntryFontSizeAdjustment;
					SetFont();
					owner.RightToLeft = scrText.RightToLeft ? RightToLeft.Yes : RightToLeft.No;
					if (keyboardHelper != null)
						keyboardHelper.Dispose();
					keyboardHelper = KeyboardHelper.Create(owner, scrText.Name);
					keyboardHelper.ActivateKeyboard();
				}
			}
		}

		private void HandleKeyDown(KeyEventArgs e)
		{
			FormZoomer.KeyDown(e, ZoomLarger, ZoomSmaller, ZoomActual);
		}

		private void SetFont()
		{
			int dpi  = scrText.DefaultFontSize + textEntryFontSizeAdjustment;

			// The size never goes below 6: a default of 10 with an adjustment of -7 gives 3, which
			// is raised to 6.
			if (dpi < 6)
			{
				dpi = 6;
			}
			owner.Font = new Font(scrText.DefaultFont, dpi);
		}

		private void ZoomLarger()
		{
			if (scrText != null)
			{
				textEntryFontSizeAdjustment += 1;
				SaveTextEntryFontSizeAdjustment();
				SetFont();
			}
		}

		private void ZoomSmaller()
		{
			// Zooming out stops once default plus adjustment reaches 6; for example, a default of
			// 10 allows at most four steps down.
			if ((scrText != null) && ((scrText.DefaultFontSize + textEntryFontSizeAdjustment) > 6))
			{
				textEntryFontSizeAdjustment -= 1;
				SaveTextEntryFontSizeAdjustment();
				SetFont();
			}
		}

		private void ZoomActual()
		{
			if (scrText != null)
			{
				textEntryFontSizeAdjustment = 0;
				SaveTextEntryFontSizeAdjustment();
				SetFont();
			}
		}

		private void SaveTextEntryFontSizeAdjustment()
		{
			scrText.TextEntryFontSizeAdjustment = textEntryFontSizeAdjustment;
			// Each zoom step saves the whole project straight away.
			scrText.Save();
		}
	}
}
