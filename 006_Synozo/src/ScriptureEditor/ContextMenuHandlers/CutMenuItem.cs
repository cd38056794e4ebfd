/*
 * Right-click "Cut" item with the Ctrl+X shortcut. Its Text is localized, while Name stays a fixed
 * identifier.
 */
using System;
using System.Windows.Forms;
using NetLoc;

namespace Synozo.ScriptureEditor.ContextMenuHandlers
{
    public class CutMenuItem : ContextMenuItemBase
    {
        public override Keys Shortcut { get {return Keys.X | Keys.Control; }}

        public override string Text { get { return Localizer.Str("Cut"); }}

        public override string Name { get {return "ContextMenuCut"; }}

        public override void Execute(object o, EventArgs ev) { }
    }
}
