/*
 * Collects named parameters for a datatype, then creates the configured datatype.
 */
namespace org.relaxng.datatype
{
	public interface DatatypeBuilder
	{
		void AddParameter(string name, string strValue, ValidationContext context);
		Datatype CreateDatatype();
	}
}
