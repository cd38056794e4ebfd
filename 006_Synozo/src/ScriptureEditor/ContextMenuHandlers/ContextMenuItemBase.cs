/*
 * Base for editor right-click menu items. Subclasses supply Name, Text and Execute. Setup stores
 * the context for later use. The defaults give no shortcut, always enabled and no icon.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Synozo.ScriptureEditor.ContextMenuHandlers
{
    public abstract class ContextMenuItemBase : IScriptureEditorRightClickMenuItem
    {
        protected RightClickMenuItemContext context;

        public abstract string Name { get; }
        public abstract string Text { get; }
        public abstract void Execute(object o, EventArgs ev);

        public virtual void Setup(RightClickMenuItemContext context)
        {
            this.context = context;
        }

        public virtual Keys Shortcut { get { return Keys.None; } }
        public virtual bool Enabled { get { return true; } }
        /// <summary>
        /// Not virtual, so subclasses cannot supply an icon.
        /// </summary>
        public Image Icon { get { return null; } }
    }
}
