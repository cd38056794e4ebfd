/*
 * Puts a SearchScrTextBox on tool strips, menu strips and status strips. The constructor creates
 * the hosted control and subscribes to its SearchPerformed event, which this item raises again
 * with itself as sender. PromptText, SearchText and ScrText read and write the hosted control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Host for the ScrTextBox.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip |
                                       ToolStripItemDesignerAvailability.MenuStrip |
                                       ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripSearchScrTextBox : ToolStripControlHost
    {
        public ToolStripSearchScrTextBox()
            : base(new SearchScrTextBox())
        {
            SearchScrTextBoxControl.SearchPerformed += new EventHandler(SearchScrTextBoxControl_SearchPerformed);
        }

        public event EventHandler SearchPerformed;

        public string PromptText
        {
            get
            {
                return SearchScrTextBoxControl.PromptText;
            }
            set
            {
                SearchScrTextBoxControl.PromptText = value;
            }
        }

        [Browsable(false), ReadOnly(true)]
        public string SearchText
        {
            get
            {
                return SearchScrTextBoxControl.SearchText;
            }
            set
            {
                SearchScrTextBoxControl.SearchText = value;
            }
        }

        [Browsable(false), ReadOnly(true)]
        public ScrText ScrText
        {
            get
            {
                return SearchScrTextBoxControl.ScrText;
            }
            set
            {
                SearchScrTextBoxControl.ScrText = value;
            }
        }

        /// <summary>
        /// The hosted control is the SearchScrTextBox passed to the base constructor, so the
        /// as-cast yields that instance.
        /// </summary>
        public SearchScrTextBox SearchScrTextBoxControl
        {
            get
            {
                return Control as SearchScrTextBox;
            }
        }

        private void SearchScrTextBoxControl_SearchPerformed(object sender, EventArgs e)
        {
            // Handlers of this item see the item, not the inner text box, as sender; nothing is
            // raised when no one has subscribed.
            if (SearchPerformed != null)
                SearchPerformed(this, EventArgs.Empty);
        }
    }
}
