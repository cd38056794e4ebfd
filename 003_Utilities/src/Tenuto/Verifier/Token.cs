/*
 * Interface a token implements to report which grammar expressions, or plain text, it accepts.
 */
namespace Tenuto.Verifier {

	using Tenuto.Grammar;

	public interface Token {
		bool Accepts(ListExp exp);
		bool Accepts(ElementExp exp);
		bool Accepts(AttributeExp exp);
		bool Accepts(DataExp exp);
		bool Accepts(ValueExp exp);

		bool AcceptsText();
	}
}
