/*
 * Right-click item for inserting a verse number, bound to Ctrl+K. Its display text is localized,
 * and its Name is a fixed identifier.
 */
using System;
using System.Windows.Forms;
using NetLoc;

namespace Synozo.ScriptureEditor.ContextMenuHandlers
{
    public class InsertVerseMenuItem : ContextMenuItemBase
    {
        public override Keys Shortcut {get { return Keys.K | Keys.Control; }}

        public override string Text {get { return Localizer.Str("Insert Verse Number"); }}

        public override string Name {get { return "ContextMenuInsertVerse"; }}

        public override void Execute(object o, EventArgs ev) { }
    }
}
