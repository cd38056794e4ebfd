using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using NetLoc;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
	/// <summary>
	/// Imports scripture text stored in Synozo 6.0 format into the current text.
	/// </summary>
	public class ImportSfmText
	{
		private ScrText scrText;

		/// <summary>
		/// Create ImportSfmText instance for specified scrText
		/// </summary>
		/// <param name="scrText">text to import other text into</param>
		public ImportSfmText(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>
		/// Find the matching file for each of the source files, and return a list of the matching files.
		/// Builds a list of SourceAndDestFileInfo objects with the appropriate fields filled in.
		/// </summary>
		/// <param name="srcBooks">List of source file objects</param>
		/// <returns>List of SourceAndDestFileInfo objects built from list of source file names</returns>
		public List<SourceAndDestFileInfo> GetMatchingDestFiles(
			List<PtwFileInfo> srcBooks)
		{
			List<SourceAndDestFileInfo> retVal = new List<SourceAndDestFileInfo>();
			VerseRef verse = new VerseRef();
			verse.Versification = scrText.Versification;

			foreach (PtwFileInfo dataSouceFile in srcBooks)
			{
				SourceAndDestFileInfo sdfi = new SourceAndDestFileInfo();
				PtwFileInfo dataDestFile = new PtwFileInfo();

				verse.BookNum = dataSouceFile.BookNum;
				verse.ChapterNum = 1;
				verse.VerseNum = 0;

				// The destination path is always set, but Text stays null for a book not yet in
				// the project, and SetDefaultEligibility treats that as DestDoesNotExist.
				dataDestFile.FileName = scrText.FileName(dataSouceFile.BookNum);
				dataDestFile.Encoding = scrText.Encoding;
				if (scrText.BooksPresentSet.IsSelected(
					dataSouceFile.BookNum ))
				{
					FileUtilities.ReadFile(
						dataDestFile.FileName,
						ref dataDestFile.Text,
						scrText.Encoding);
					dataDestFile.ModificationDateTime =
						FileUtilities.GetModificationDate(dataDestFile.FileName);
				}
				sdfi.SourceFile = dataSouceFile;
				sdfi.DestFile = dataDestFile;
				SetDefaultEligibility(sdfi);
				// This overrides the choice made in SetDefaultEligibility: everything except
				// identical books is included, including older and undetermined ones.
				sdfi.IncludeThisFile = sdfi.ComparisonResult != PtwFileComparisonStates.FilesAreSame;
				retVal.Add(sdfi);
			}

			return retVal;
		}


		/// <summary>
		/// Read each of the specified files, separates them into separate books, and store the
		/// information in the booksText list.
		/// </summary>
		/// <param name="files">List of files from which to read books</param>
		/// <returns>List of SourceFile objects, one per book</returns>
		public List<PtwFileInfo> ReadAndParseFilesIntoBooks(List<string> files)
		{
			List<PtwFileInfo> retVal = new List<PtwFileInfo>();
			VerseRef verse = new VerseRef();
			verse.Versification = scrText.Versification;

			foreach (string file in files)
			{
				string fileText;

				try
				{
					// A file that cannot be read is reported and skipped, and the remaining files
					// are still processed.
					FileUtilities.ReadFileWithExceptions(file, out fileText, scrText.Encoding);
				}
				catch (EncodingException)
				{
					MessageBox.Show(string.Format("{0}: {1}", file,
						Localizer.Str("The encoding of this file has been corrupted or is " +
							"incompatible with the encoding of the project. The file is ignored.")),
						Localizer.Str("Synozo"));
					continue;
				}
				catch(Exception e)
				{
					MessageBox.Show(file + ": " + e.Message, Localizer.Str("Synozo"));
					continue;
				}
				ExtractBooks(fileText, retVal, file);
			}

			return retVal;
		}

		/// <summary>
		/// Takes the fileText and separates out each book, adding it to booksText
		/// </summary>
		/// <param name="fileText">text from one file, containing all books in that file</param>
		/// <param name="booksText">list of BookText objects</param>
		/// <param name="file">The file.</param>
		public void ExtractBooks(string fileText, List<PtwFileInfo> booksText, string file)
		{
			// Break the file up into its constituent books
			string[] bookList = Regex.Split(fileText, @"\\id ");

			// Splitting on "\id " yields one piece per marker plus leading text. For example,
			// "x\id GEN a\id EXO b" gives ["x", "GEN a", "EXO b"], and a file with no marker gives
			// a single piece.
			if(bookList.Length <= 1)
			{
				MessageBox.Show(
					file + ": " + Localizer.Str("No \\id line found"),
					Localizer.Str("Synozo"));
				return;
			}

			// Piece 0 is whatever precedes the first marker. It is only warned about, never
			// imported.
			if(bookList[0].Trim() != "")
			{
				MessageBox.Show(
					file + ": " + Localizer.Str("Text before first \\id ignored."),
					Localizer.Str("Synozo"));
			}

			for(int i = 1; i < bookList.Length; ++i)
			{
				PtwFileInfo book = new PtwFileInfo();
				string bookText = bookList[i];

				// reinsert this because regular expression removes it.
				book.Text = @"\id " + bookText;

				// find the book id, which is everything before the first space,
				// remembering that the beginning of bookText will be white-space
				Match m = Regex.Match(bookText, @"\s*\w+");
				// The pattern skips leading whitespace and takes the following word characters as
				// the book id.
				if(!m.Success)
				{
					MessageBox.Show(
						file + ": " + Localizer.Str("\\id without following book name. Text ignored."),
						Localizer.Str("Synozo"));
					// This returns rather than continuing, so later books in this file are
					// dropped, while books already added to booksText stay.
					return;
				}

				// Book id is upper case, e.g. GEN, PSA
				string transName = m.Value.Trim().ToUpperInvariant();

				int bookNum = Canon.BookIdToNumber(transName);
				// Zero means the id is not a known book. As above, the rest of the file is
				// abandoned.
				if(bookNum == 0)
				{
					MessageBox.Show(
						file + @": \id " + transName + ": " +
						Localizer.Str("Invalid book name. Text ignored."),
						Localizer.Str("Synozo"));
					return;
				}
				book.BookNum = bookNum;
				book.Encoding = scrText.Encoding;
				book.FileName = file;
				// Every book from one file shares that file's modification time, which is later
				// compared with the destination book.
				book.ModificationDateTime = FileUtilities.GetModificationDate(file);
				booksText.Add(book);
			}
		}

		/// <summary>
		/// Copies books stored internally to their corresponding destination books
		/// suitable for writing. Also copies some other data structures.
		/// </summary>
		/// <param name="sourceAndDestFileInfos"></param>
		/// <param name="replaceEntireBook"> </param>
		public void ImportBooks(List<SourceAndDestFileInfo> sourceAndDestFileInfos,
			bool replaceEntireBook)
		{
			WriteLock writeLock = null;
			// The project-wide lock is requested on the UI thread. A null result means it was
			// refused and nothing is changed.
			ProgressUtils.InvokeOnUIThread(
				delegate
				{
					writeLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(scrText.Name));
				});
			if (writeLock == null)
				return;

			BookSet booksPresent = scrText.BooksPresentSet;
			// The progress range counts only entries that will be imported.
			var includedFileCount = (from sdfi in sourceAndDestFileInfos where sdfi.IncludeThisFile select sdfi).Count();
			Progress.Mgr.Begin(0, includedFileCount);

			// Notifications are suspended for the whole import; the finally block resumes them
			// even if writing throws.
			scrText.SuspendNotifications();

			try
			{
				foreach (var sdfi in sourceAndDestFileInfos)
				{
					if (!sdfi.IncludeThisFile)
					{
						continue;
					}

					List<string> chapters;
					try
					{
						// A book whose chapters cannot be split is reported and skipped before it
						// is marked present or written.
						chapters = ScrText.SplitIntoChapters(sdfi.SourceFile.Text);
					}
					catch (Exception exc)
					{
						ProgressUtils.InvokeOnUIThread(delegate
						{
							MessageBox.Show(
								exc.Message + " " +
								sdfi.SourceFile.FileName + ": " +
								Localizer.Str("Ignored"),
								Localizer.Str("Synozo"));
						});
						continue;
					}

					booksPresent.Add(sdfi.SourceFile.BookNum);
					int bookNum = sdfi.SourceFile.BookNum;
					// A book is given admin edit permission only if it was not already present in
					// the project.
					if (!scrText.BookPresent(bookNum) && ProjectUser.AmAdministrator(scrText, false))
					{
						// Give admin permission to edit the book, if not already permitted
						// edit through chapters.
						if (!ProjectUser.CanEdit(scrText, bookNum.ToString(), null))
							ProjectUser.AddPermisionToEditBook(scrText, bookNum);
					}

					// Whole-book replacement writes the source text straight to the destination
					// file and skips the per-chapter lock and blank-chapter logic.
					if (replaceEntireBook)
					{
						FileUtilities.WriteTextToFile(
							sdfi.SourceFile.Text,
							sdfi.DestFile.FileName,
							sdfi.DestFile.Encoding);
					}
					else
					{
						WriteChaptersToBook(scrText, bookNum, chapters);
						Progress.Mgr.Incr(1);
					}
				}

				// Sets the final value explicitly because the whole-book path never increments
				// progress.
				Progress.Mgr.Value = includedFileCount;
				scrText.BooksPresentSet = booksPresent;
				scrText.Save();

				// Listeners are notified only after the book set and project have been saved.
				ProgressUtils.InvokeOnUIThread(writeLock.NotifyChange);
				Progress.Mgr.End();
			}
			finally
			{
				ProgressUtils.InvokeOnUIThread(scrText.ResumeNotifications);
				ProgressUtils.InvokeOnUIThread(writeLock.Release);
			}
		}

		/// <summary>
		/// Stores chapters to the destination file
		/// </summary>
		/// <param name="scrText">The scr text.</param>
		/// <param name="bookNum"></param>
		/// <param name="chapters">The chapters.</param>
		private void WriteChaptersToBook(ScrText scrText, int bookNum, List<string> chapters)
		{
			// Matches a chapter that is empty, whitespace only, or just an \id line with trailing
			// whitespace.
			Regex rchap = new Regex(@"^(\\id [^\r\n]*)?\s*$");

			// Ask for the lock, because the text is being changed.
			ITextLock textLock = null;
			VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Versification);
			ProgressUtils.InvokeOnUIThread(
				delegate { textLock = scrText.ObtainLock(vref.Book, null); });
			// A null lock means the book could not be locked; no chapters are written.
			if (textLock == null)
				return;

			if (!textLock.Writable)
			{
				ProgressUtils.InvokeOnUIThread(delegate
					{
						MessageBox.Show(
							Localizer.Str("You do not have permission to edit this chapter or book."),
							Localizer.Str("Synozo"),
							MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
					});
				ProgressUtils.InvokeOnUIThread(textLock.Release);
				return;
			}

			// Existing text at chapter 1 verse 0 decides whether a blank first piece may still be
			// written.
			string firstChapterText = scrText.GetText(vref, true, false);
			ThreadStart updater = null;

			for (int i = 0; i < chapters.Count; i++)
			{
				// Blank pieces are skipped, except piece 0 when the project's own first chapter is
				// also blank.
				if (rchap.Match(chapters[i]).Success && !(i == 0 && firstChapterText.Trim() == ""))
					continue; // This chapter is blank; skip it
				if (updater == null)
					updater = delegate
						{
							// List index i is stored as chapter i + 1; for example, chapters[2]
							// becomes chapter 3.
							scrText.PutText(Canon.BookNumberToId(bookNum), (i + 1).ToString(),
								false, chapters[i], textLock);
						};

				ProgressUtils.InvokeOnUIThread(updater);
			}
			ProgressUtils.InvokeOnUIThread(textLock.Release);
		}

		/// <summary>
		/// Determine whether this file is different in its content or its time
		/// and whether to default it to be included in the import
		/// </summary>
		/// <param name="sdfi">The source and destination file information.</param>
		private void SetDefaultEligibility(SourceAndDestFileInfo sdfi)
		{
			// Books count as identical only when the destination exists and its text is exactly
			// equal. Otherwise a missing book is checked first, then dates. Equal dates with
			// different text end as Undetermined.
			if (sdfi.DestFile.Text != null && sdfi.SourceFile.Text == sdfi.DestFile.Text)
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.FilesAreSame;
				sdfi.ToolTipInfo = Localizer.Str("These two books are identical");
				sdfi.IncludeThisFile = false;
			}
			else if (sdfi.DestFile.Text == null || sdfi.DestFile.Text.Length == 0)
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.DestDoesNotExist;
				sdfi.ToolTipInfo = Localizer.Str("The book in the project does not exist");
				sdfi.IncludeThisFile = true;
			}
			else if (sdfi.SourceFile.ModificationDateTime > sdfi.DestFile.ModificationDateTime)
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.SourceIsNewer;
				sdfi.ToolTipInfo = Localizer.Str("The book to import is newer than the book in the project");
				sdfi.IncludeThisFile = true;
			}
			else if (sdfi.SourceFile.ModificationDateTime < sdfi.DestFile.ModificationDateTime)
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.SourceIsOlder;
				sdfi.ToolTipInfo = Localizer.Str("The book to import is older than the book in the project");
				sdfi.IncludeThisFile = false;
			}
			else
			{
				sdfi.ComparisonResult = PtwFileComparisonStates.Undetermined;
				sdfi.ToolTipInfo = "";
				sdfi.IncludeThisFile = false;
			}
			// Prefixes the source file name, e.g. "a.sfm: These two books are identical".
			sdfi.ToolTipInfo = Path.GetFileName(sdfi.SourceFile.FileName) + ": " + sdfi.ToolTipInfo;
		}
	}
}
