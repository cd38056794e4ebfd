using System.Windows.Forms;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// This class handles the events which occur during drag-and-drop operations within the
    /// editor control.
    /// </summary>
    internal class DragDropEnabler
    {
        private bool dragFromMe;
        private bool dragInProgress;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragDropEnabler"/> class.
        /// </summary>
        /// <param name="htmlEditor">The editor control with which to associate this instance.</param>
        public DragDropEnabler(Adaptor.IHtmlEditorAdaptor htmlEditor)
        {
            // Handlers are never unhooked, so this instance lives as long as the editor holds the
            // events.
            htmlEditor.GetDropType += htmlEditor_GetDropType;
            htmlEditor.DragLeaved += htmlEditor_DragLeaved;
            htmlEditor.DragEntered += htmlEditor_DragEntered;
            htmlEditor.DragDropStarted += htmlEditor_DragDropStarted;
        }

        /// <summary>
        /// Gets a value indicating whether the control is in the process of a drag-drop operation.
        /// This property is available even if this instance does not have drag-n-drop enabled.
        /// </summary>
        public bool DragInProgress
        {
            get { return dragInProgress; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether drag-and-drop operations are permitted in
        /// the editor control. The default is <see langword="false"/>.
        /// </summary>
        public bool EnableDragAndDrop
        {
            get;
            set;
        }

        private DragDropEffects htmlEditor_GetDropType(DataObject dataObject, System.Drawing.Point screenPoint)
        {
            // Called when the drop type is asked for, which is taken as the point where the drag
            // over this editor is no longer in progress.
            dragInProgress = false;
            bool fromMe = dragFromMe;
            dragFromMe = false;
            if (!EnableDragAndDrop)
                return DragDropEffects.None;

            // If a cut or a copy to me, both, because which one was called depends on the drag
            // type accepted. If the move was accepted, the view calls the edit cut and the edit
            // paste is already in the clipboard. If the copy was accepted, the view calls copy
            // and nothing further is done and when the mouse button is released, I do the paste
            // think, if it falls on my window.
            DragDropEffects retVal = DragDropEffects.Copy;
            // Move is offered only when the drag began in this editor, so text dragged in from
            // outside is always copied.
            if (fromMe)
                retVal |= DragDropEffects.Move;
            return retVal;
        }

        private void htmlEditor_DragLeaved()
        {
            dragInProgress = false;
            // Leaving the editor forgets the drag source. A drag that comes back in is then
            // treated as external and offered Copy only.
            dragFromMe = false;
        }

        private bool htmlEditor_DragDropStarted()
        {
            // This is the only place that marks a drag as coming from this editor. It stays set
            // until the drag leaves or is dropped.
            dragFromMe = true;
            return true; // this is ignored by the C# wrapper
        }

        private DragDropEffects htmlEditor_DragEntered(DataObject dataObject,
            System.Drawing.Point screenPoint)
        {
            // Only Unicode text is accepted. Any other format, or drag-and-drop being disabled,
            // refuses the drop and leaves DragInProgress unchanged.
            if (!EnableDragAndDrop || !dataObject.GetDataPresent(DataFormats.UnicodeText))
                return DragDropEffects.None;
            dragInProgress = true;
            // If a cut or a copy to me, both, because which one was called depends on the drag
            // type accepted. If the move was accepted, the view calls the edit cut and the edit
            // paste is already in the clipboard. If the copy was accepted, the view calls copy
            // and nothing further is done and when the mouse button is released, I do the paste
            // think, if it falls on my window.
            var retVal = DragDropEffects.Copy;
            if (dragFromMe)
                retVal |= DragDropEffects.Move;
            return retVal;
        }
    }
}
