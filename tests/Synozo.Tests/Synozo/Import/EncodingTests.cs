/*
 * Checks that a project's Encoding setting decides how its book files become text and back: a code
 * page number, a mapping file read through TECKitWrapper, or mapin.cct and mapout.cct tables
 * applied on reading and writing. The Project helper writes an empty Matthew, swaps the Encoding
 * value in ABC.ssf, writes raw bytes as the book file and only then initializes, so the project
 * loads with the new setting.
 */
using System;
using System.IO;
using System.Text;
using Synozo.Tests.Synozo.Projects;
using Xunit;

namespace Synozo.Tests.Synozo.Import
{
	/// <summary>
	/// Projects whose text is stored in a code page, through a mapping file (the TECkit stand-in)
	/// or with mapin/mapout tables (the consistent-changes stand-in).
	/// </summary>
	[Collection("Projects")]
	public class EncodingTests : IDisposable
	{
		private readonly ProjectsFolder folder = new ProjectsFolder();

		public void Dispose()
		{
			folder.Dispose();
		}

		private ScrText Project(string encoding, byte[] matthew)
		{
			folder.WriteProject("ABC", "", "MAT", "");
			string ssf = Path.Combine(folder.Path, "ABC.ssf");
			// WriteProject writes 65001; the Replace puts the given value in its place, and if
			// that element text ever differed nothing would change and the project would stay at
			// 65001.
			File.WriteAllText(ssf, File.ReadAllText(ssf).Replace("<Encoding>65001</Encoding>", "<Encoding>" + encoding + "</Encoding>"));
			File.WriteAllBytes(folder.BookFile("ABC", "MAT"), matthew);
			folder.Initialize();
			return ScrTextCollection.Get("ABC");
		}

		/// <summary>
		/// Bytes joins ASCII text with raw trailing bytes, giving book files that writing a string
		/// could not produce.
		/// </summary>
		private static byte[] Bytes(string ascii, params byte[] tail)
		{
			byte[] head = Encoding.ASCII.GetBytes(ascii);
			byte[] all = new byte[head.Length + tail.Length];
			head.CopyTo(all, 0);
			tail.CopyTo(all, head.Length);
			return all;
		}

		[Fact]
		public void CodePageProjectIsReadAndWrittenInItsCodePage()
		{
			ScrText scrText = Project("1252", Bytes("\\id MAT\r\n\\c 1\r\n\\v 1 caf", 0xE9, 0x92, 0x0D, 0x0A));

			Assert.Equal("\\id MAT\r\n\\c 1\r\n\\v 1 caf\u00e9\u2019\r\n", scrText.GetText(40));
			// Writing back must give one byte per character, as the expected bytes show for the
			// character after "na".
			scrText.PutText("MAT", null, false, "\\id MAT\r\n\\c 1\r\n\\v 1 na\u00efve\r\n", null);

			Assert.Equal(Bytes("\\id MAT\r\n\\c 1\r\n\\v 1 na", 0xEF, (byte)'v', (byte)'e', 0x0D, 0x0A),
				File.ReadAllBytes(folder.BookFile("ABC", "MAT")));
		}

		[Fact]
		public void MappingFileProjectIsReadAndWrittenThroughTheConverter()
		{
			// Each map line pairs a byte with a code point, written as bare hex or in U+ form.
			File.WriteAllText(Path.Combine(folder.Path, "legacy.map"), "# legacy font\nA9 00E9\n80 U+2019\n");
			ScrText scrText = Project("legacy.map", Bytes("\\id MAT\r\n\\c 1\r\n\\v 1 caf", 0xA9, 0x80, 0x0D, 0x0A));

			Assert.Equal("\\id MAT\r\n\\c 1\r\n\\v 1 caf\u00e9\u2019\r\n", scrText.GetText(40));
			// Writing runs the map backwards: the two characters are written as 0x80 and 0xA9, in
			// that order.
			scrText.PutText("MAT", null, false, "\\id MAT\r\n\\c 1\r\n\\v 1 \u2019\u00e9\r\n", null);

			Assert.Equal(Bytes("\\id MAT\r\n\\c 1\r\n\\v 1 ", 0x80, 0xA9, 0x0D, 0x0A),
				File.ReadAllBytes(folder.BookFile("ABC", "MAT")));
		}

