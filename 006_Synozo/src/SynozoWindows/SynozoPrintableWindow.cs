namespace Synozo.SynozoWindows
{
	/// <summary>
	/// A window that can be printed.
	/// </summary>
	public interface SynozoPrintableWindow
	{
		/// <summary>
		/// Kept apart from SynozoWindow, so only windows that can print implement it.
		/// </summary>
		void Print();
	}
}
