/*
 * Looks up a datatype, or a builder for one, by local name.
 */
namespace org.relaxng.datatype
{
	public interface DatatypeLibrary
	{
		DatatypeBuilder CreateDatatypeBuilder(string baseTypeLocalName);
		Datatype CreateDatatype(string localTypeName);
	}
}
