/*
 * Writes a project's chosen books and related files into a zip archive. The project's book set is
 * briefly switched to the selected books and saved, so the zipped settings file records that
 * subset, and it is always restored afterward. Settings-folder files are added first. Any
 * project-folder file with the same relative name is dropped and reported. After a successful zip,
 * the project is marked unchanged and given a last-backup value, and a line is appended to a
 * shared log. The naming-conflict error is thrown only after the archive has been written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Utilities;

namespace Synozo
{
	public class Backup
	{
		/// <summary>
		/// Backup a project to a zip file (project or all).
		/// </summary>
		public static void BackupScrText(ScrText scrText, string destFileSpec,
			string destFolder, BookSet selectedBooks,
			bool includeSettings, bool includeFigures, string description, Tick1 progressUpdate)
		{
			// Delegates to the full overload with empty exclusion lists.
			BackupScrText(scrText, destFileSpec, destFolder, selectedBooks, includeSettings,
				includeFigures, description, progressUpdate,
				new List<string>(), new List<string>());
		}

		/// <summary>
		/// Backup a project to a zip file (project or all), excluding certain files/folders.
		/// </summary>
		public static void BackupScrText(ScrText scrText, string destFileSpec,
			string destFolder, BookSet selectedBooks,
			bool includeSettings, bool includeFigures, string description, Tick1 progressUpdate,
			List<string> filesToExclude, List<string> foldersToExclude)
		{
			// If pending changes cannot be saved, no backup is made.
			if (!scrText.PersistChanges())
				return;

			// The check ignores case, so "Notes.ZIP" is kept as it is, while "Notes" becomes
			// "Notes.zip".
			if (!destFileSpec.ToLowerInvariant().EndsWith(".zip"))
				destFileSpec += ".zip";

			// This returns false if the user declines to overwrite. An invalid name or an
			// unwritable folder throws instead.
			if (!ValidateDestFileAndFolder(destFileSpec, destFolder))
				return;

			Zip backupZip = new Zip();
			// This is a copy of the current book set, restored in the finally block even if
			// zipping fails.
			BookSet existingBookSet = new BookSet(scrText.BooksPresentSet);
			int zipCount;
			string dupeError;
			List<string> settingsFolderFiles, projectFolderFiles;
			try
			{
				backupZip.Load(destFileSpec);
				backupZip.ZipLibComment = description;

				scrText.BooksPresentSet = selectedBooks;
				scrText.Save(); // this writes the BookSet change to be zipped.

				settingsFolderFiles = GetSettingsFolderFileList(scrText, includeSettings);
				projectFolderFiles = GetProjectFolderFileList(scrText, includeSettings,
					includeFigures, selectedBooks);
				dupeError = AddUniqueFilenames(scrText, settingsFolderFiles, projectFolderFiles, backupZip);

				// The return value is the number of files zipped. It decides below whether a log
				// entry is written.
				zipCount = backupZip.ZipFiles(progressUpdate, filesToExclude, foldersToExclude);
			}
			finally
			{
				scrText.BooksPresentSet = existingBookSet;
				scrText.Save();
				backupZip.releaseZip();
			}

			// These lines run only when the try block completes without an exception. The date
			// uses local time: year, abbreviated month name, then day, with no separators.
			scrText.SetParameterValue(ScrText.ParamName.TextHasChanged, "F");
			scrText.SetParameterValue(ScrText.ParamName.LastBackedUp, DateTime.Now.ToString("yyyyMMMdd"));
			scrText.Save();

			if (zipCount > 0)
				WriteBackupLogEntry(scrText, selectedBooks, destFileSpec, description);

			// A naming conflict does not stop the backup. The zip, the project flags and the log
			// are already updated when this is thrown.
			if (dupeError != "")
				throw new Exception(dupeError);
		}

		/// <summary>
		/// An existing destination file is deleted as soon as the user confirms, before the
		/// folder's writability is checked.
		/// </summary>
		private static bool ValidateDestFileAndFolder(string destFileSpec, string destFolder)
		{
			if (!FileUtilities.FileSpecIsValid(destFileSpec))
				throw new Exception(String.Format(NetLoc.Localizer.Str("Invalid folder or filename:") + " {0}", destFileSpec));

			if (File.Exists(destFileSpec))
			{
				if (MessageBox.Show(string.Format(NetLoc.Localizer.Str("The backup file already exists. OK to delete it:") +
					" {0}?", destFileSpec), NetLoc.Localizer.Str("Overwrite Warning"), MessageBoxButtons.OKCancel) == DialogResult.Cancel)
				{
					return false;
				}

				FileUtilities.SHDeleteFile(destFileSpec);
			}

			if (!FileUtilities.FolderIsWritable(destFolder))
			{
				throw new Exception(string.Format(NetLoc.Localizer.Str("Cannot write to folder:") +
					" {0}.\n" + NetLoc.Localizer.Str("Do you have access rights to it?"), destFolder));
			}
			return true;
		}

		/// <summary>
		/// Duplicates are matched by path relative to each folder, with case ignored. Example: if
		/// the settings folder is S\ and the text folder is P\, then settings file S\x.ssf causes
		/// P\X.ssf to be removed from the project list and named in the message. The settings copy
		/// wins. Each folder is passed to AddPathToIgnore just before its own files are queued.
		/// </summary>
		private static string AddUniqueFilenames(ScrText scrText,
			List<string> settingsFolderFiles, List<string> projectFolderFiles, Zip backupZip)
		{
			string dupeError = "";
			string settingsFolder = SynozoUtils.WithBSlash(scrText.SettingsDirectory);
			string textFolder = SynozoUtils.WithBSlash(scrText.Directory);
			backupZip.AddPathToIgnore(settingsFolder);
			backupZip.AddFilesToBeZipped(settingsFolderFiles);
			// new logic removes duplicated file names, prioritizes signature and hyphen files with settings
			foreach (string settingsFile in settingsFolderFiles)
			{
				if (settingsFile.ToLowerInvariant().StartsWith(settingsFolder.ToLowerInvariant()))
				{
					// The lowercased string is cut at the folder's length. This assumes
					// lowercasing leaves the length of the prefix unchanged.
					string substring = settingsFile.ToLowerInvariant().Substring(settingsFolder.Length);
					// The loop walks a copy, so removing from projectFolderFiles does not disturb
					// the enumeration.
					foreach (string projectFile in projectFolderFiles.ToArray())
					{
						if (projectFile.ToLowerInvariant() == (textFolder.ToLowerInvariant() + substring))
						{
							projectFolderFiles.Remove(projectFile);
							dupeError += "\r\n" + projectFile;
						}
					}
				}
			}
			backupZip.AddPathToIgnore(textFolder);
			backupZip.AddFilesToBeZipped(projectFolderFiles);
			if (dupeError != "")
			{
				dupeError = String.Format(NetLoc.Localizer.Str("The following files had naming conflicts and were not backed up:\r\n{0}\r\n\r\nIf you do not wish to see this message again, delete these files."), dupeError);
			}
			return dupeError;
		}

		/// <summary>
		/// The project's .ssf file is always included. The keyboard, encoding-map, language,
		/// stylesheet and versification files are included only when settings are requested.
		/// Missing files are skipped silently.
		/// </summary>
		private static List<string> GetSettingsFolderFileList(ScrText scrText, bool includeSettings)
		{
			List<string> settingsFolderFiles = new List<string>();
			string settingsFolder = SynozoUtils.WithBSlash(scrText.SettingsDirectory);

			if (includeSettings)
			{
				AddIfFileExists(settingsFolderFiles, settingsFolder + scrText.Name + ".kb2");

				// Only an encoding name ending in .tec or .map names a file in the settings folder
				// worth copying.
				if (scrText.Encoding.ToLowerInvariant().EndsWith(".tec") ||
					scrText.Encoding.ToLowerInvariant().EndsWith(".map"))
				{
					AddIfFileExists(settingsFolderFiles, settingsFolder + scrText.Encoding);
				}
				AddIfFileExists(settingsFolderFiles, settingsFolder + scrText.Language + ".lds");
				AddIfFileExists(settingsFolderFiles, settingsFolder + scrText.DefaultStylesheetName);
				// This path is used as it stands, not joined to the settings folder.
				AddIfFileExists(settingsFolderFiles, scrText.Versification.PathName);
			}

			AddIfFileExists(settingsFolderFiles, settingsFolder + scrText.Name + ".ssf");

			return settingsFolderFiles;
		}

		/// <summary>
		/// Only selected books whose files exist are listed. With figures excluded, small
		/// thumbnails are still kept.
		/// </summary>
		private static List<string> GetProjectFolderFileList(ScrText scrText, bool includeSettings,
			bool includeFigures, BookSet selectedBooks)
		{
			List<string> textFolderFiles = new List<string>();
			string textFolder = SynozoUtils.WithBSlash(scrText.Directory);

			if (includeSettings)
			{
				AddSettingsFiles(textFolderFiles, textFolder, scrText);
			}

			foreach (int bookId in selectedBooks.SelectedBookNumbers)
			{
				string bookFile = scrText.FileName(bookId);
				AddIfFileExists(textFolderFiles, bookFile);
			}

			if (includeFigures)
				AddFigures(textFolderFiles, textFolder);
			else
				AddThumbnails(textFolderFiles, textFolder);

			return textFolderFiles;
		}

		private static void AddFigures(List<string> textFolderFiles, string textFolder)
		{
			if (Directory.Exists(textFolder + "figures"))
				AddMatchingFilesToList(textFolderFiles, textFolder + "figures", "*.*");

			if (Directory.Exists(textFolder + Path.Combine("local", "figures")))
				AddMatchingFilesToList(textFolderFiles, textFolder + Path.Combine("local", "figures"), "*.*");
		}

		/// <summary>
		/// Only .jpg files directly in "figures" smaller than 60000 bytes are kept. The
		/// "local/figures" folder is not searched here.
		/// </summary>
		private static void AddThumbnails(List<string> textFolderFiles, string textFolder)
		{
			if (Directory.Exists(textFolder + "figures"))
			{
				foreach (FileInfo fileInfo in FileUtilities.GetFilesInFolder(textFolder + "figures", "*.jpg"))
				{
					if (fileInfo.Length < 60000)
						textFolderFiles.Add(fileInfo.FullName);
				}
			}
		}

		/// <summary>
		/// This collects fonts, stylesheets, versification, XML and LIFT files, conversion tables,
		/// the spelling and hyphenation files, the autocorrect list and all Interlinear folders. It
		/// also adds one file for each project user when user data is present.
		/// </summary>
		private static void AddSettingsFiles(List<string> textFolderFiles, string textFolder, ScrText scrText)
		{
			AddMatchingFilesToList(textFolderFiles, textFolder, "*.ttf");
			AddMatchingFilesToList(textFolderFiles, textFolder, "*.sty");
			AddMatchingFilesToList(textFolderFiles, textFolder, "*.vrs");
			ProjectUserData projectUserData = ProjectUsers.Get(scrText.Name).Data;
			if (projectUserData != null)
			{
				// Files are added for each project user, but they come from the shared simplified
				// menus folder, not from the project folder.
				foreach (ProjectUser user in projectUserData.Users)
				{
					AddIfFileExists(textFolderFiles, Path.Combine(Path.Combine(
						ScrTextCollection.SettingsDirectory, SafeMode.SafeModeManager.safeModeDirName),
						SafeMode.SafeModeManager.GetFileNameForUser(user.UserName)));
				}
			}
			AddIfFileExists(textFolderFiles, textFolder + "mapin.cct");
			AddIfFileExists(textFolderFiles, textFolder + "mapout.cct");
			AddIfFileExists(textFolderFiles, textFolder + "hyphenatedWords.txt");
			AddIfFileExists(textFolderFiles, textFolder + "spellingReport.ini");
			AddIfFileExists(textFolderFiles, textFolder + "AutoCorrect.txt");
			AddMatchingFilesToList(textFolderFiles, textFolder, "*.xml");
			AddMatchingFilesToList(textFolderFiles, textFolder, "*.lift");
			AddInterlinear(textFolderFiles, textFolder);
		}

		private static void AddInterlinear(List<string> textFolderFiles, string textFolder)
		{
			// Every file in each subfolder whose name starts with "Interlinear" is included.
			foreach (DirectoryInfo info in FileUtilities.GetFolders(textFolder, "Interlinear*"))
			{
				AddMatchingFilesToList(textFolderFiles, info.FullName, "*.*");
			}
		}

		private static void WriteBackupLogEntry(ScrText scrText, BookSet selectedBooks, string destFileSpec, string description)
		{
			// The log timestamp uses UTC, unlike the local date stored in the project. Each entry
			// ends with a blank line.
			var logEntry = "BACKUP: " + DateTime.UtcNow.ToString("dd-MMM-yyyy@HH:mm") +
				"\r\n\tBackup Description: " + description +
				"\r\n\tBackup Project: " + scrText.Name +
				"\r\n\tBooks: " + selectedBooks.Summary() +
				"\r\n\tFilename: " + destFileSpec + "\r\n\r\n";
			File.AppendAllText(BackupLogFile(), logEntry, Encoding.UTF8);
		}

		public static string BackupLogFile()
		{
			return Path.Combine(ScrTextCollection.SettingsDirectory, "Backup.txt");
		}
		private static void AddIfFileExists(List<string> fileList, string fileSpec)
		{
			if (!File.Exists(fileSpec))
				return;
			fileList.Add(fileSpec);
		}

		/// <summary>
		/// A missing folder adds nothing rather than failing.
		/// </summary>
		internal static void AddMatchingFilesToList(List<string> list, string folder, string fileFilter)
		{
			if (!Directory.Exists(folder))
				return;

			list.AddRange(from file in FileUtilities.GetFilesInFolder(folder, fileFilter)
						  select file.FullName);
		}
	}
}