		[Fact]
		public void UnmappedBytesAndCharactersAreReplaced()
		{
			File.WriteAllText(Path.Combine(folder.Path, "legacy.map"), "A9 00E9\n");
			string message;
			// The wrapper is given the map's name and the folder it lives in, and is disposed
			// after use.
			using (TECKitWrapper wrapper = new TECKitWrapper("legacy.map", folder.Path))
			{
				// A byte with no mapping becomes U+FFFD and sets the byte-to-Unicode error
				// message; a character with no mapping is written as '?' and also leaves a
				// message.
				Assert.Equal("a\ufffd", wrapper.Convert(new byte[] { (byte)'a', 0xF0 }, out message));
				Assert.Equal(TECKitWrapper.ByteToUncodeConversionError, message);
				Assert.Equal(new byte[] { 0xA9, (byte)'?' }, wrapper.Convert("\u00e9\u05e9", out message));
				Assert.NotNull(message);
			}
		}

		[Fact]
		public void MapinAndMapoutTablesChangeTheTextOnItsWayInAndOut()
		{
			// The project is made in UTF-8 first; the tables are written afterwards, so a new
			// ScrText is built to pick them up and this one is never used.
			ScrText unused = Project("65001", Encoding.ASCII.GetBytes("\\id MAT\r\n\\c 1\r\n\\v 1 <<word>>\r\n"));
			string dir = Path.Combine(folder.Path, "ABC");
			// The mapin rules use both double and single quotes; both tables are written as UTF-8
			// without a byte-order mark.
			File.WriteAllText(Path.Combine(dir, "mapin.cct"), "c quotes in\n\"<<\" > \"\u00ab\"\n'>>' > '\u00bb'\n", new UTF8Encoding(false));
			File.WriteAllText(Path.Combine(dir, "mapout.cct"), "\"\u00ab\" > \"<<\"\n\"\u00bb\" > \">>\"\n", new UTF8Encoding(false));
			ScrText scrText = new ScrText("ABC");

			Assert.True(scrText.HasMapIn);
			Assert.Equal("\\id MAT\r\n\\c 1\r\n\\v 1 \u00abword\u00bb\r\n", scrText.GetText(40));
			scrText.PutText("MAT", null, true, "\\id MAT\r\n\\c 1\r\n\\v 1 \u00abnew\u00bb\r\n", null);

			// On disk the text holds << and >> again, so mapout ran on the way out.
			Assert.Equal("\\id MAT\r\n\\c 1\r\n\\v 1 <<new>>\r\n", File.ReadAllText(folder.BookFile("ABC", "MAT")));
		}

		[Fact]
		public void AMapoutTableThatOutgrowsEveryBufferFailsRatherThanWriteCutText()
		{
			ScrText unused = Project("65001", Encoding.ASCII.GetBytes("\\id MAT\r\n\\c 1\r\n\\v 1 old\r\n"));
			// Each x becomes twenty y's, so 100 x's grow to 2000; PutText must throw and leave the
			// file holding its old text.
			File.WriteAllText(Path.Combine(folder.Path, "ABC", "mapout.cct"), "'x' > '" + new string('y', 20) + "'\n");
			ScrText scrText = new ScrText("ABC");

			Assert.Throws<InvalidOperationException>(() =>
				scrText.PutText("MAT", null, true, "\\id MAT\r\n\\c 1\r\n\\v 1 " + new string('x', 100) + "\r\n", null));
			Assert.Equal("\\id MAT\r\n\\c 1\r\n\\v 1 old\r\n", File.ReadAllText(folder.BookFile("ABC", "MAT")));
		}
	}
}
