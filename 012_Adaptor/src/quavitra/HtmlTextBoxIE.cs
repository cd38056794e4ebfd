/*
 * Builds the editor for the IE-engine variant of HtmlTextBox, forcing the IE engine, outside
 * design mode and filling its parent.
 */
using Adaptor;

namespace quavitra
{
	public class HtmlTextBoxIE : HtmlTextBox
	{
		protected override void CreateHtmlEditorAdaptor()
        {
            var options = new HtmlEditorAdaptorOptions(){ ForceEngine = HtmlEditorAdaptorOptions.ForceEngineType.IE };
            _htmlEditor = new HtmlEditorAdaptor(options)
				{
					IsDesignMode = false,
					Dock = System.Windows.Forms.DockStyle.Fill,
					IsContextMenuEnabled = false
				};
        }
		
	}
}
