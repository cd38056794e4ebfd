/*
 * Options for an HTML editor adaptor: a forced engine choice and Firefox-specific settings.
 */
using Adaptor;
using NetLoc;
using System.Windows.Forms;

using Utilities;

namespace quavitra {
	public class HtmlEditorAdaptorOptions {
		public enum ForceEngineType {
			UseDefault, IE, Firefox,
		}
		public ForceEngineType ForceEngine;
		public FirefoxHtmlEditorOptions FirefoxOptions;
	}
}
