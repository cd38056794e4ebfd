using System;
using System.ComponentModel;
using System.Windows.Forms;
using NetLoc;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Presents a TextBox that will automatically show the search text, after the user stops typing.
    /// </summary>
    public class SearchScrTextBox : ScrTextBox
    {
        #region Member data

        System.Windows.Forms.Timer uiTimer;
        IContainer components;
        /// <summary>
        /// While set, text changes come from this control and must not restart the search timer.
        /// </summary>
        bool changingText;      // Keep track of whether this control is initiating a change to the display
        bool empty = true;      // Keeps track of whether this control is displaying only the prompt text
        bool entered;           // Keeps track of whether this control has the focus
        string promptText = ""; // Contains text to display when the control doesn't have the focus, and the search text is empty

        public event EventHandler SearchPerformed;

        #endregion

        public SearchScrTextBox()
        {
            InitializeComponent();

            promptText = Localizer.Str("Search");
            // Showing the prompt is not user typing, so it must not trigger a search.
            changingText = true;
            Text = promptText;
            changingText = false;
            ForeColor = System.Drawing.Color.Gray;
        }

        /// <summary>
        /// Sets the text that should be shown when the control doesn't have focus and the
        /// search text is empty.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public string PromptText
        {
            get
            {
                return promptText;
            }
            set
            {
                promptText = value;
                // The prompt replaces the shown text only while the box holds no search text.
                if (empty)
                {
                    changingText = true;
                    Text = promptText;
                    changingText = false;
                }
            }
        }

        /// <summary>
        /// Gets and sets the current search text
        /// </summary>
        public string SearchText
        {
            get
            {
                // While the prompt is showing, SearchText is empty rather than the prompt.
                return !empty || entered ? Text : "";
            }
            set
            {
                empty = (value == "");
                // Unlike the other text changes this one is not guarded, so setting SearchText
                // restarts the search timer.
                Text = (!empty || entered) ? value : promptText;
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uiTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.uiTimer.Interval = 1000;
            this.uiTimer.Tick += new System.EventHandler(this.uiTimer_Tick);
            this.TextChanged += new System.EventHandler(this.SearchScrTextBox_TextChanged);
            this.EnterPressed += new System.EventHandler(this.SearchScrTextBox_EnterPressed);
            this.Leave += new System.EventHandler(this.SearchScrTextBox_Leave);
            this.Enter += new System.EventHandler(this.SearchScrTextBox_Enter);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
          if (disposing && (this.components != null))
          {
            this.components.Dispose();
          }
          // Stops the timer so no Tick fires on a disposed control.
          this.uiTimer.Stop();
          base.Dispose(disposing);
        }

        // Called when the control gains the input focus
        private void SearchScrTextBox_Enter(object sender, System.EventArgs e)
        {
            entered = true;
            // On focus the prompt is cleared so the user types into an empty box.
            if (empty)
            {
                ForeColor = System.Drawing.Color.Black;
                try
                {
                    changingText = true;
                    Text = "";
                }
                finally
                {
                    changingText = false;
                }
            }
        }

        // Called when the control loss the input focus
        private void SearchScrTextBox_Leave(object sender, System.EventArgs e)
        {
            entered = false;
            // Leaving with nothing typed shows the prompt again in gray.
            if (Text == "")
            {
                empty = true;
                ForeColor = System.Drawing.Color.Gray;
                try
                {
                    changingText = true;
                    Text = promptText;
                }
                finally
                {
                    changingText = false;
                }
            }
            else
                empty = false;
        }

        // Called when the user presses Enter
        private void SearchScrTextBox_EnterPressed(object sender, System.EventArgs e)
        {
            // Stops the pending delayed search so Enter does not cause a second one.
            uiTimer.Stop();
            if (SearchPerformed != null)
                SearchPerformed(this, EventArgs.Empty);
        }

        // Called when the timer expires
        private void uiTimer_Tick(object sender, System.EventArgs e)
        {
            uiTimer.Stop();
            if (SearchPerformed != null)
                SearchPerformed(this, EventArgs.Empty);
        }

        // Called when the search text or prompt text changes
        private void SearchScrTextBox_TextChanged(object sender, System.EventArgs e)
        {
            // Don't allow changing the text to stop or restart the timer
            if (!changingText)
            {
                // Stop then Start restarts the full interval on each keystroke.
                uiTimer.Stop();
                uiTimer.Start();
            }

            // Change the background color to highlight the fact that the search text is not empty
            BackColor = SearchText == "" ? System.Drawing.Color.White : System.Drawing.Color.LightBlue;
        }
    }
}
