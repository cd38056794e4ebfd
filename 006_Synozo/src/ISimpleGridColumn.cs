using System;
using System.Windows.Forms;

namespace Synozo
{
	#region ISimpleGridColumn interface
	/// <summary>
	/// Defines the available user methods for a SimpleGridColumn.
	/// </summary>
	public interface ISimpleGridColumn
	{
		/// <summary>
		/// Delegate for LateSetup.
		/// Some InitializeCell methods may not be easy to set up in
		/// the constructor for the grid column, but might be easier
		/// to set up after the grid is constructed and initialized.
		/// To to this, implement this method for any special setup 
		/// beyond what is done in the constructor.  Will get called before
		/// the grid is drawn or LoadData is called.
		/// </summary>
		void LateSetup();
	}
	#endregion
}
