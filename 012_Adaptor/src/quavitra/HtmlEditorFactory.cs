/*
 * Chooses which HTML engine backs the editor control and builds it. Firefox is chosen on Linux, or
 * when the ENGINE environment variable contains "firefox" in any letter case; otherwise IE is
 * chosen. Create lets the options override that default and then hands the back reference and
 * options to the matching creator.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Adaptor;



namespace quavitra
{
	public class HtmlEditorFactory
	{
		public static bool IsFireFox()
		{
			if (Utilities.Platform.IsLinux)
				return true;

			var engine = Environment.GetEnvironmentVariable("ENGINE");

			if (engine == null)
				return false;

			// The match ignores case and looks anywhere in the value, so "FireFox" and
			// "gecko-firefox" both select Firefox.
			if (engine.ToLowerInvariant().Contains("firefox"))
			{
				return true;
			}

			return false;
		}

		public static bool IsIE()
		{
			return !IsFireFox();
		}

		// Factory method for creating a particular implementation class
		internal static IHtmlEditorAdaptor Create(IManuallyInvokedEventForwarder adaptorBackReference, HtmlEditorAdaptorOptions htmlEditorOptions)
		{
			// With null options or ForceEngine set to UseDefault, the environment choice stands;
			// otherwise Firefox is used only when ForceEngine is Firefox, and any other forced
			// value selects IE.
			bool firefox = IsFireFox();

			// See if the caller has chosen a particular HTML engine
			if (htmlEditorOptions != null && htmlEditorOptions.ForceEngine != HtmlEditorAdaptorOptions.ForceEngineType.UseDefault)
				firefox = htmlEditorOptions.ForceEngine == HtmlEditorAdaptorOptions.ForceEngineType.Firefox;

			if (firefox)
				return FirefoxHtmlControlCreator.Create(adaptorBackReference, htmlEditorOptions);
			else
				return IEHtmlControlCreator.Create(adaptorBackReference, htmlEditorOptions);
		}
	}
}
