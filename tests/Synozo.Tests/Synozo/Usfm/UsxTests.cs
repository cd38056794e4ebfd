/*
 * Checks the USFM to USX conversion and its reverse. ToUsx writes into an XmlDocument through a
 * navigator writer, and the using block closes that writer before the document is read. The
 * round-trip test saves the exported book to a file, imports it into a second project and compares
 * both books after normalizing, so whitespace differences do not count.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// A book's USFM exported to USX, and a USX file imported back into a project.
	/// </summary>
	[Collection("Projects")]
	public class UsxTests : IDisposable
	{
		private readonly UsfmFolder folder = new UsfmFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private XmlDocument ToUsx(string usfm)
		{
			XmlDocument doc = new XmlDocument();
			using (XmlWriter writer = doc.CreateNavigator().AppendChild())
			{
				UsfmToUsx.ConvertToXmlWriter(folder.Stylesheet, UsfmToken.Tokenize(folder.Stylesheet, usfm), writer);
			}
			return doc;
		}

		[Fact]
		public void BookBecomesUsxElements()
		{
			XmlDocument usx = ToUsx(UsfmFolder.Matthew);

			Assert.Equal("MAT", usx.SelectSingleNode("/usx/book/@code").Value);
			Assert.Equal(2, usx.SelectNodes("/usx/chapter").Count);
			Assert.Equal("Lord", usx.SelectSingleNode("/usx/para[@style='p']/char[@style='nd']").InnerText);
			XmlNode note = usx.SelectSingleNode("//note[@style='f']");
			Assert.Equal("+", note.Attributes["caller"].Value);
			// fr has no end marker in the source, so it is written with closed set to false.
			Assert.Equal("false", note.SelectSingleNode("char[@style='fr']/@closed").Value);
			XmlNode figure = usx.SelectSingleNode("//figure");
			Assert.Equal("The caption", figure.InnerText);
			Assert.Equal("pic.jpg", figure.Attributes["file"].Value);
			// The verse bridge keeps its whole range as the number attribute.
			Assert.Equal("2-3", usx.SelectSingleNode("(//verse)[last()]/@number").Value);
		}

		[Fact]
		public void TablesAndSidebarsBecomeTheirOwnElements()
		{
			XmlDocument usx = ToUsx("\\esb \\cat People\\cat* \\p a \\esbe \\tr \\th1 H \\tcr2 2");

			Assert.Equal("People", usx.SelectSingleNode("/usx/sidebar/@category").Value);
			Assert.Equal("a ", usx.SelectSingleNode("/usx/sidebar/para").InnerText);
			Assert.Equal("end", usx.SelectSingleNode("/usx/table/row/cell[@style='tcr2']/@align").Value);
		}

		[Fact]
		public void ExportedUsxImportsBackToTheSameBook()
		{
			// A second, empty project is created and the folder is initialized again so
			// ScrTextCollection can find TWO.
			folder.Folder.WriteProject("TWO", "");
			folder.Folder.Initialize();
			string usxPath = Path.Combine(folder.Path, "MAT.usx");
			ToUsx(UsfmFolder.Matthew).Save(usxPath);
			ScrText two = ScrTextCollection.Get("TWO");

			int bookNum = new UsxImporter(two).ImportFile(usxPath);

			Assert.Equal(40, bookNum);
			Assert.Equal(UsfmToken.NormalizeUsfm(folder.Stylesheet, UsfmFolder.Matthew, false),
				UsfmToken.NormalizeUsfm(folder.Stylesheet, ScrTextCollection.Get("TWO").GetText(40), false));
		}

		[Fact]
		public void UsxThatIsNotXmlIsReportedWithItsPath()
		{
			string path = Path.Combine(folder.Path, "bad.usx");
			// The file is cut off inside a tag, so it is not well-formed XML.
			File.WriteAllText(path, "<usx><book");

			UsxImporterException e = Assert.Throws<UsxImporterException>(() => new UsxImporter(folder.ScrText).ImportFile(path));

			// The importer's exception carries the path of the file that failed.
			Assert.Equal(path, e.FileName);
		}
	}
}
