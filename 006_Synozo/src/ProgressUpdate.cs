namespace Synozo
{

	/// <summary>
	/// Definitions for implementing a method or delegate for updating a progress bar
	/// as files are downloaded in SynozoForm..
	/// The delegate can be used as a callback by routines doing lengthy I/O operations such as downloading
	/// potentially a number of big files.
	/// </summary>
	/// <param name="max">If max > 0, update the progress bar with its maximum set to max.  
	///	If max is 0, just do usual progress bar processing.
	///	If the max is -1, signal done (used by callbacks that do potentially long-running things).
	///	If max is 99999, the caller cancelled the operation.
	///	</param>
	public delegate void Tick1(int max);
}
