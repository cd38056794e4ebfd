/*
 * Holds one book file of a project (its path, encoding, modification time and full text, plus
 * destination path fields) and serves that text through IGetText. The ScrText constructor fills
 * these fields by reading the file for the given book number. The parameterless constructor leaves
 * every field at its default, so GetText returns "" until Text is assigned.
 */
#region Using

using System;

#endregion

namespace Synozo
{
	/// <summary>
	/// Information about a book file of a project and its text
	/// </summary>
	public class PtwFileInfo : IGetText
	{
		public string FileName,
                       Folder,
                       Encoding,
		               Text;
		public DateTime ModificationDateTime;
		public long Size;
		public uint CRC;
		public int BookNum;

        public FileVersion fileVersion;
        public string DestinationFileName,
                      DestinationFolder,
                      DestinationEncoding;


		public PtwFileInfo(ScrText scrText, int bookNum)
			: this()
		{
			// ReSharper disable once UnusedVariable
			var tempref = new VerseRef(bookNum, 1, 0, scrText.Versification);
			BookNum = bookNum;
            FileName = scrText.FileName(bookNum);
			ModificationDateTime = FileUtilities.GetModificationDate(FileName);
			Encoding = scrText.Encoding;
			Text = "";
			FileUtilities.ReadFile(FileName, ref Text, Encoding);
		}

		public PtwFileInfo()
		{
		}

		#region IGetText implementation

		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			// Returns the whole stored text and ignores vref, singleChapter and doMapIn.
			return this.Text ?? "";
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			// The stored text never raises change notifications, so handlers are accepted and
			// discarded.
			add { }
			remove { }
		}

		#endregion

        public override string ToString()
        {
            string f = FileName;
            if (Text != null && Text != "")
            {
                f += " (";
                // The preview is at most 30 characters. For example, a 50-character text shows its
                // first 30 characters followed by "...".
                f += Text.Substring(0, Math.Min(30, Text.Length));
                if (Text.Length > 30)
                    f += "...";
                f += ")";
            }

            if (DestinationFileName != null && DestinationFileName != "")
            {
                f += " (dest: " + DestinationFolder + @"\" + DestinationFileName + ")";
            }
            return f;
        }
	}
}
