using System;
using Utilities;
using System.Xml.Serialization;
using System.Security;

namespace Synozo
{
	/// <summary>
	/// Provides information about synozo users.
	/// </summary>
	public class SynozoUser
	{
		public static String UserName
		{
			get
			{
				return RegistrationInfo.GetRegistrationName();
			}
		}

		public static String SafeUserName
		{
			get
			{
				return SafeNameFromName(UserName);
			}
		}

		/// <summary>
		/// Returns a PT5-safe (no chars like ( ) are allowed) user name from a santizied user name.
		/// Use this when saving files that don't need unsanitizing.
		/// </summary>
		public static string SafeNameFromName(String name)
		{
			// '#' is the escape character. NameFromSafeName must use the same character to reverse
			// this.
			return StringUtils.EscapeString(name, '#', '(', ')', '[', ']', '{', '}');
		}

		/// <summary>
		/// Returns a user-friendly name from a sanitized name (i.e. it's not really sanitizing because
		/// that would be weaker... it really unsanitizes it).
		/// </summary>
		public static string NameFromSafeName(String safeName)
		{
			// Only reverses escaping done with '#', as in SafeNameFromName.
			return StringUtils.UnescapeString(safeName, '#');
		}
	}
}
