/*
 * Text box that applies the attached ScrText's autocorrect as the user types, and raises
 * EnterPressed instead of passing Enter on when that event has subscribers. It also indents its
 * text when the text begins with a combining mark. The ScrText lives in a ScrControlHandler made
 * in the constructor.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utilities.Text;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Wrapper class for TextBoxes for synozo
    /// </summary>
    public class ScrTextBox : TextBox
    {
        readonly ScrControlHandler controlHandler;

        public event EventHandler EnterPressed;

        public ScrTextBox()
        {
            InitializeComponent();

            controlHandler = new ScrControlHandler(this);
        }

        private void ScrTextBox_TextChanged(object sender, EventArgs e)
        {
            string result;
            int newCursorPosition;
            if (ScrText != null && ScrText.AutoCorrect.AutoCorrect(Text, SelectionStart, out result, out newCursorPosition))
            {
                Text = result;
                Select(newCursorPosition, 0);
            }

            // Runs after autocorrect on every change. A first character of category NonSpacingMark
            // gives a margin of 10; anything else, including empty text, resets it to 0.
            SetLeftMargin(Text.Length > 0 && Text[0].GetNonFrameworkDependentUnicodeCategory() == UnicodeCategory.NonSpacingMark ? 10 : 0);
        }


        // Change the left margin of the text box
        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        void SetLeftMargin(int margin)
        {
            // Handle is the control's native window, so the margin is applied to the underlying
            // edit control.
            SendMessage(Handle, 0x00D3, 1, margin);
        }
        
        [Browsable(false)]
        [ReadOnly(true)]
        public ScrText ScrText
        {
            get
            {
                return controlHandler.ScrText;
            }
            set
            {
                controlHandler.ScrText = value;
            }
        }

        #region Overrides
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && EnterPressed != null)
            {
                e.SuppressKeyPress = true;
                EnterPressed(this, EventArgs.Empty);
            }
            
            base.OnKeyDown(e);
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.TextChanged += new System.EventHandler(this.ScrTextBox_TextChanged);
            this.ResumeLayout(false);
        }
    }
}
