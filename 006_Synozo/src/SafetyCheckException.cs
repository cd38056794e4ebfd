using System;

namespace Synozo
{
	/// <summary>
	/// Refuses an operation that would harm a project (e.g. writing a read-only text); the
	/// message is shown to the user as it is.
	/// </summary>
	public class SafetyCheckException : Exception
	{
		public SafetyCheckException(string message) : base(message)
		{
		}
	}
}
