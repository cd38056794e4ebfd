namespace Synozo
{
	/// <summary>
	/// NOTE: Once this class has been been placed in a HashSet or Dictionary the Type
	/// and Marker properties should not be modified.
	/// </summary>
	public sealed class UsfmParserElement
	{
		public readonly UsfmElementTypes Type;
		public readonly string Marker;

		public UsfmParserElement(UsfmElementTypes type, string marker)
		{
			Type = type;
			Marker = marker;
		}

		public override bool Equals(object obj)
		{
			var other = obj as UsfmParserElement;
			if (other != null && other.Type == Type)
				return other.Marker == Marker;

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes Marker alone, which stays consistent with Equals because equal elements share
			// a Marker; a null Marker throws here.
			return Marker.GetHashCode();
		}
	}
}
