/*
 * An HTML combo box for project text. ScrControlHandler gives it the project's font, direction,
 * keyboard, Alt-X code-point entry and zoom keys. Enter is raised as EnterPressed. The item list
 * can be merged in and read back as a most-recent-first history, and typed text can be
 * auto-corrected through a navigation hook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using quavitra;
using Utilities;

namespace Synozo.ScriptureEditor
{
	public class HtmlScrComboBox : HtmlEditableComboBox
	{
		readonly ScrControlHandler controlHandler;

		public HtmlScrComboBox()
		{
			InitializeComponent();
			controlHandler = new ScrControlHandler(this);
			AutoSize = true;
		}

		[ReadOnly(true)]
		[Browsable(false)]
		public ScrText ScrText
		{
			get { return controlHandler.ScrText; }
			set { controlHandler.ScrText = value; }
		}

		public bool DisableAutoCorrect
		{
			get; set;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Enter is swallowed only when something listens to EnterPressed; with no subscribers
			// it behaves as a normal key.
			if (e.KeyCode == Keys.Return && EnterPressed != null)
			{
				e.SuppressKeyPress = true;
				EnterPressed(this, EventArgs.Empty);
			}
			base.OnKeyDown(e);
		}

		public event EventHandler EnterPressed;

		/// <summary>
		/// Merges without duplicates; items already present are kept and none are removed.
		/// </summary>
		public void SetItems(List<string> items)
		{
			foreach (string i in items)
			{
				if (!Items.Contains(i))
				{
					Items.Add(i);
				}
			}
		}

		public List<string> GetItems(int maxCount)
		{
			List<string> resultList = new List<string>();
			if (Text.Length > 0)
			{
				resultList.Add(Text);
			}
			// Example: Text "b", Items [a, b, c], maxCount 2 gives [b, a]; the current text is
			// first and never repeated.
			resultList.AddRange(Items.Cast<string>().Where(s => s != Text));
			while (resultList.Count > maxCount)
			{
				resultList.RemoveAt(maxCount);
			}
			return resultList;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}

		#region AutoCorrect
		/// <summary>
		/// We get Navigate before any attempt is made to display a page, so here we look for any 
		/// attempt to affect the content and correct it if the target text contains a parameter 
		/// requesting that it be autocorrected.
		/// </summary>
		protected override void HtmlComboBox_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
			base.HtmlComboBox_BeforeNavigate(s, e);
			if (e.Cancel || DisableAutoCorrect || ScrText == null)
				return;
			string target = e.Target;
			string baseUrl = null;
			// Text changes are reported as a navigation to a textchanged.php target. Under Firefox
			// this navigation is cancelled, and the project's auto-correct then rewrites the text
			// and moves the caret.
			if (StringUtils.ParseUrl(target, "textchanged.php", ref baseUrl))
			{
				e.Cancel = IsFirefox;
				string correctedText;
				int correctedPos;
				if (ScrText.AutoCorrect.AutoCorrect(Text, SelectionStart, out correctedText, out correctedPos))
				{
					// Setting the text this way leaves the drop-down options unchanged.
					SetTextWithOutChangingComboOptions(correctedText);
					Select(correctedPos, 0);
				}
			}
		}
		#endregion
	}
}
