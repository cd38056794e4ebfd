namespace Synozo
{
	/// <summary>
	/// Delegate called when data within a write scope changes.
	/// </summary>
	public delegate void ChangeListenerDelegate(WriteLock writeLock, WriteScope writeScope);
}
