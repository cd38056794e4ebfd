namespace org.relaxng.datatype
{
	/// <summary>
	/// Provides access methods  definition of some methods in the Validation Context
	/// </summary>
	public interface ValidationContext
	{
		/// <summary>Resolve namespace prefix</summary>
		string ResolveNamespacePrefix(string prefix);
		/// <summary>
		/// check if entityName is an unparsed entity
		/// </summary>
		bool IsUnparsedEntity(string entityName);
		/// <summary>
		/// Supports the XSD ENTITY and NOTATION datatypes, which refer to declarations in the DTD.
		/// </summary>
		bool IsNotation(string notationName);
	}
}
