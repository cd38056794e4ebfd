using Adaptor;

namespace quavitra
{
	public static class FirefoxHtmlControlCreator
	{
		/// <summary>
		/// Creates the Gecko editor with the back reference used to forward events. Options the
		/// caller supplies override the editor's defaults.
		/// </summary>
		internal static IHtmlEditorAdaptor Create(IManuallyInvokedEventForwarder adaptorBackReference, HtmlEditorAdaptorOptions htmlEditorOptions)
		{
			var options = new FirefoxHtmlEditorOptions
			{
				Debug = false,
				Graphite = true,
				SimulatedBeforeNavigate = true,
				WhiteSpacePreWrap = true,
				CacheX11InputFocus = true,
				EnableFindDialog = false,
			};
			if (htmlEditorOptions != null && htmlEditorOptions.FirefoxOptions != null)
				options.ApplyOptions(htmlEditorOptions.FirefoxOptions);

			return new FirefoxHtmlEditor(options)
			{
				AdaptorBackReference = adaptorBackReference,
			};
		}
	}
}
