/*
 * Contract for putting a saved selection back into an HTML editor adaptor.
 */
using Utilities;

namespace Synozo.FormattedEditor
{
	public interface SelectionRestorer
	{
		void Restore(Adaptor.IHtmlEditorAdaptor editor);
	}
}
