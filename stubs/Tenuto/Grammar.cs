// Stand-in for the grammar expression types of the outside RELAX NG library (Tenuto.Grammar).
// 003_Utilities' Tenuto.Verifier.Token names these types in its Accepts overloads; no member of
// them is called anywhere, so each is an empty expression class.
namespace Tenuto.Grammar {

	/// <summary>Base of the grammar expressions.</summary>
	public abstract class Expression {
	}

	public class ElementExp : Expression {
	}

	public class AttributeExp : Expression {
	}

	public class ListExp : Expression {
	}

	public class DataExp : Expression {
	}

	public class ValueExp : Expression {
	}
}
