using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace Synozo
{
	public class FileUtilities
	{
		#region SHFileOperations

		public enum FileOperations : int
		{
			FO_MOVE = 0x0001,
			FO_COPY = 0x0002,
			FO_DELETE = 0x0003,
			FO_RENAME = 0x0004
		}

		[Flags]
		public enum ShellFileOperationFlags : int
		{
			FOF_MULTIDESTFILES = 0x0001,
			FOF_CONFIRMMOUSE = 0x0002,
			FOF_SILENT = 0x0004, // don't create progress/report
			FOF_RENAMEONCOLLISION = 0x0008,
			FOF_NOCONFIRMATION = 0x0010, // Don't prompt the user.
			FOF_WANTMAPPINGHANDLE = 0x0020, // Fill in SHFILEOPSTRUCT.hNameMappings
			FOF_ALLOWUNDO = 0x0040,
			FOF_FILESONLY = 0x0080, // on *.*, do only files
			FOF_SIMPLEPROGRESS = 0x0100, // means don't show names of files
			FOF_NOCONFIRMMKDIR = 0x0200, // don't confirm making any needed dirs
			FOF_NOERRORUI = 0x0400,
			FOF_NOCOPYSECURITYATTRIBS = 0x0800, // dont copy file security attributes
			FOF_NORECURSION = 0x1000, // don't recurse into directories.
			FOF_NO_CONNECTED_ELEMENTS = 0x2000,
			FOF_WANTNUKEWARNING = 0x4000,
			FOF_NORECURSEREPARSE = 0x8000  // don't recurse into reparse points
		}

		// SHFileOperation.  (CopyFiles)
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct SHFILEOPSTRUCT
		{   // hwnd			= [INPUT] window to parent dialogs/diaglog owner
			public IntPtr hwnd;
			// wFunc		= Operation to do
			public uint wFunc;
			// pFrom		= Wildcard to file(s), */? legal.
			// pTo			= Optional for copying..(don't set for a delete)
			public IntPtr pFrom;
			public IntPtr pTo;
			public ushort fFlags;
			public int fAnyOperationsAborted;
			public IntPtr hNameMappings;
			[MarshalAs(UnmanagedType.LPWStr)]
			public String lpszProgressTitle;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		#endregion

		public static void MakeFileWritable(string path)
		{
			FileAttributes attributes = File.GetAttributes(path);
			attributes = attributes & ~FileAttributes.ReadOnly;
			File.SetAttributes(path, attributes);
		}

		public static bool IsFileWritable(string path)
		{
			return (File.GetAttributes(path) & FileAttributes.ReadOnly) == 0;
		}

		public static bool SHDeleteFiles(string dirSpec, string searchPattern)
		{
			string[] listOfFiles = Directory.GetFiles(dirSpec, searchPattern);
			return SHDeleteFiles(listOfFiles);
		}

		public static bool SHDeleteFiles(string[] fileList)
		{
			// All stops at the first failed delete, so later files in the list are not attempted;
			// an empty list returns true.
			return fileList.All(SHDeleteFile);
		}

		/// <summary>
		/// Deletes a folder recursively (remembering to clear read-only attributes of files).
		/// </summary>
		/// <param name="di"></param>
		public static void DeleteFolder(DirectoryInfo di)
		{
			// Subfolders are handled first so that every file in the tree has its read-only
			// attribute cleared; a recursive Delete fails on read-only files.
			foreach (var dsubd in di.GetDirectories())
				DeleteFolder(dsubd);

			foreach (var curFile in di.GetFiles())
				curFile.Attributes = FileAttributes.Normal;

			di.Delete(true);
		}

		public static bool SHDeleteFile(string fileSpec)
		{
			var fileInfo = new FileInfo(fileSpec);
			return SHDeleteItem(fileInfo, fileInfo.Delete,
				Localizer.Str("Problem deleting file:  "));
		}

		public static bool SHDeleteFolder(string folderSpec)
		{
			var directory = new DirectoryInfo(folderSpec);
			return SHDeleteItem(directory, () => directory.Delete(true),
				Localizer.Str("Problem deleting folder:  "));
		}

		/// ------------------------------------------------------------------
		/// <summary>
		/// Deletes a folder using only the Shell delete.
		/// </summary>
		/// <param name="folderSpec"></param>
		/// <returns>True if the Shell delete succeeded.</returns>
		/// ------------------------------------------------------------------
		public static bool SHDeleteFolderNoFallback(string folderSpec)
		{
			bool success = true;
			var directory = new DirectoryInfo(folderSpec);
			// The fallback only clears the flag, so a shell failure makes this return false
			// without any managed delete. A missing folder still returns true because the fallback
			// never runs.
			return SHDeleteItem(directory, () => { success = false; }, Localizer.Str("Problem deleting folder:  ")) && success;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// The standard way to delete a file or folder is by using this.
		/// </summary>
		/// <returns>True if the delete succeeded, false otherwise.</returns>
		/// ------------------------------------------------------------------------------------
		public static bool SHDeleteItem(FileSystemInfo item, Action fallback, string message)
		{
			// This must be two null terminated unicode strings
			var filespec = Marshal.StringToHGlobalUni(item.FullName + "\0\0");

			try
			{
				if (item.Exists)
				{
					if (Platform.IsWindows)
					{
						// The read-only attribute is cleared first so the shell delete is not
						// refused. For a folder this only changes the folder's own attributes, not
						// the files inside it.
						item.Attributes = FileAttributes.Normal;

						// Set the structure for SHFileOperation.
						var fileop = new SHFILEOPSTRUCT
						{
							wFunc = (uint)FileOperations.FO_DELETE,
							pFrom = filespec,
							fFlags =
								(ushort)(ShellFileOperationFlags.FOF_SILENT |
								// Don't prompt the user.
								ShellFileOperationFlags.FOF_NOCONFIRMATION |
								ShellFileOperationFlags.FOF_ALLOWUNDO)
						};

						// A non-zero result falls back to the managed delete; exceptions from
						// either path reach the catch, which reports them to the user and returns
						// false.
						if (SHFileOperation(ref fileop) != 0)
							fallback();
					}
					else
					{

						fallback();
					}
				}
			}
			catch (Exception ex)
			{
				// The filespec memory is released in finally even when the message box path is
				// taken.
				MessageBox.Show(string.Format("{0}{1}\n{2}", message, item.FullName, ex.Message),
					Localizer.Str("Synozo"));
				return false;
			}
			finally
			{
				Marshal.FreeHGlobal(filespec);
			}

			return true;
		}

		/// <summary>
		/// Removes an empty folder.
		/// </summary>
		/// <param name="fileSpec"></param>
		public static bool RemoveFolder(string fileSpec)
		{
			var folderInfo = new DirectoryInfo(fileSpec);

			try
			{
				// Only an existing folder with no files and no subfolders is deleted; a non-empty
				// or missing folder is left alone but still returns true.
				if (folderInfo.Exists && folderInfo.GetFiles().Length == 0 &&
					folderInfo.GetDirectories().Length == 0)
				{
					folderInfo.Delete();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format("{0}{1}\n{2}", Localizer.Str("Problem deleting folder: "), fileSpec, ex.Message),
					Localizer.Str("Synozo"));
				return false;
			}

			return true;
		}

		public static bool CreateFolder(string fileSpec)
		{
			try
			{
				if (!Directory.Exists(fileSpec))
					Directory.CreateDirectory(fileSpec);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Localizer.Str("Problem creating folder") + " {0}\n{1}", fileSpec, ex.Message),
					Localizer.Str("Synozo"));
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns an indication whether any files exist in the specified folder that match the
		/// specified filter.
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <param name="fileFilter">The file filter.</param>
		/// <returns>
		/// 	<c>true</c> if Files exist in the folder; otherwise, <c>false</c>.
		/// </returns>
		/// ------------------------------------------------------------------------------------
		public static bool FilesExistInFolder(string folder, string fileFilter)
		{
			var dirInfo = new DirectoryInfo(folder);
			try
			{
				var files = dirInfo.GetFiles(fileFilter);
				// GetUpperBound(0) is -1 for an empty array, so this is true when at least one
				// file matched; any exception, such as a missing folder, counts as no files.
				return (files.GetUpperBound(0) > -1);
			}
			catch
			{
				return false;
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns an indication whether the specified folder exists.
		/// </summary>
		/// <param name="fileSpec">The folder.</param>
		/// <returns>
		///	<c>true</c> if the folder exists; otherwise, <c>false</c>.
		/// </returns>
		/// ------------------------------------------------------------------------------------
		public static bool FolderExists(string fileSpec)
		{
			var folderInfo = new DirectoryInfo(fileSpec);
			return folderInfo.Exists;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Copies the file, if it exists. Otherwise, it does nothing. Any problems encountered
		/// while copying is caught and possible problems are attemped to be resolved by letting
		/// the user know and ending further attempts.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool CopyFile(string sourceFilespec, string destFilespec, bool overwrite)
		{
			var sourceInfo = new FileInfo(sourceFilespec);

			try
			{
				// A missing source returns false without any message, unlike the versioned copy.
				if (!sourceInfo.Exists)
					return false;

				// If the file already exists, make sure it's attribute is set
				// to normal so we won't have any permission problems.
				var destInfo = new FileInfo(destFilespec);
				// Clearing read-only on an existing destination lets CopyTo overwrite it; with
				// overwrite false an existing destination still throws and is reported.
				if (destInfo.Exists)
					destInfo.Attributes = FileAttributes.Normal;

				sourceInfo.CopyTo(destInfo.FullName, overwrite);
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Localizer.Str("Problem copying file") + " {0} " +
					Localizer.Str("to") + " {1}:\n{2}", 
					sourceFilespec, destFilespec, ex.Message), Localizer.Str("Synozo"));
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Copies the file if it does not already exist. If an existing file has a higher
		/// version number then it will not be overwritten regardless of whether or not the
		/// parameter specifies overwriting files of the same version.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool CopyVersionedTextFile(string sourceFilespec, string destFilespec,
			bool overwriteSameVersion)
		{
			bool fileWasCopied;
			return CopyVersionedTextFile(sourceFilespec, destFilespec, overwriteSameVersion, out fileWasCopied);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Copies the file if it does not already exist. If an existing file has a higher
		/// version number then it will not be overwritten regardless of whether or not the
		/// parameter specifies overwriting files of the same version.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool CopyVersionedTextFile(string sourceFilespec, string destFilespec,
			bool overwriteSameVersion, out bool fileWasCopied)
		{
			var sourceInfo = new FileInfo(sourceFilespec);
			var destInfo = new FileInfo(destFilespec);

			bool overWrite = false;
			fileWasCopied = false;

			if (!sourceInfo.Exists)
			{
				MessageBox.Show(string.Format(Localizer.Str("Problem copying file") + " {0} " +
					Localizer.Str("to") + " {1}:", sourceFilespec, destFilespec), Localizer.Str("Synozo"));
				return false;
			}

			if (!destInfo.Exists)
				overWrite = true;
			else if (FilesAreSame(sourceFilespec, destFilespec))
				overWrite = overwriteSameVersion;
			else
			{
				int srcMajorVer = 0, srcMinorVer = 0;
				// A read failure on either file stops the copy and returns false; the message has
				// already been shown by GetTextFileVersion.
				if (!GetTextFileVersion(sourceFilespec, ref srcMajorVer, ref srcMinorVer))
					return false;

				int dstMajorVer = 0, dstMinorVer = 0;
				if (!GetTextFileVersion(destFilespec, ref dstMajorVer, ref dstMinorVer))
					return false;

				// A higher major version always wins whatever the minor part is; a lower source
				// version never overwrites, so a newer destination is kept even when
				// overwriteSameVersion is true.
				if (srcMajorVer == dstMajorVer && srcMinorVer == dstMinorVer)
					overWrite = overwriteSameVersion;
				else if (srcMajorVer > dstMajorVer)
					overWrite = true;
				else if (srcMajorVer == dstMajorVer && srcMinorVer > dstMinorVer)
					overWrite = true;
			}

			if (overWrite)
			{
				try
				{
					if (destInfo.Exists)
						destInfo.Attributes = FileAttributes.Normal;

					sourceInfo.CopyTo(destFilespec, true);
					fileWasCopied = true;
				}
				catch (Exception ex)
				{
					MessageBox.Show(string.Format(Localizer.Str("Problem copying file") + " {0} " +
						Localizer.Str("to") + " {1}:\n{2}",
						sourceFilespec, destFilespec, ex.Message), Localizer.Str("Synozo"));
					return false;
				}
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Uses a regular expression to extract the file version
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool GetTextFileVersion(string filespec, ref int majorVer, ref int minorVer)
		{
			// The dot between major and minor is unescaped, so any single character separates
			// them, and the version must appear within the first 10 lines; a file with no match
			// leaves the caller's zeros unchanged and still returns true.
			var expr = new Regex(@"#[ ]*version[ ]*=?[ ]*([0-9]+).([0-9]+)", RegexOptions.IgnoreCase);
			bool success = true;

			try
			{
				//go through each of the first 10 lines in the file, one by one, until you come
				//to the version line, assuming, of course, that there is a version line.  Most
				//files do not yet have a version line.
				string[] listOfLines = File.ReadAllLines(filespec);
				// Only the first 10 lines are examined, even though the whole file has been read.
				for (int i = 0; i < 10 && i < listOfLines.Length; i++)
				{
					Match match = expr.Match(listOfLines[i]);
					if (match.Success)
					{
						// Convert.ToInt16 throws OverflowException when a number is above 32767;
						// the catch below shows a message and returns false, which makes the
						// versioned copy give up.
						majorVer = Convert.ToInt16(match.Groups[1].Value);
						// The minor part is right-padded with zeros and cut to three digits, so
						// "5.1" gives minor 100 and "5.15" gives 150; this makes 1.2 newer than
						// 1.15 (200 against 150) instead of comparing the digits as plain
						// integers.
						string minorVerString = (match.Groups[2].Value + "00").Substring(0, 3);
						minorVer = Convert.ToInt16(minorVerString);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(string.Format(Localizer.Str("Problem reading file") + " {0}:\n{1}",
					filespec, ex.Message), Localizer.Str("Synozo"));
				success = false;
			}

			return success;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Compares two files to see if they are the same size and have the exact same data.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool FilesAreSame(string filespec1, string filespec2)
		{
			byte[] file1 = File.ReadAllBytes(filespec1);
			byte[] file2 = File.ReadAllBytes(filespec2);
			return file1.SequenceEqual(file2);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Sets the attributes of the file if it exists. Otherwise, it does nothing.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static void SetFileAttributes(string fileSpec, FileAttributes fileAttributes)
		{
			var fileInfo = new FileInfo(fileSpec);
			if (fileInfo.Exists)
			{
				try
				{
					fileInfo.Attributes = fileAttributes;
				}
				catch { }
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns a collection of FileInfo objects for the matching files in the
		/// specified folder.
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <param name="fileFilter">The file filter.</param>
		/// <returns>
		/// 	<c>IEnumerable<FileInfo></c> A collection of FileInfo objects.
		/// </returns>
		/// ------------------------------------------------------------------------------------
		public static IEnumerable<FileInfo> GetFilesInFolder(string folder, string fileFilter)
		{
			try
			{
				var dirInfo = new DirectoryInfo(folder);
				return dirInfo.GetFiles(fileFilter);
			}
			catch (Exception)
			{
				ErrorUtils.LogParameters(folder, fileFilter);
				throw;
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns a collection of DirectoryInfo objects for the matching folders in the
		/// specified folder.
		/// </summary>
		/// <param name="folder">The folder.</param>
		/// <param name="folderFilter">The folder filter.</param>
		/// <returns>
		/// 	<c>IEnumerable<DirectoryInfo></c> A collection of DirectoryInfo objects.
		/// </returns>
		/// ------------------------------------------------------------------------------------
		public static IEnumerable<DirectoryInfo> GetFolders(string folder, string folderFilter)
		{
			var dirInfo = new DirectoryInfo(folder);
			return dirInfo.GetDirectories(folderFilter);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Determine if the specified folder is writable.
		/// </summary>
		/// <param name="filespec">The filespec.</param>
		/// ------------------------------------------------------------------------------------
		public static bool FolderIsWritable(string filespec)
		{
			// The probe file name is fixed, so an existing file of that name is removed before the
			// test; if it is still there afterwards, the folder counts as not writable.
			var fileInfo = new FileInfo(filespec.WithBSlash() + "testwrite.tmp");
			FileStream fs = null;
			try
			{
				if (fileInfo.Exists)
				{
					fileInfo.Attributes = FileAttributes.Normal;
					fileInfo.Delete();
				}

				if (fileInfo.Exists)
					return false;

				fs = fileInfo.Create();
				fs.Close();
				fileInfo.Delete();
			}
			catch
			{
				return false;
			}
			finally
			{
				if (fs != null)
					fs.Close();
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Determines whether specified filespec is valid.
		/// </summary>
		/// <param name="destFileSpec">The dest file spec.</param>
		/// <returns>
		/// <c>true</c> if [is valid file spec] [the specified dest file spec]; otherwise, <c>false</c>.
		/// </returns>
		/// ------------------------------------------------------------------------------------
		public static bool FileSpecIsValid(string destFileSpec)
		{
			try
			{
				var fileInfo = new FileInfo(destFileSpec);
				// A path is rejected when its text does not begin with the directory that FileInfo
				// resolves, so relative paths and paths that normalise differently return false.
				if (!destFileSpec.ToLowerInvariant().StartsWith(fileInfo.DirectoryName.ToLowerInvariant()))
					return false;
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the folder name.
		/// </summary>
		/// <param name="fileSpec">The file spec.</param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		public static string GetFolderName(string fileSpec)
		{
			if (fileSpec.Contains("*") || fileSpec.Contains("?"))
				return BeforeLastSeparator(fileSpec);

			try
			{
				var fileInfo = new FileInfo(fileSpec);
				return fileInfo.Directory.ToString();
			}
			catch
			{
				return BeforeLastSeparator(fileSpec);
			}
		}

		private static string BeforeLastSeparator(string fileSpec)
		{
			// Only Path.DirectorySeparatorChar is searched; a path using the alternate separator
			// gives an empty result.
			int separatorPos = fileSpec.LastIndexOf(Path.DirectorySeparatorChar);
			// A separator at position 0 also gives an empty string, so a path like "\file" has
			// neither folder nor file name here.
			if (separatorPos <= 0)
				return "";
			return fileSpec.Substring(0, separatorPos);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the file name.
		/// </summary>
		/// <param name="fileSpec">The file spec.</param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		public static string GetFileName(string fileSpec)
		{
			if (fileSpec.Contains("*") || fileSpec.Contains("?"))
				return AfterLastSeparator(fileSpec);

			try
			{
				var fileInfo = new FileInfo(fileSpec);
				return fileInfo.Name;
			}
			catch
			{
				return AfterLastSeparator(fileSpec);
			}
		}

		private static string AfterLastSeparator(string fileSpec)
		{
			int separatorPos = fileSpec.LastIndexOf(Path.DirectorySeparatorChar);
			if (separatorPos < 0)
				return fileSpec;
			return fileSpec.Substring(separatorPos + 1);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the date and time the specified file was last modified.
		/// </summary>
		/// <param name="fileSpec">The file spec.</param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		public static DateTime GetModificationDate(string fileSpec)
		{
			try
			{
				var fileInfo = new FileInfo(fileSpec);
				if (!fileInfo.Exists)
					return new DateTime();

				return fileInfo.LastWriteTime;
			}
			catch
			{
				return new DateTime();
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the size of the specified file in bytes.
		/// </summary>
		/// <param name="fileSpec">The file spec.</param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		public static long GetFileSize(string fileSpec)
		{
			try
			{
				var fileInfo = new FileInfo(fileSpec);
				// Length throws for a missing file, so a missing file and an empty one both return
				// 0.
				return fileInfo.Length;
			}
			catch
			{
				return 0L;
			}
		}

		/// ------------------------------------------------------------------------------------
		public static string GetFileExtension(string fileSpec)
		{
			FileInfo fileInfo = new FileInfo(fileSpec);

			return fileInfo.Extension;
		}
		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Scans the entire file looking for the first encoding statement.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string ScanFileForEncoding(string fileSpec)
		{
			string text;

			// StreamReader detects byte-order marks and otherwise reads UTF-8, so the scan assumes
			// the encoding line is readable as text.
			using (var reader = new StreamReader(fileSpec))
				text = reader.ReadToEnd();

			return ScanTextForForEncoding(text);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Scans the specified text looking for the first occurance of the pattern
		/// "Encoding = ...". If encoding is not specified, an empty string is returned.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string ScanTextForForEncoding(string text)
		{
			// The lazy name stops at the first whitespace, and that whitespace must be present, so
			// a value at the very end of the text is not found; the second group holds just the
			// name after the equals sign.
			var regex = new Regex(@"(encoding|codepage)\s*=\s*(\w+?)\s", RegexOptions.IgnoreCase);
			Match match = regex.Match(text);
			if (match.Success)
			{
				return match.Groups[2].Value;
			}

			return "";
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Attemps to write the specified text file to the specified file. If unsucessful at
		/// any step of the way, false is returned; Otherwise true is returned.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool WriteTextToFile(string text, string fileSpec, string encoding)
		{
			byte[] fileBytes;
			try
			{
				var teckit = new TECKitWrapper(encoding, ScrTextCollection.SettingsDirectory);
				fileBytes = teckit.Convert(text);
				File.WriteAllBytes(fileSpec, fileBytes);
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// If file exists, opens file at specified filepath and reads as unicode unless another
		/// encoding format is specified by the specified encoding parameter. If a problem
		/// is encountered, false is returned; Otherwise true is returned.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool ReadFile(string fileSpec, ref string text, string encoding)
		{
			if (!File.Exists(fileSpec))
				return false;

			try
			{
				var teckit = new TECKitWrapper(encoding, ScrTextCollection.SettingsDirectory);
				var fileBytes = File.ReadAllBytes(fileSpec);
				text = teckit.Convert(fileBytes);
			}
			catch
			{
				return false;
			}

			return true;
		}

		// Similar to ReadFile, but throws exceptions
		public static void ReadFileWithExceptions(string fileSpec, out string text, string encoding)
		{
			var teckit = new TECKitWrapper(encoding, ScrTextCollection.SettingsDirectory);
			var fileBytes = File.ReadAllBytes(fileSpec);

			// determine if file is converted into UTF8 and if it is then convert to UTF-8 first
			var enc = GetFileEncoding(fileSpec);
			// Encoding.Default stands for "no byte-order mark found", and those bytes are passed
			// on untouched. Only UTF-16 files are converted to UTF-8 before TECKit sees them;
			// their mark is removed too, because Encoding.Convert drops it.
			if (!Equals(enc, Encoding.Default) && !Equals(enc, Encoding.UTF8))
				fileBytes = Encoding.Convert(enc, Encoding.UTF8, fileBytes);

			string message;
			text = teckit.Convert(fileBytes, out message);
			// Any message from the conversion becomes an exception, so partly converted text is
			// never returned.
			if (!String.IsNullOrEmpty(message))
				throw new EncodingException(message, null);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Makes an exact copy  of the specified source folder in the specified destination
		/// folder, including sub-folders and all their files. If the destination folder does not
		/// exist, it will be created. If the destination folder already exists, all its contents
		/// are removed before copying any source folder files or sub-folders.
		/// </summary>
		/// <param name="sourceFolder">Source folder.</param>
		/// <param name="destFolder">Destination folder.</param>
		/// <returns>True if entire folder successfully copied, false otherwise.</returns>
		/// ------------------------------------------------------------------------------------
		public static bool CopyFolder(string sourceFolder, string destFolder)
		{
			var dirInfo = new DirectoryInfo(sourceFolder);
			DirectoryInfo[] subfolders = dirInfo.GetDirectories();
			try
			{
				foreach (var subfolder in subfolders)
				{
					var newDestFolder = Path.Combine(destFolder, subfolder.Name);
					// Each subfolder is created before recursing; the top destination folder
					// itself is assumed to exist already.
					if (!FolderExists(newDestFolder) && !CreateFolder(newDestFolder))
						return false;

					if (!CopyFolder(subfolder.FullName, newDestFolder))
						return false;
				}
			}
			catch
			{
				return false;
			}

			try
			{
				FileInfo[] files = dirInfo.GetFiles();
				// Files are copied with overwrite false, so an existing destination file makes the
				// whole copy fail; the destination is not emptied beforehand.
				if (files.Any(file => !CopyFile(file.FullName, Path.Combine(destFolder, file.Name), false)))
					return false;
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Given a base directory and a rooted path, return the path relative to the base directory.
		/// </summary>
		/// <param name="baseDirectory">must be rooted, e.g. C:\My Documents</param>
		/// <param name="fullPath">must be rooted and in baseDirectory, e.g. C:\My Documents\File.txt</param>
		/// <returns>Path relative to base directory, e.g. File.txt</returns>
		public static string RelativeFileName(string baseDirectory, string fullPath)
		{
			if (!Path.IsPathRooted(fullPath))
				throw new ArgumentException("FullPath must be rooted.");

			// don't sweat the trailing '\' if it's there.
			baseDirectory = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar);
			fullPath = Path.GetFullPath(fullPath);

			// The prefix test is case-sensitive and requires a separator after the base folder;
			// the base folder itself gives an empty relative path.
			if (!fullPath.StartsWith(baseDirectory) || (fullPath.Length > baseDirectory.Length &&
				fullPath[baseDirectory.Length] != Path.DirectorySeparatorChar))
				throw new ArgumentException("FullPath must be under BaseDirectory here.");

			if (fullPath.Length == baseDirectory.Length)
				return "";

			return fullPath.Substring(baseDirectory.Length + 1);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the file encoding.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <returns></returns>
		/// ------------------------------------------------------------------------------------
		public static Encoding GetFileEncoding(string fileName)
		{
			Encoding fileEncoding = null;
			var fileInfo = new FileInfo(fileName);
			FileStream fileStream = null;

			try
			{
				fileStream = fileInfo.OpenRead();
				// BigEndianUnicode is checked before Unicode because their two-byte marks differ
				// in order; UTF-8's three-byte mark cannot be confused with either.
				var encodingsToCheck = new[] { Encoding.BigEndianUnicode, Encoding.Unicode, Encoding.UTF8 };

				foreach (var enc in encodingsToCheck)
				{
					fileStream.Position = 0;
					byte[] encPreamble = enc.GetPreamble();
					bool matched = true;

					// A file shorter than the mark reads -1, which never equals a mark byte, so it
					// does not match.
					for (int i = 0; matched && i < encPreamble.Length; i++)
						matched = (encPreamble[i] == fileStream.ReadByte());

					if (matched)
					{
						fileEncoding = enc;
						break;
					}
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
			}

			// Encoding.Default is returned for files without a byte-order mark and when opening
			// fails with an IOException.
			return fileEncoding ?? Encoding.Default;
		}
	}
}
