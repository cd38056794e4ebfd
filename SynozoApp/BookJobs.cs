using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// The main window's jobs that move text into and out of the open project: importing books
	/// (SFM or USX files chosen in a dialog) and backing the project up to a zip.
	/// </summary>
	public static class BookJobs
	{
		public static void ChooseAndImportBooks(IWin32Window owner, ScrText scrText)
		{
			if (scrText == null)
				return;
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = Localizer.Str("Import books");
				dialog.Multiselect = true;
				dialog.InitialDirectory = ScrTextCollection.SettingsDirectory;
				dialog.Filter = Localizer.Str("Standard format files") + "|*.sfm;*.SFM;*.ptx;*.PTX;*.txt|" +
					Localizer.Str("USX files") + "|*.usx;*.USX|" + Localizer.Str("All files") + "|*.*";
				if (dialog.ShowDialog(owner) != DialogResult.OK)
					return;
				ImportChosenBooks(owner, scrText, dialog.FileNames);
			}
		}

		/// <summary>
		/// Imports the chosen files, asking first whether SFM files replace whole books or only the
		/// chapters they hold; USX files always replace whole books, so they are not asked about.
		/// </summary>
		public static void ImportChosenBooks(IWin32Window owner, ScrText scrText, string[] files)
		{
			bool replaceEntireBooks = true;
			if (files.Any(file => !IsUsx(file)))
			{
				DialogResult choice = MessageBox.Show(owner,
					Localizer.Str("Replace the whole books of the SFM files? (No: only the chapters they hold are replaced. USX files always replace whole books.)"),
					Localizer.Str("Import books"), MessageBoxButtons.YesNoCancel);
				if (choice == DialogResult.Cancel)
					return;
				replaceEntireBooks = choice == DialogResult.Yes;
			}
			List<int> imported = ImportBooks(scrText, files, replaceEntireBooks);
			MessageBox.Show(owner, imported.Count == 0 ? Localizer.Str("No books were imported.") :
				Localizer.Str("Imported:") + " " + string.Join(" ", imported.ConvertAll(Canon.BookNumberToId)),
				Localizer.Str("Import books"));
		}

		private static bool IsUsx(string file)
		{
			return Path.GetExtension(file).Equals(".usx", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Imports the books of the given files into the project: USX files one whole book each, SFM
		/// files split into books (whole books or their chapters), each matched to the project's book
		/// (identical books are left out).
		/// Returns the numbers of the books imported.
		/// </summary>
		public static List<int> ImportBooks(ScrText scrText, IEnumerable<string> files, bool replaceEntireBooks)
		{
			List<int> imported = new List<int>();
			List<string> sfmFiles = new List<string>();
			foreach (string file in files)
			{
				if (!IsUsx(file))
				{
					sfmFiles.Add(file);
					continue;
				}
				try
				{
					int bookNum = new UsxImporter(scrText).ImportFile(file);
					if (bookNum != 0)
						imported.Add(bookNum);
				}
				catch (UsxImporterException e)
				{
					MessageBox.Show(e.FileName + ": " + e.Message, Localizer.Str("Synozo"));
				}
			}
			ImportSfmText importer = new ImportSfmText(scrText);
			List<SourceAndDestFileInfo> books = importer.GetMatchingDestFiles(importer.ReadAndParseFilesIntoBooks(sfmFiles));
			importer.ImportBooks(books, replaceEntireBooks);
			foreach (SourceAndDestFileInfo book in books)
			{
				if (book.IncludeThisFile)
					imported.Add(book.SourceFile.BookNum);
			}
			return imported;
		}

		public static void ChooseAndBackUp(IWin32Window owner, ScrText scrText)
		{
			if (scrText == null)
				return;
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Title = Localizer.Str("Back up project");
				dialog.Filter = Localizer.Str("Zip files") + "|*.zip";
				dialog.FileName = scrText.Name + ".zip";
				dialog.InitialDirectory = ScrTextCollection.SettingsDirectory;
				// Backup asks itself before replacing an existing file.
				dialog.OverwritePrompt = false;
				if (dialog.ShowDialog(owner) != DialogResult.OK)
					return;
				string zipPath = dialog.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? dialog.FileName : dialog.FileName + ".zip";
				DateTime before = File.Exists(zipPath) ? File.GetLastWriteTimeUtc(zipPath) : DateTime.MinValue;
				try
				{
					Backup.BackupScrText(scrText, dialog.FileName, Path.GetDirectoryName(dialog.FileName),
						scrText.BooksPresentSet, true, true, "", null);
				}
				catch (Exception e)
				{
					MessageBox.Show(owner, e.Message, Localizer.Str("Back up project"));
					return;
				}
				// Nothing is said when the backup was called off (an existing file kept).
				if (File.Exists(zipPath) && File.GetLastWriteTimeUtc(zipPath) != before)
					MessageBox.Show(owner, Localizer.Str("Backed up to") + " " + zipPath, Localizer.Str("Back up project"));
			}
		}
	}
}
