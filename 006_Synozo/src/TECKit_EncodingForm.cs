namespace Synozo
{
	/// <summary>
	/// Encoding forms used with TECKit.
	/// </summary>
	public enum TECKit_EncodingForm
	{
		/// <summary>
		/// Values 1, 2 and 4 are single bits, not consecutive; keep them explicit.
		/// </summary>
		Bytes = 1,
		UTF8 = 2,
		UTF16LE = 4,
	}
}
