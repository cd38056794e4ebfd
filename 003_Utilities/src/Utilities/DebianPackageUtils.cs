using System;
using System.Collections.Generic;
using System.IO;

namespace Utilities
{
	/// <summary>
	/// Reads the Debian package database (/var/lib/dpkg/status).
	/// </summary>
	public static class DebianPackageUtils
	{
		private const string statusFile = "/var/lib/dpkg/status";

		/// <summary>
		/// The "name version" of each installed package whose name contains the search text, in
		/// the database's order; empty where there is no database.
		/// </summary>
		public static IEnumerable<string> FindInstalledPackages(string search)
		{
			List<string> found = new List<string>();
			if (!File.Exists(statusFile))
				return found;
			string package = null, version = null;
			bool installed = false;
			foreach (string line in File.ReadAllLines(statusFile))
			{
				if (line.Length == 0)
				{
					AddIfMatch(found, search, package, version, installed);
					package = version = null;
					installed = false;
				}
				else if (line.StartsWith("Package:"))
					package = line.Substring(8).Trim();
				else if (line.StartsWith("Version:"))
					version = line.Substring(8).Trim();
				else if (line.StartsWith("Status:"))
					installed = line.EndsWith(" installed");
			}
			AddIfMatch(found, search, package, version, installed);
			return found;
		}

		private static void AddIfMatch(List<string> found, string search, string package, string version, bool installed)
		{
			if (installed && package != null && package.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
				found.Add(version == null ? package : package + " " + version);
		}
	}
}
