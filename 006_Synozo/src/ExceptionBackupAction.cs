using System.Collections.Generic;

namespace Synozo
{
	/// <summary>
	/// Delegate for an action that backs up data and returns a list of strings.
	/// </summary>
	public delegate List<string> ExceptionBackupAction();
}
