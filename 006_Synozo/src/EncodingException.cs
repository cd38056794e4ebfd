using System;

namespace Synozo
{
	/// <summary>
	/// Text could not be converted to or from the project's encoding without loss.
	/// </summary>
	public class EncodingException : Exception
	{
		/// <param name="message">What failed (converter and file).</param>
		/// <param name="reencodedText">The text as it reads after a round trip through the
		/// encoding, or null.</param>
		public EncodingException(string message, string reencodedText) : base(message)
		{
			ReencodedText = reencodedText;
		}

		public string ReencodedText { get; private set; }
	}
}
