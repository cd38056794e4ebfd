/*
 * A test form with HTML source in a text box on the left, which is reloaded into the editor
 * adaptor on the right after every edit.
 */
using System;
using System.Windows.Forms;

namespace quavitra.Tools
{
	public partial class HtmlTestTool : Form
	{
		private const string _defaultHtmlDocument = "<html>\n<body>\n<p>hello world<p>\n</body>\n</html>";

		public HtmlTestTool()
			: this(_defaultHtmlDocument)
		{
		}

		public HtmlTestTool(string initialHtml)
		{
			InitializeComponent();
			Text = HtmlEditorFactory.IsFireFox() ? "Firefox Rendering on" : "IE Rendering on";
			if (initialHtml != null)
			{
				// Strips \r, then maps \n to Environment.NewLine, so "a\r\nb" and "a\nb" both show
				// as two lines in the multiline text box.
				initialHtml = initialHtml.Replace("\r", string.Empty).Replace("\n", Environment.NewLine);
			}
			// A null argument falls back to the default document, and setting Text fires
			// textBox1_TextChanged, which performs the first load.
			textBox1.Text = initialHtml ?? _defaultHtmlDocument;
		}

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			htmlEditorAdaptor1.LoadDocument(textBox1.Text);
		}
	}
}
