using System;
using System.Linq;

namespace Utilities
{
	/// <summary>
	/// A collection of little methods that tell us what operating system we're on.
	/// Linux is different from Windows.
	/// Mono is different from .NET.
	/// </summary>
	public static class Platform
	{
		static private bool? m_isMono;

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return true if the platform is Linux (The other category is Windows, since
		/// .Net can only run only on Windows and Linux.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool IsLinux
		{
			// Any platform id other than Unix counts as Windows here.
			get { return Environment.OSVersion.Platform == PlatformID.Unix; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return true if the platform is Windows
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool IsWindows
		{
			// True for every platform that IsLinux does not report as Unix.
			get { return !IsLinux; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return true if the platform is Mono
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool IsMono
		{
			get
			{
				// Computed once and cached. Mono is detected by the presence of the Mono.Runtime
				// type.
				if (m_isMono == null)
					m_isMono = (Type.GetType("Mono.Runtime") != null);

				return (bool)m_isMono;
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return true if the platform is .Net (not Mono)
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static bool IsDotNet
		{
			// Any runtime without the Mono.Runtime type counts as .NET.
			get { return !IsMono; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return the short string for Linux, empty string if not Linux.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string ShortLinuxVersionString
		{
			get { return IsLinux ? "-Linux" : string.Empty; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Return the long string for Linux, empty string if not Linux.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public static string LongLinuxVersionString
		{
			get
			{
				if (!IsLinux)
					return string.Empty;

				// The result is "-Linux package " followed by the first installed package matching
				// the search string. When none is found, it is "-Linux " with a trailing space.
				var synozoDebPackage = String.Empty;
				var matchingPackages = DebianPackageUtils.FindInstalledPackages("synozo");
				if (matchingPackages.Any())
					synozoDebPackage = String.Format("package {0}", matchingPackages.First());

				return String.Format("{0} {1}", ShortLinuxVersionString, synozoDebPackage);
			}
		}

		public static string ComputerName
		{
			get
			{
				// On Windows the COMPUTERNAME environment variable is used, which is null if
				// unset. Elsewhere Environment.MachineName is used.
				if(IsWindows)
					return Environment.GetEnvironmentVariable("COMPUTERNAME");
				else
					return Environment.MachineName;
			}
		}
	}
}
