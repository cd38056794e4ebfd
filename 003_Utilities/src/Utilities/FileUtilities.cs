/*
 * Provides file helpers: a depth-limited recursive file search on DirectoryInfo, and a file stream
 * that flushes its data toward disk when closed.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Utilities
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Depth 0 searches only di, and each level passes depth minus one to its subdirectories,
		/// so depth 1 covers di and its immediate children. If access is denied, the error is
		/// logged and the files gathered so far are kept.
		/// </summary>
		public static FileInfo[] SearchFiles(this DirectoryInfo di, string searchPatten, int depth)
		{
			if (depth < 0) { throw new ArgumentOutOfRangeException("depth : but be 0 or more."); }

			var returnVal = new List<FileInfo>();

			try
			{
				if (depth == 0)
					return di.GetFiles(searchPatten);

				returnVal.AddRange(di.GetFiles(searchPatten));
				--depth;

				DirectoryInfo[] nextDirs = di.GetDirectories();

				foreach (DirectoryInfo nextDirInfo in nextDirs)
				{
					returnVal.AddRange(nextDirInfo.SearchFiles(searchPatten, depth));
				}
			}
			catch (UnauthorizedAccessException unAuthAccEx)
			{
				Trace.TraceError(unAuthAccEx.Message);
			}

			return returnVal.ToArray();
		}
	}

	/// <summary>
	/// This class ensures that files are written out to disk immediately, not
	/// held in a buffer until some arbitrary later time.
	/// </summary>
	public class FlushingStream : FileStream
	{
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern int FlushFileBuffers(IntPtr fileHandle);

		/// <summary>
		/// FileMode.Create overwrites an existing file.
		/// </summary>
		public FlushingStream(string path) : base(path, FileMode.Create)
		{
		}

		public override void Close()
		{
			this.Flush();
			// FlushFileBuffers is a kernel32 call that asks the OS to write its cache to disk. On
			// other platforms only the managed Flush runs.
			if (Platform.IsWindows)
			{
				FlushFileBuffers(this.SafeFileHandle.DangerousGetHandle());
			}
			base.Close();
		}
	}
}
