namespace Tenuto.Reader {

	using System.Xml;

    /// <summary>
    /// GrammarReaderController is used to report errors, warnings and messages
    /// while parsing.
    /// </summary>
	public interface GrammarReaderController {
		/// <summary>
		/// report an error
		/// </summary>
		void error(
			string msg,
			IXmlLineInfo location);

		/// <summary>
		/// report a warning
		/// </summary>
		void warning(
			string msg,
			IXmlLineInfo location );
	}
}
