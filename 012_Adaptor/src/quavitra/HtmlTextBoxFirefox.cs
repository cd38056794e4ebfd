/*
 * Builds the editor for the Firefox-engine variant of HtmlTextBox, forcing the Firefox engine and
 * giving it a copy/paste implementation bound to this text box.
 */
using Adaptor;

namespace quavitra
{
    public class HtmlTextBoxFirefox : HtmlTextBox
    {
        protected override void CreateHtmlEditorAdaptor()
        {
            var firefoxOptions = new FirefoxHtmlEditorOptions() {CopyPasteImplementation = new HtmlTextBoxCopyPasteImplementation(this)};
            var options = new HtmlEditorAdaptorOptions()
                            {
                                FirefoxOptions = firefoxOptions,
                                ForceEngine = HtmlEditorAdaptorOptions.ForceEngineType.Firefox
                            };
	        // The editor starts outside design mode, fills its parent and has its built-in context
	        // menu turned off.
	        _htmlEditor = new HtmlEditorAdaptor(options)
		        {
			        IsDesignMode = false,
			        Dock = System.Windows.Forms.DockStyle.Fill,
					IsContextMenuEnabled = false
		        };
        }
    }
}
