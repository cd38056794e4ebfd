namespace Synozo
{
	/// <summary>
	/// Message indexes that the consistent-changes library passes to its error callback (see
	/// CCTable); the stand-in in stubs/CC uses the same value.
	/// </summary>
	public enum CC_MINERROR
	{
		MIN_BUFFER_TOO_SMALL = 1,
	}
}
