using System;
using System.Windows.Forms;
using System.Drawing;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Defines a custom right click menu item for use in the Generic Scripture Editor.
	/// </summary>
	public interface IScriptureEditorRightClickMenuItem
	{ 
		/// <summary>
		/// Receives the right-click context, which the other members may depend on, so it comes
		/// first.
		/// </summary>
		void Setup(RightClickMenuItemContext context);

		Keys Shortcut { get; }
		
		String Text { get; }

		bool Enabled { get; }
		
		String Name { get; }
		
		Image Icon { get; }
		
		/// <summary>
		/// Matches the EventHandler signature so it can be wired to a menu item's Click; items with
		/// sub items receive one of SubMenuItemNames to tell which was chosen.
		/// </summary>
		void Execute(Object o, EventArgs ev);
	}

	/// <summary>
	/// Defines a custom right click menu item for use in the Generic Scripture Editor
	/// that creates a submenu.
	/// </summary>
	public interface IScriptureEditorRightClickMenuItemWithSubItems : IScriptureEditorRightClickMenuItem
	{
		/// <summary>
		/// The list of submenu item names, to be passed to Execute to determine
		/// which submenu item was selected. Null if there is no submenu.
		/// </summary>
		string[] SubMenuItemNames
		{
			get;
		}
	}
}
