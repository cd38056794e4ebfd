namespace org.relaxng.datatype
{
	/// <summary>Optional streaming data type validator: you get potentially better performance
	/// when you use this interface (okay, it is ugly).
	/// </summary>
	public interface DatatypeStreamingValidator
	{
		/// <summary>
		/// Text may come in chunks. IsValid and CheckValid judge all the chunks together.
		/// </summary>
		void AddCharacters(char[] buf, int start, int len);
		bool IsValid();
		void CheckValid();
	}
}
