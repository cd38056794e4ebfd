namespace Synozo.SynozoWindows
{
	/// <summary>
	/// How verses are loaded into a list window.
	/// </summary>
	public enum ListWindowLoadType
	{
		/// <summary>
		/// CreateList is 0, the default when no load type is set.
		/// </summary>
		CreateList = 0,
		AddToList = 1,
		RemoveFromList = 2,
		SharedWithList = 3,
	}
}
