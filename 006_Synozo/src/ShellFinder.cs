using System;
using System.IO;

namespace Synozo
{
	/// <summary>
	/// Find an executable in the same directory as the calling application.
	/// Optionally, if extra paths are specified, search them too.
	/// Optionally, if the flag is set, look in the system path too.
	/// </summary>
	public class ShellFinder
	{
		public string ExecutableName;
		public bool SearchSystemPath;
		public string ExtraPath;
		private string executableFullPath = "";


		/// <summary>
		/// Get the base directory of the calling application.
		/// </summary>
		public string CallingApplicationPath => AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// The directory that contains the executable.
		/// </summary>
		public string ExecutableDirectory => Path.GetDirectoryName( ExecutableFullPath );

		/// <summary>
		/// Reading searches once while the field is empty and throws ApplicationException if
		/// nothing is found. Setting stores the absolute path and keeps ExecutableName in step.
		/// </summary>
		public string ExecutableFullPath
		{
			get
			{
				if (string.IsNullOrEmpty(executableFullPath))
					FindExecutable();

				return executableFullPath;
			}

			set
			{
				if (value == executableFullPath)
					return;

				executableFullPath = Path.GetFullPath(value);
				ExecutableName = Path.GetFileName(executableFullPath);
			}
		}

		/// <summary>
		/// The search order is the application directory and everything beneath it, then each
		/// ExtraPath entry, then PATH when SearchSystemPath is set. Any exception during the search
		/// ends as the same not-found exception.
		/// </summary>
		internal void FindExecutable()
		{
			try
			{
				executableFullPath = FindBeneath(CallingApplicationPath, ExecutableName);

				if (executableFullPath != null)
					return;

				foreach (string path in IterateSearchPaths())
				{
					// The field is set before the check so the property getter sees it non-empty
					// and does not start a new search.
					executableFullPath = Path.Combine(path, ExecutableName);

					if (File.Exists(ExecutableFullPath))
						return;
				}
			}
			catch
			{
			}

			// Cleared so the next read of ExecutableFullPath searches again.
			executableFullPath = null;
			throw new ApplicationException("Could not find executable:" + ExecutableName);
		}

		/// <summary>
		/// Produce the path(s) to research
		/// </summary>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerable<string> IterateSearchPaths()
		{
			if (!string.IsNullOrEmpty(ExtraPath))
			{
				foreach (string path in PathSplit(ExtraPath))
				{
					yield return path;
				}
			}

			if (SearchSystemPath)
			{
				foreach (string path in PathSplit(System.Environment.GetEnvironmentVariable("PATH")))
				{
					yield return path;
				}
			}
		}

		/// <summary>
		/// Iterator that returns a path separated string's parts.
		/// </summary>
		/// <param name="pathSeparatorDelimitedPaths"></param>
		/// <returns></returns>
		internal System.Collections.Generic.IEnumerable<string> PathSplit(string pathSeparatorDelimitedPaths)
		{
			if (!string.IsNullOrEmpty(pathSeparatorDelimitedPaths))
			{
				foreach (string path in pathSeparatorDelimitedPaths.Split(Path.PathSeparator))
				{
					yield return path;
				}
			}
		}

		/// <param name="dir"></param>
		/// <param name="fname"></param>
		/// <returns>The full path to fname if found underneath dir, else null</returns>
		internal string FindBeneath(string dir, string fname)
		{
			string path = Path.Combine(dir, fname);
			if (File.Exists(path))
				return path;

			string[] dirs = Directory.GetDirectories(dir);
			foreach (string d in dirs)
			{
				path = Path.Combine(d, fname);
				if (File.Exists(path))
					return path;

				path = FindBeneath(d, fname);
				if (path != null)
					return path;
			}

			return null;
		}
	}
}
