// Stand-in for the Datatype interface of the outside RELAX NG datatype library
// (org.relaxng.datatype). 003_Utilities' DatatypeBuilder and DatatypeLibrary return it; no member
// of it is called anywhere.
namespace org.relaxng.datatype {

	public interface Datatype {
	}
}
