/*
 * Consumes Ctrl+Up and Ctrl+Down keydowns that have no Shift or Alt by returning S_OK, so the
 * editor does not act on them. Every other event returns S_FALSE and passes through.
 */
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor.EditHandlers
{
    class NextPrevVerseEditHandler : BasicEditHandler
    {
        /// <summary>
        /// Windows virtual-key codes for the up and down arrow keys.
        /// </summary>
        private const int VK_UP = 0x26;
        private const int VK_DOWN = 0x28;
        public NextPrevVerseEditHandler(FormattedEditorControl editor, EditHandlerContext context)
            : base(editor)
        {
        }

        public override int PreHandleEvent(int inEvtDispId, quavitra.IHTMLEventObj e)
        {
            if (e.EventType.Equals("keydown"))
            {
                // Handle Ctrl+Up
                if (e.keyCode == VK_UP && e.CtrlKey && !e.ShiftKey && !e.AltKey)
                {
                    return quavitra.HRESULT.S_OK;
                }
                // Handle Ctrl+Down
                else if (e.keyCode == VK_DOWN && e.CtrlKey && !e.ShiftKey && !e.AltKey)
                {
                    return quavitra.HRESULT.S_OK;
                }
            }
            return quavitra.HRESULT.S_FALSE;
        }
    }
}
