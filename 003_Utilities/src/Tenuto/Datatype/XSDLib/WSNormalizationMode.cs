namespace Tenuto.Datatype.XSDLib
{
	// White space normalization procedure mode
	public enum WSNormalizationMode
	{
		Preserve,
		Replace,
		/// <summary>
		/// Collapse does what Replace does, then merges space runs and trims.
		/// </summary>
		Collapse
	}
}
