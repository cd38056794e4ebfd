namespace Synozo
{
	public struct WordAndPunct
	{
		public string Word;
		public string Punct;
		/// <summary>
		/// Zero-based offset to next character
		/// </summary>
		public int Offset;
		public override string ToString()
		{
			// The fields are slash-separated, e.g. "word/,/5".
			return Word + "/" + Punct + "/" + Offset;
		}
	}
}
