using NetLoc;
using System;
using System.IO;

namespace Synozo
{
	/// <summary>
	/// Utility class to block all attempts to access the Internet
	/// </summary>
	public class InternetDisabler
	{
		/// <summary>
		/// Null until Setup is called; while null, Active reads false and setting it throws.
		/// </summary>
		private static string path;

		/// <summary>
		/// Setup where the disable file should keep
		/// The path must be in newly setup in order to move path
		/// </summary>
		/// <param name="_path">path where the file should reside</param>
		public static void Setup(string _path)
		{
			// Only the path changes; a marker file at the previous path is neither moved nor
			// deleted.
			path = _path;
		}

		/// <summary>
		/// If the disabling sentinel is present, throw an exception that
		/// our code is trying to access the Internet when not supposed to
		/// </summary>
		public static void VerifySafety()
		{
			// Call this before any request; it throws while the marker file exists.
			if (Active)
				throw new InvalidOperationException(Localizer.Str("Bug in Synozo caused attempted access to Internet. Request has been blocked."));
		}

		/// <summary>
		/// Tests a remote server to see if it is either a private network or
		/// local address
		/// </summary>
		/// <param name="address">restration string or URL</param>
		/// <returns></returns>
		public static bool SafeAddress(string address)
		{
			if (address.Contains(@"/") || address.Contains(@":"))
			{
				// get just the domain portion
				int pos = address.IndexOf(@"://");
				if (pos >= 0)
					address = address.Substring(pos + 3);
				// Once the scheme is removed, the first colon starts the port.
				pos = address.IndexOf(@":");
				if (pos >= 0)
					address = address.Substring(0, pos);
				pos = address.IndexOf(@"/");
				if (pos >= 0)
					address = address.Substring(0, pos);
			}

			// look for safe prefixes
			// http://en.wikipedia.org/wiki/Private_network#Private_IPv4_address_spaces
			if (address.StartsWith(@"192.168.") || // class C
				IsPrivateClassB(address) || // class B
				address.StartsWith(@"10.") || // class A
				address.StartsWith(@"25.") || // Hamacchi virtual private network
				address.StartsWith(@"169.254.")) // local link
				return true;

			// localhost
			return address.StartsWith(@"127.0.0.1") || address.Equals(@"localhost", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True if the address lies in the private range 172.16.0.0 - 172.31.255.255
		/// </summary>
		private static bool IsPrivateClassB(string address)
		{
			if (!address.StartsWith(@"172."))
				return false;
			string[] parts = address.Split('.');
			int second;
			return parts.Length > 1 && int.TryParse(parts[1], out second) && second >= 16 && second <= 31;
		}

		/// <summary>
		/// If the disabling sentinel is present, returns true; false if not.
		/// </summary>
		/// <value><c>true</c> if active, it's forbidden to use the Internet; otherwise, <c>false</c>.</value>
		public static bool Active
		{
			get
			{
				if (path == null)
					return false;
				// The file's existence is checked on every read, so creating or deleting it from
				// outside takes effect immediately.
				return File.Exists(path);
			}
			set
			{
				if (path == null)
					throw new InvalidOperationException("Call Setup first");
				// Setting the state it is already in does nothing.
				if (!value && File.Exists(path))
					File.Delete(path);
				else if (value && !File.Exists(path))
					File.WriteAllText(path, @"This presence of this file disables all internet functions in Synozo.");
			}
		}
	}
}
