using System;

namespace Synozo.SynozoWindows
{
	/// <summary>
	/// Thrown when a window cannot be brought back from its memento (e.g. a notes list whose
	/// projects are all gone); the window has closed itself.
	/// </summary>
	public class RestoreMementoException : Exception
	{
	}
}
