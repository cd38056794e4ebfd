using System.Windows.Forms;

namespace Synozo
{
	/// <summary>
	/// Modules are used in SynozoForm to help configure the form and add things to the View menu or whatever
	/// they feel like (I mean, after all, they could just delete all the view menu), so they must be careful
	/// with their resource id lookups.
	/// </summary>
	public interface Module
	{
		/// <summary>
		/// Gives the module a chance to configure the form once it is created
		/// </summary>
		void FormCreated( Form form );
	}
}
