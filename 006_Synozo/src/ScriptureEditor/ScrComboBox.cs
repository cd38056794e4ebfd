/*
 * Combo box that applies the autocorrect rules of an attached ScrText as the user types, lets a
 * form react to Enter through an event, and keeps a deduplicated list of items that can be read
 * back with the current text first. The ScrText is held by a ScrControlHandler created in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Wrapper class for ComboBoxes for synozo
    /// </summary>
    public class ScrComboBox : ComboBox
    {
        readonly ScrControlHandler controlHandler;

        public event EventHandler EnterPressed;

        public ScrComboBox()
        {
            InitializeComponent();

            controlHandler = new ScrControlHandler(this);

            AutoSize = true;
        }

        private void ScrComboBox_TextChanged(object sender, EventArgs e)
        {
            if (DisableAutoCorrect) return;

            string result;
            int newCursorPosition;
            // Autocorrect runs only when a ScrText is attached. On a change the text is replaced
            // and the caret is moved to the position it reports, which can raise TextChanged again
            // for the corrected text.
            if (ScrText != null && ScrText.AutoCorrect.AutoCorrect(Text, SelectionStart, out result, out newCursorPosition))
            {
                Text = result;
                Select(newCursorPosition, 0);
            }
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

        /// <summary>
        /// Setting this to true will suppress autocorrect for this ComboBox.
        /// </summary>
        public bool DisableAutoCorrect { get; set; }

        #region Overrides
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter is swallowed only when someone handles EnterPressed; without a subscriber the
            // key behaves as usual, and base.OnKeyDown runs in both cases.
            if (e.KeyCode == Keys.Return && EnterPressed != null)
            {
                e.SuppressKeyPress = true;
                EnterPressed(this, EventArgs.Empty);
            }

            base.OnKeyDown(e);
        }
        #endregion

        /// <summary>
        /// Sets the items in the comboBox.  Does not allow duplicates.
        /// </summary>
        public void SetItems(List<string> items)
        {
            // Existing items are kept, and a value already present, including one added earlier in
            // this call, is skipped.
            foreach (var item in items)
                if (!Items.Contains(item))
                    Items.Add(item);
        }


        /// <summary>
        /// Returns the items in the comboBox, except the current text, and up to the specified number of items.
        /// </summary>
        public List<string> GetItems(int maxCount)
        {
            // Example: with Text "b", items a, b, c and maxCount 2 the result is b, a. An empty
            // Text adds nothing, so the list starts with the items.
            var items = new List<string>();
            if (Text.Length > 0)
                items.Add(Text);
            
            items.AddRange(Items.Cast<string>().Where(s => s != Text));
            
            while (items.Count > maxCount)
                items.RemoveAt(maxCount);
            
            return items;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.TextChanged += new System.EventHandler(this.ScrComboBox_TextChanged);
            this.ResumeLayout(false);
        }
    }
}
