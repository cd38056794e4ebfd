namespace NetLoc
{
	/// <summary>
	/// Re-applies a localized text when the language changes. Update returns false once the
	/// target is gone, so that the localizer drops the updater.
	/// </summary>
	public interface LocUpdater
	{
		LocKey LocKey { get; }

		bool Update(Localizer localizer);
	}
}
