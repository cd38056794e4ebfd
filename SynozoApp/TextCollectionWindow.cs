using System;
using System.Windows.Forms;
using NetLoc;
using Synozo.ScriptureEditor;
using Synozo.TextCollection;

namespace Synozo
{
	/// <summary>
	/// The window of Window > Text Collection: the chosen projects' verse at the reference of the
	/// main window's editor, side by side (TextCollectionControl, with the Preview view for the
	/// text opened below). The projects are chosen when it opens, and again from its context menu.
	/// </summary>
	public class TextCollectionWindow : Form
	{
		private readonly ScriptureEditorControl editor;
		private readonly TextCollectionControl collection = new TextCollectionControl { Name = "collection", Dock = DockStyle.Fill };

		public TextCollectionWindow(ScriptureEditorControl editor, ScriptureViewSource viewSource)
		{
			this.editor = editor;
			Name = "TextCollectionWindow";
			Text = Localizer.Str("Text Collection");
			Width = 500;
			Height = 450;
			Controls.Add(collection);
			// The projects are chosen before the window first shows, so that it paints with them.
			Load += (s, e) => { collection.Setup(viewSource); FollowEditor(this, EventArgs.Empty); collection.SelectTexts(); };
			editor.ReferenceChanged += FollowEditor;
			FormClosed += (s, e) => editor.ReferenceChanged -= FollowEditor;
			Localizer.Ctrl(this);
		}

		public TextCollectionControl Collection
		{
			get { return collection; }
		}

		private void FollowEditor(object sender, EventArgs e)
		{
			if (editor.Reference == null)
				return;
			collection.Reference = editor.Reference;
			collection.Reload();
		}
	}
}
