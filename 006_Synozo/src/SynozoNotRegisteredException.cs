using System;

namespace Synozo
{
	/// <summary>
	/// The user is not registered, and the operation (e.g. opening a resource text) needs it.
	/// </summary>
	public class SynozoNotRegisteredException : Exception
	{
		public SynozoNotRegisteredException() : base("Synozo is not registered")
		{
		}
	}
}
