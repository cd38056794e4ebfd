namespace org.relaxng.datatype
{
	/// <summary>Factory that returns a datatype library based
	/// on the namespace URI.
	/// </summary>
	public interface DatatypeLibraryFactory
	{
		/// <summary>
		/// One library serves one datatype namespace, and types inside it are named by local name.
		/// </summary>
		DatatypeLibrary createDatatypeLibrary(string namespaceURI);
	}
}
