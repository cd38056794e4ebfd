/*
 * Turns Greek text into a digit string in which each Greek letter becomes a two-digit code from 01
 * to 24 in alphabet order. Capital, small, accented, breathing and diaeresis forms of a letter all
 * share that letter's code. Precomposed vowels that carry an iota subscript expand to the base
 * code followed by iota's 09. A bracket opens a three-character group that is copied without
 * mapping, an underscore becomes 00, and every other character is appended unchanged. The method
 * walks the input one UTF-16 character at a time with the 1-based Visual Basic string helpers,
 * appends each result in input order, pads with zeros and cuts to a fixed length only when a
 * positive length is asked for, and keeps no state between calls.
 */
using Microsoft.VisualBasic;

namespace Utilities
{
    /// <summary>
    /// Maps Greek letters to fixed two-digit codes so text can be compared as digit strings;
    /// accented and breathing forms share their base letter's code.
    /// </summary>
    public static partial class StringUtils
    {
        /// <summary>
        /// tLength of zero or less returns the code string at its natural length; a positive
        /// tLength pads or trims it to exactly that many characters.
        /// </summary>
        public static string ConvertGreek2Number(string tCodeForm, int tLength)
        {
            // Starts empty and grows by string concatenation on each pass, so a null or empty
            // input leaves it empty and the method returns an empty string, never null.
            var tCodeString = "";
            // Indexes are 1-based because the VB Strings helpers are used; Strings.Len treats a
            // null input as length zero, so null yields an empty result.
            for (var i = 1; i <= Strings.Len(tCodeForm); i++)
            {
                // Takes exactly one UTF-16 unit, so only precomposed letters can match a case
                // below; a base letter followed by a separate combining accent yields the base
                // letter's code and then the accent character unchanged, because that accent
                // matches no case.
                var tChr = Strings.Mid(tCodeForm, i, 1);
                // The switch has no default branch, so any character not listed (Latin letters,
                // digits, spaces, combining marks) keeps its own value in tChr and is appended as
                // it stands.
                switch (tChr)
                {
                    // A bracket starts a three-character group that is copied verbatim, bracket
                    // included, so the characters inside it are never mapped to codes.
                    case "[":
                        // Only take the group when all three characters exist; a bracket near the
                        // end of the input falls through as a lone "[" and the rest is processed
                        // normally.
                        if (i + 2 <= Strings.Len(tCodeForm))
                        {
                            // Worked trace: for "[xy]α" the bracket at i = 1 takes "[xy" and moves
                            // i to 3, the loop goes on at i = 4 where "]" matches no case and
                            // stays as it is, and "α" adds "01", giving "[xy]01".
                            tChr = Strings.Mid(tCodeForm, i, 3);
                            // Skips the two characters just consumed; with the loop's own
                            // increment the next pass starts right after the group.
                            i += 2;
                        }
                        break;
                    // --------------------
                    case "Α":
                    // Capital and small letters are listed separately because matching a string in
                    // a switch is ordinal and case-sensitive; since both reach the same code,
                    // letter case never changes the output.
                    case "α":
                    // The escaped entries are single precomposed characters, so they match only
                    // when the text uses that precomposed form rather than a base letter plus a
                    // combining mark.
                    case "\u0386":
                    case "\u03AC":
                    case "\u1F00":
                    case "\u1F01":
                    case "\u1F02":
                    case "\u1F03":
                    case "\u1F04":
                    case "\u1F05":
                    case "\u1F06":
                    case "\u1F07":
                    case "\u1F08":
                    case "\u1F09":
                    case "\u1F0A":
                    case "\u1F0B":
                    case "\u1F0C":
                    case "\u1F0D":
                    case "\u1F0E":
                    case "\u1F0F":
                    case "\u1F70":
                    case "\u1F71":
                    case "\u1FB0":
                    case "\u1FB1":
                    case "\u1FB6":
                    case "\u1FB8":
                    case "\u1FB9":
                    case "\u1FBA":
                    case "\u1FBB":
                        // Every alpha variant, with or without breathings and accents, collapses
                        // to the same code, so accents do not affect search or sort order.
                        tChr = "01";
                        break;
                    // --------------------
                    case "\u1F80":
                    // Each character in this group is one input character but produces four output
                    // digits, the alpha code and then the iota code, so the output can be longer
                    // than twice the input length.
                    case "\u1F81":
                    case "\u1F82":
                    case "\u1F83":
                    case "\u1F84":
                    case "\u1F85":
                    case "\u1F86":
                    case "\u1F87":
                    case "\u1F88":
                    case "\u1F89":
                    case "\u1F8A":
                    case "\u1F8B":
                    case "\u1F8C":
                    case "\u1F8D":
                    case "\u1F8E":
                    case "\u1F8F":
                    case "\u1FB2":
                    case "\u1FB3":
                    case "\u1FB4":
                    case "\u1FB7":
                    case "\u1FBC":
                        // Example: a single alpha-with-subscript character gives "0109", the same
                        // as a plain alpha followed by a plain iota.
                        tChr = "0109";
                        break;
                    // --------------------
                    case "Β":
                    case "β":
                        // Codes are fixed two-digit numbers assigned in alphabet order, so an
                        // ordinal comparison of two pure code strings follows letter order; for
                        // example "0102" sorts before "0103" because the second letter beta comes
                        // before gamma.
                        tChr = "02";
                        break;
                    // --------------------
                    case "Γ":
                    case "γ":
                        tChr = "03";
                        break;
                    // --------------------
                    case "Δ":
                    case "δ":
                        tChr = "04";
                        break;
                    // --------------------
                    case "Ε":
                    case "ε":
                    case "\u0388":
                    case "\u03AD":
                    case "\u1F10":
                    case "\u1F11":
                    case "\u1F12":
                    case "\u1F13":
                    case "\u1F14":
                    case "\u1F15":
                    case "\u1F18":
                    case "\u1F19":
                    case "\u1F1A":
                    case "\u1F1B":
                    case "\u1F1C":
                    case "\u1F1D":
                    case "\u1F72":
                    case "\u1F73":
                    case "\u1FC8":
                    case "\u1FC9":
                        // Epsilon's capital, small and escaped accented or breathing forms all
                        // collapse to 05.
                        tChr = "05";
                        break;
                    // --------------------
                    case "Ζ":
                    case "ζ":
                        tChr = "06";
                        break;
                    // --------------------
                    case "Η":
                    case "η":
                    case "\u0389":
                    case "\u03AE":
                    case "\u1F20":
                    case "\u1F21":
                    case "\u1F22":
                    case "\u1F23":
                    case "\u1F24":
                    case "\u1F25":
                    case "\u1F26":
                    case "\u1F27":
                    case "\u1F28":
                    case "\u1F29":
                    case "\u1F2A":
                    case "\u1F2B":
                    case "\u1F2C":
                    case "\u1F2D":
                    case "\u1F2E":
                    case "\u1F2F":
                    case "\u1F74":
                    case "\u1F75":
                    case "\u1FC6":
                    case "\u1FCA":
                    case "\u1FCB":
                        // Plain eta and all its accented and breathing forms give 07.
                        tChr = "07";
                        break;
                    // --------------------
                    case "\u1F90":
                    case "\u1F91":
                    case "\u1F92":
                    case "\u1F93":
                    case "\u1F94":
                    case "\u1F95":
                    case "\u1F96":
                    case "\u1F97":
                    case "\u1F98":
                    case "\u1F99":
                    case "\u1F9A":
                    case "\u1F9B":
                    case "\u1F9C":
                    case "\u1F9D":
                    case "\u1F9E":
                    case "\u1F9F":
                    case "\u1FC2":
                    case "\u1FC3":
                    case "\u1FC4":
                    case "\u1FC7":
                    case "\u1FCC":
                        // Eta forms carrying a subscript give eta's 07 followed by iota's 09,
                        // matching the pattern used for alpha and omega.
                        tChr = "0709";
                        break;
                    // --------------------
                    case "Θ":
                    case "θ":
                        tChr = "08";
                        break;
                    // --------------------
                    case "Ι":
                    // Iota with diaeresis and all accented iota forms share code 09, which is also
                    // the code appended for subscripts above.
                    case "ι":
                    case "ϊ":
                    case "\u038A":
                    case "\u03AF":
                    case "\u0390":
                    case "\u1F30":
                    case "\u1F31":
                    case "\u1F32":
                    case "\u1F33":
                    case "\u1F34":
                    case "\u1F35":
                    case "\u1F36":
                    case "\u1F37":
                    case "\u1F38":
                    case "\u1F39":
                    case "\u1F3A":
                    case "\u1F3B":
                    case "\u1F3C":
                    case "\u1F3D":
                    case "\u1F3E":
                    case "\u1F3F":
                    case "\u1F76":
                    case "\u1F77":
                    case "\u1FD0":
                    case "\u1FD1":
                    case "\u1FD2":
                    case "\u1FD3":
                    case "\u1FD6":
                    case "\u1FD7":
                    case "\u1FD8":
                    case "\u1FD9":
                    case "\u1FDA":
                    case "\u1FDB":
                        // Because 09 is also the second half of 0109, 0709 and 2409, a subscripted
                        // vowel produces the same digits as that vowel written with a separate
                        // plain iota.
                        tChr = "09";
                        break;
                    // --------------------
                    case "Κ":
                    case "κ":
                        tChr = "10";
                        break;
                    // --------------------
                    case "Λ":
                    case "λ":
                        tChr = "11";
                        break;
                    // --------------------
                    case "Μ":
                    case "μ":
                        tChr = "12";
                        break;
                    // --------------------
                    case "Ν":
                    case "ν":
                        tChr = "13";
                        break;
                    // --------------------
                    case "Ξ":
                    case "ξ":
                        tChr = "14";
                        break;
                    // --------------------
                    case "Ο":
                    case "ο":
                    case "\u038C":
                    case "\u03CC":
                    case "\u1F40":
                    case "\u1F41":
                    case "\u1F42":
                    case "\u1F43":
                    case "\u1F44":
                    case "\u1F45":
                    case "\u1F48":
                    case "\u1F49":
                    case "\u1F4A":
                    case "\u1F4B":
                    case "\u1F4C":
                    case "\u1F4D":
                    case "\u1F78":
                    case "\u1F79":
                    case "\u1FF8":
                    case "\u1FF9":
                        // Omicron and its escaped forms all give 15; omicron has no subscript
                        // group, so none of its forms expands past two digits.
                        tChr = "15";
                        break;
                    // --------------------
                    case "Π":
                    case "π":
                        tChr = "16";
                        break;
                    // --------------------
                    case "Ρ":
                    case "ρ":
                    case "\u1FE4":
                    case "\u1FE5":
                    case "\u1FEC":
                        // The escaped forms listed with rho map to the same 17 as the plain
                        // letter.
                        tChr = "17";
                        break;
                    // --------------------
                    case "Σ":
                    // Final sigma and medial sigma share code 18, so word-final forms match inside
                    // words.
                    case "ς":
                    case "σ":
                        // Capital, medial and final sigma all give 18.
                        tChr = "18";
                        break;
                    // --------------------
                    case "Τ":
                    case "τ":
                        tChr = "19";
                        break;
                    // --------------------
                    case "Υ":
                    case "υ":
                    case "ϋ":
                    case "\u038E":
                    case "\u03CD":
                    case "\u03B0":
                    case "\u1F50":
                    case "\u1F51":
                    case "\u1F52":
                    case "\u1F53":
                    case "\u1F54":
                    case "\u1F55":
                    case "\u1F56":
                    case "\u1F57":
                    case "\u1F59":
                    case "\u1F5B":
                    case "\u1F5D":
                    case "\u1F5F":
                    case "\u1F7A":
                    case "\u1F7B":
                    case "\u1FE0":
                    case "\u1FE2":
                    case "\u1FE3":
                    case "\u1FE6":
                    case "\u1FE7":
                    case "\u1FE8":
                    case "\u1FE9":
                    case "\u1FEA":
                    case "\u1FEB":
                        // Upsilon, its diaeresis form and all escaped forms listed here give 20.
                        tChr = "20";
                        break;
                    // --------------------
                    case "Φ":
                    case "φ":
                        tChr = "21";
                        break;
                    // --------------------
                    case "Χ":
                    case "χ":
                        tChr = "22";
                        break;
                    // --------------------
                    case "Ψ":
                    case "ψ":
                        tChr = "23";
                        break;
                    // --------------------
                    case "Ω":
                    case "ω":
                    case "\u038F":
                    case "\u03CE":
                    case "\u1F60":
                    case "\u1F61":
                    case "\u1F62":
                    case "\u1F63":
                    case "\u1F64":
                    case "\u1F65":
                    case "\u1F66":
                    case "\u1F67":
                    case "\u1F68":
                    case "\u1F69":
                    case "\u1F6A":
                    case "\u1F6B":
                    case "\u1F6C":
                    case "\u1F6D":
                    case "\u1F6E":
                    case "\u1F6F":
                    case "\u1F7C":
                    case "\u1F7D":
                    case "\u1FF6":
                    case "\u1FFA":
                    case "\u1FFB":
                        // Omega forms without a subscript give 24, the highest letter code.
                        tChr = "24";
                        break;
                    // --------------------
                    case "\u1FA0":
                    case "\u1FA1":
                    case "\u1FA2":
                    case "\u1FA3":
                    case "\u1FA4":
                    case "\u1FA5":
                    case "\u1FA6":
                    case "\u1FA7":
                    case "\u1FA8":
                    case "\u1FA9":
                    case "\u1FAA":
                    case "\u1FAB":
                    case "\u1FAC":
                    case "\u1FAD":
                    case "\u1FAE":
                    case "\u1FAF":
                    case "\u1FF2":
                    case "\u1FF3":
                    case "\u1FF4":
                    case "\u1FF7":
                    case "\u1FFC":
                        // Omega with a subscript expands to 24 then 09, so for example a single
                        // such character with tLength 3 is trimmed to "240".
                        tChr = "2409";
                        break;
                    // --------------------
                    case "?":
                        // A question mark stays a single character and so fills only one position
                        // when the result is padded or trimmed; "α?" gives "01?".
                        tChr = "?";
                        break;
                    // --------------------
                    case ",":
                        // A comma is kept as one character between codes; "α,β" gives "01,02".
                        tChr = ",";
                        break;
                    // --------------------
                    case "_":
                        // An underscore becomes the same zeros used for padding, so with a
                        // positive tLength a trailing underscore cannot be told apart from
                        // padding: "α_" and "α" with tLength 6 both give "010000".
                        tChr = "00";
                        break;
                }
                // Codes are appended in input order; unmatched characters stay single-width, so
                // the output is not guaranteed to have even length or only digits.
                tCodeString += tChr;
            }
            // Padding runs before trimming, so the result is always exactly tLength characters.
            // Example: "αβ" with tLength 6 gives "0102" padded to "010200"; with tLength 3 it
            // gives "010".
            if (tLength > 0)
            {
                // Zeros are appended one at a time until the length is reached; a null or empty
                // input with tLength 4 gives "0000", and a result already at least tLength long is
                // left alone here.
                while (Strings.Len(tCodeString) < tLength)
                    tCodeString += "0";
                // Substring cuts from the start, so a code that spans the limit is split; "0109"
                // trimmed to 3 leaves "010".
                tCodeString = tCodeString.Substring(0, tLength);
            }
            // With tLength zero or negative the result is returned at its natural length, so
            // callers that compare codes position by position must pass a positive tLength to get
            // equal-width strings.
            return tCodeString;
        }
    }
}
