using System.Windows.Forms;
using Utilities.Winforms;
using Utilities;
using quavitra;
using Synozo.FormattedEditor.Properties;
using Adaptor;

namespace Synozo.FormattedEditor
{
    /// <summary>
    /// Event raised on any edit when editor is readonly (might be invoked more than once
    /// for a single readonly attempt). For keydown and keypress events, it might be invoked
    /// both before the key is handled and after, so handlers can't assume it means the change
    /// was vetoed or, conversely, that it was allowed and will be processed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args">Additional information; in keypress case, the event handler gets
    /// information how the underlying editing logic is going to process the event.</param>
    /// <param name="forKeyPress">true if it applies to a key press, false if not.</param>
    public class ReadOnlyEditHandler: BasicEditHandler
    {
        /// <summary>
        /// Signature for a delegate that can handle a BeforeReadOnlyEnforced notification.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public delegate void ReadonlyEnforcedDelegate(object sender, ReadonlyEnforcedEventArgs args);

        /// <summary>
        /// Event handlers will be called before the readonly handler is notified. Generally used to set
        /// a flag telling us we did something whether it succeeded or not.
        /// </summary>
        public event ReadonlyEnforcedDelegate BeforeReadOnlyEnforced;

        /// <summary>
        /// Read on every call of PreHandleEvent and TranslateAccelerator, so changing it takes
        /// effect on the next event with no reattaching.
        /// </summary>
        private bool readOnly;
        public ReadOnlyEditHandler(FormattedEditorControl editorControl, bool readOnly)
            : base(editorControl)
        {
            this.readOnly = readOnly;
        }

        public bool ReadOnly
        {
            get { return readOnly; }
            set { readOnly = value; }
        }

        /// <summary>
        /// True only for keydown and keypress events that could change text. Navigation, Ctrl-A,
        /// Ctrl-C, Alt-X, Alt-Tab, Alt-~ and zoom shortcuts return false, so a read-only document
        /// can still be browsed, copied and zoomed. Every other event type returns false.
        /// </summary>
        public static bool IsEditEvent(IHTMLEventObj e)
        {
            if (e.EventType == "keydown" || e.EventType == "keypress")
            {
                // Shouldn't be firing for ctrl key by itself
                if (e.keyCode == (int) Keys.ControlKey) return false;
                // Shouldn't be firing for windows key by itself
                if (e.keyCode == (int)Keys.LWin) return false;
                // navigation keys don't modify text
                if (e.keyCode >= (int)Keys.Left && e.keyCode <= (int)Keys.Down) return false;
                if (e.keyCode == (int)Keys.PageUp || e.keyCode == (int)Keys.PageDown) return false;
                // Ctrl-A selects all (readonly)
                if (e.CtrlKey && !e.ShiftKey && !e.AltKey && e.keyCode == (int)Keys.A) return false;
                // Ctrl-C copies
                if (e.CtrlKey && !e.ShiftKey && !e.AltKey && e.keyCode == (int)Keys.C) return false;
                // Alt-X activates menus in IE
                if (e.AltKey && !e.ShiftKey && !e.CtrlKey && e.keyCode == (int)Keys.X) return false;
                // Home and end keys
                if (e.keyCode == (int)Keys.End || e.keyCode == (int)Keys.Home) return false;
                // Alt-Tab and Alt-~ navigate
                if (e.AltKey && !e.CtrlKey)
                {
                    if (e.keyCode == (int)Keys.Tab || e.keyCode == (int)Keys.Oemtilde) return false;
                }
                // Ctrl plus any key that FormZoomer maps to a zoom action only rescales the view,
                // so it passes through.
                if (e.CtrlKey && !e.AltKey &&
                    FormZoomer.ZoomAction.None != FormZoomer.InterpretKeyCode((Keys)e.keyCode))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns S_OK to swallow an edit event and S_FALSE to let the editor process it. When not
        /// read-only, everything passes.
        /// </summary>
        public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
        {
            if (!readOnly)
                return HRESULT.S_FALSE;
            if (IsEditEvent(e))
            {
                if (BeforeReadOnlyEnforced != null)
                    BeforeReadOnlyEnforced(this, new ReadonlyEnforcedEventArgs(e.EventType == "keypress"));
                // Checked again after the handlers run because a BeforeReadOnlyEnforced handler
                // may clear ReadOnly, and then the edit goes through.
                if (readOnly)
                    return HRESULT.S_OK;
            }
            return HRESULT.S_FALSE;
        }

        public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
        {
            if (!readOnly)
                return HRESULT.S_FALSE;
            // Under Firefox keydown always passes here, so only keypress can be blocked. This
            // keeps one key press from being vetoed twice.
            if (utils.IsFirefox(htmlEditor) && e.EventType == "keydown")
                return HRESULT.S_FALSE; // Doesn't seem to be an easy way to tell which of keydown and keypress that
            // Mozilla sends us we want to process.
            if (IsEditEvent(e))
            {
                if (BeforeReadOnlyEnforced != null)
                    BeforeReadOnlyEnforced(this, new ReadonlyEnforcedEventArgs(false));
                // Same recheck as in PreHandleEvent, since a handler may have turned read-only
                // off.
                if (readOnly)
                {
                    return HRESULT.S_OK;
                }
            }
            return HRESULT.S_FALSE;
        }
    }

    /// <summary>
    /// Additional information available to a ReadonlyEnforced handler.
    /// </summary>
    public class ReadonlyEnforcedEventArgs
    {
        /// <summary>true if it applies to a key press, false if not.</summary>
        public readonly bool ForKeyPressed;

        internal ReadonlyEnforcedEventArgs(bool forKeyPress)
        {
            ForKeyPressed = forKeyPress;
        }
    }
}
