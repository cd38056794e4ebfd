namespace Synozo
{
	/// <summary>
	/// Delegate that returns the localized form of a string.
	/// </summary>
	public delegate string LocalizeStringDelegate(string NonlocalizedString);
}
