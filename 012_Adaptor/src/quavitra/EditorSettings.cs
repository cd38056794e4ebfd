using System;
using System.Drawing;
using Adaptor;

namespace quavitra
{
	/// <summary>Looks up elements of the editor's document by id.</summary>
	public interface IDocHTML
	{
		IHTMLElement GetElementByID(string idval);
	}

	/// <summary>Character encodings a document can be given or saved in.</summary>
	public enum EncodingType
	{
		WindowsCurrent,
		ftOEM,
		Unicode,
		UTF8,
		Utf8 = UTF8,
		utf_8 = UTF8,
		UTF16,
		Utf16 = UTF16,
	}

	/// <summary>The colours and font new text is composed in, kept per editor.</summary>
	public class ComposeSettings
	{
		/// <summary>Called with the editor the settings belong to; nothing of it is kept.</summary>
		public ComposeSettings(IHtmlEditorAdaptor editor)
		{
			BackColor = Color.White;
			ForeColor = Color.Black;
		}

		public Color BackColor { get; set; }
		public Color ForeColor { get; set; }
		public Font DefaultFont { get; set; }
		public bool Enabled { get; set; }
	}

	/// <summary>Which key message a Gecko key event is turned into.</summary>
	public enum GeckoKeyConverterMode
	{
		KeyDown,
		KeyPress,
		KeyUp,
	}

	public static class utils
	{
		/// <summary>True when the editor runs on the Gecko engine.</summary>
		public static bool IsFirefox(IHtmlEditorAdaptor editor)
		{
			return editor != null && editor.IsFirefox;
		}
	}
}
