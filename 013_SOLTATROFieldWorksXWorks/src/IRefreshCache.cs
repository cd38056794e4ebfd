using SOLTATRO.Utils;

namespace SOLTATRO.FieldWorks.XWorks
{
	/// <summary>
	/// An interface for refreshing the data held in a cache.
	/// </summary>
	internal interface IRefreshCache : IRefreshable
	{
		/// <summary>
		/// Refresh the cache.
		/// </summary>
		void Refresh();
	}
}
