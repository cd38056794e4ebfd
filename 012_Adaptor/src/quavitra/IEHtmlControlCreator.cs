/*
 * Creates an HtmlEditor whose AdaptorBackReference is the given event forwarder, returned as an
 * IHtmlEditorAdaptor.
 */
using Adaptor;

namespace quavitra
{
	public static class IEHtmlControlCreator
	{
		internal static IHtmlEditorAdaptor Create(IManuallyInvokedEventForwarder adaptorBackReference, HtmlEditorAdaptorOptions htmlEditorOptions)
		{
			return new HtmlEditor()
			{
				AdaptorBackReference = adaptorBackReference,
			};
		}
	}
}
