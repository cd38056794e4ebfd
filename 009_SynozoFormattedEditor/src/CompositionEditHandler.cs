namespace Synozo.FormattedEditor
{
	#region Using

	using Adaptor;
	using quavitra;

	#endregion

	/// <summary>
	/// Enables/disables reformatting when composing WS latin based text into tiny nonlatin text.
	/// </summary>
	public class CompositionEditHandler : BasicEditHandler
	{
		public CompositionEditHandler(FormattedEditorControl editorControl) : base(editorControl)
		{
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			// Reformatting is paused while an input-method composition is open and resumed when it
			// ends, so that text still being composed is not reformatted.
			if (e.EventType == "startComposition")
				editorControl.DisableReformat();
			if (e.EventType == "endComposition")
				editorControl.EnableReformat();
			return HRESULT.S_FALSE;
		}
	}
}
