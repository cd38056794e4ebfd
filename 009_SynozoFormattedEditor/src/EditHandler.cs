using System.Windows.Forms;
using quavitra;

namespace Synozo.FormattedEditor
{
	/// <summary>
	/// We want to call some code when a user performs certain editting actions such as
	/// deleting a row, deleting a note, etc. For such a function we need to use a IHTMLElementBehaviorFactory
	/// but there can only be one of those associated with the htmleditor object. So we use a
	/// single looked up function to implement all the selected ones.
	/// </summary>
	public interface EditHandler : IHTMLEditDesigner
	{
		///<summary>
		/// Called from UIElementDeletion when there is no exception, and also in UIElementDeletion.RemoveAsSynozoDidNotInitiateDeletion
		/// which is the fallback to try to cover cases where a user's action deletes something.
		///</summary>
		void Bind();
		///<summary>
		/// The two choices for calling Register are UIElementDeletion.AfterXmlDeleted (just after the Xml deletion)
		/// and UIElementDeletionHandler.HandleDelete -- catching exceptions thrown by Xml deletion.
		///</summary>
		void Register();
		/// <summary>
		/// Get rid of references to this object/releases any resources it is holding that would not be released automatically.
		/// </summary>
		void Unbind();
	}
}
