/*
 * Imports a USX book into a project by turning the XML into USFM text and handing it to the
 * project's SFM importer. The XML is loaded and converted to USFM, then normalized with the
 * project's stylesheet and text direction. The result is split into books, and each book is
 * imported into the same book number of the project.
 */
using System.IO;
using System.Xml.XPath;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Linq;

namespace Synozo {
	public class UsxImporter {
		private readonly ImportSfmText _sfmImporter;
		private readonly ScrText _scrText;

		public UsxImporter(ScrText scrText)
		{
			_sfmImporter = new ImportSfmText(scrText);
			_scrText = scrText;
		}

		public int ImportFile(string path) {
			string usx = File.ReadAllText(path, Encoding.UTF8);
			return ImportText(usx, path);
		}

		// Reads USX XML and returns the number of the imported book.
		// Throws UsxImporterException if the USX text couldn't be read or is not USX.
		public int ImportText(string text, string path) {
			string fragmented;
			XmlDocument doc;
			try {
				doc = new XmlDocument();
				// With no resolver, the document does not fetch external resources such as DTDs
				// while loading.
				doc.XmlResolver = null;
				doc.LoadXml (text);
				// The XPath predicate false() matches no element, so no element is picked out, and
				// only the USFM returned in fragmented is used.
				UsxFragmenter.FindFragments (doc.CreateNavigator (), "*[false()]", out fragmented);
			} catch (System.Exception e) {
				throw new UsxImporterException(e.Message, path);
			} 

			var raw = UsfmToken.NormalizeUsfm(_scrText.ScrStylesheet (1), fragmented, false, _scrText.RightToLeft);

			var fileInfo = new List<PtwFileInfo>();
			_sfmImporter.ExtractBooks (raw, fileInfo, "");

		    if (fileInfo.Count == 0)
		        return 0;

		    // Only the first extracted book's number is returned, even when several books were
		    // found and imported.
		    int importedBookNum = fileInfo[0].BookNum;
            
	        List<SourceAndDestFileInfo> sourceAndDestFileInfo = fileInfo.Select(x => new SourceAndDestFileInfo
	        {
	            SourceFile = x,
	            DestFile = new PtwFileInfo(_scrText, x.BookNum),
	            IncludeThisFile = true
	        }).ToList();

	        _sfmImporter.ImportBooks (sourceAndDestFileInfo, true);

            return importedBookNum;
		}
    }
	
	public class UsxImporterException : System.Exception {
		private string fileName;

		public UsxImporterException(string message, string fileName) : base (message)
		{
			this.fileName = fileName;
		}

		public string FileName { get { return fileName; }  }
	}
}
