using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Utilities
{
	/// <summary>
	/// Reads the Windows registry by full path names. Where there is no registry (or the key is
	/// missing) the readers return null.
	/// </summary>
	public static class RegistryU
	{
		/// <summary>
		/// Reads a string value. The path is the key followed by a backslash and the value name;
		/// a path ending in a backslash reads the key's default value.
		/// </summary>
		public static string GetString(string path)
		{
			int lastSlash = path.LastIndexOf('\\');
			if (lastSlash < 0)
				return null;
			try
			{
				return Registry.GetValue(path.Substring(0, lastSlash), path.Substring(lastSlash + 1), null) as string;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Lists the values of a key as "name=value" strings, or null if the key does not exist.
		/// </summary>
		/// <param name="hive">the hive's name, such as "hkey_local_machine" (any case)</param>
		/// <param name="subKey">the key's path below the hive</param>
		public static List<string> List(string hive, string subKey)
		{
			RegistryKey root = GetHive(hive);
			if (root == null)
				return null;
			try
			{
				using (RegistryKey key = root.OpenSubKey(subKey))
				{
					if (key == null)
						return null;
					List<string> entries = new List<string>();
					foreach (string name in key.GetValueNames())
						entries.Add(name + "=" + key.GetValue(name));
					return entries;
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static RegistryKey GetHive(string hive)
		{
			switch (hive.ToUpperInvariant())
			{
				case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
				case "HKEY_CURRENT_USER": return Registry.CurrentUser;
				case "HKEY_CLASSES_ROOT": return Registry.ClassesRoot;
				case "HKEY_USERS": return Registry.Users;
				case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
			}
			return null;
		}
	}
}
