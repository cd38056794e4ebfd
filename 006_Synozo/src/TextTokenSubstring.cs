/*
 * Marks a span of a token's text by offset and length. Text cuts the span out, InventoryText
 * returns an override when one is set, and Message attaches a note.
 */
namespace Synozo
{
    public class TextTokenSubstring {
        public ITextToken Token;
        public int Offset;
        public int Length;
        private string inventoryString;

        private string message = "";

        public TextTokenSubstring(ITextToken token, int offset, int length) {
            this.Token = token;
            this.Offset = offset;
            this.Length = length;
        }

        /// <summary>
        /// Returns the span text unless a non-null override was assigned.
        /// </summary>
        public string InventoryText {
            get {
                if (inventoryString == null) {
                    return Text;
                }
                else {
                    return inventoryString;
                }
            }
            set {
                this.inventoryString = value;
            }
        }

        public string Text {
            get {
                return Token.Text.Substring(Offset, Length);
            }
        }

        public string Message {
            get {
                return message;
            }
            set {
                message = value;
            }
        }

        /// <summary>
        /// Shows the span between double backslashes plus the message: token "abcdef", offset 2,
        /// length 2 and message "x" give ab\\cd\\ef x.
        /// </summary>
        public override string ToString() {
            return Token.Text.Substring(0, Offset) + "\\\\" + Text + "\\\\" + Token.Text.Substring(Offset + Length) + " " + Message;
        }
    }
}
