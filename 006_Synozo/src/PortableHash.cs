using System;
using System.Security.Cryptography;
using System.Text;

namespace Synozo
{
    /// <summary>
    /// Create a password hash that is portable between operating systems
    /// </summary>
    public class PortableHash
    {
        /// <summary>
        /// Create a password hash that is portable between operating systems
        /// </summary>
        /// <param name="user">user name</param>
        /// <param name="salt">salt for the hash</param>
        /// <returns>a hash composed of  URL safe characters</returns>
        public static string Create(string user, string salt)
        {
            // The salt goes on both sides of the user value, and UTF-8 gives the same bytes on
            // every operating system.
            byte[] preHash = Encoding.UTF8.GetBytes(salt + user + salt);
            byte[] hash = SHA256.Create().ComputeHash(preHash);
            // SHA-256 gives 32 bytes, which encode as 44 Base64 characters ending in a single '='
            // pad.
            char[] chars = Convert.ToBase64String(hash).ToCharArray();
            // '+' and '/' are swapped for the URL-safe '-' and '_', and the trailing '=' is left
            // unchanged.
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] == '+')
                    chars[i] = '-';
                else if (chars[i] == '/')
                    chars[i] = '_';
            }
            return new string(chars);
        }
    }
}
