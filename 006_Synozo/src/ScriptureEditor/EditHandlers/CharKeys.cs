namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Key codes the edit handlers compare an event's keyCode with.
	/// </summary>
	public enum CharKeys
	{
		BACKSPACE = 8,
		SPACE = 32,
		DELETE = 46
	}
}
