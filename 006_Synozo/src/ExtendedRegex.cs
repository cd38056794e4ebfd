/*
 * Turns a pattern that uses \p{Name} escapes into a standard .NET regex and compiles it as a
 * Regex. Each Name found in a built-in table is replaced with that entry's character ranges.
 * ExpandRegex splits the pattern on these escapes and uses ScanBrackets on the text before each
 * one to tell whether it sits inside a bracket set. The table is parsed once, on first use, into a
 * static dictionary. Names missing from the table stay as they are, so .NET reads them as ordinary
 * Unicode categories.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Synozo
{
	public class ExtendedRegex : Regex
	{
		public ExtendedRegex(string regex)
			: base(ExpandRegex(regex))
		{
		}

		private static string ExpandRegex(string regex)
		{
			BuildCharacterClassDictionary();

			bool inBrackets = false;

			// The capture group keeps each escape in the split output, so escapes sit at odd
			// indices and the text around them at even ones: "a\p{IC}+" gives ["a", "\p{IC}",
			// "+"].
			var classes = Regex.Split(regex, @"(\\p\{\w+\})");

			for (var i = 1; i < classes.Length; i += 2)
			{
				// Bracket state carries over from segment to segment, so an escape inside
				// "[x\p{IC}\p{IH}]" is still known to be in a set.
				inBrackets = ScanBrackets(classes[i - 1], inBrackets);

				// Strips the three-character "\p{" prefix and the closing "}", so "\p{IH}" gives
				// "IH".
				var className = classes[i].Substring(3, classes[i].Length - 4);

				if (characterClassDictionary.ContainsKey(className))
				{
					// Inside a set the ranges are spliced in bare; outside one they are wrapped in
					// brackets so they form a single class.
					string str = !inBrackets ? "[" + characterClassDictionary[className] + "]" : characterClassDictionary[className];

					classes[i] = str;
				}
			}

			return string.Join("", classes);
		}

		private static bool ScanBrackets(string regex, bool inBrackets)
		{
			// NOTE: This does not handle nested brackets correctly! This function expects that the string passed in is
			// the text between two \p{xxx} classes
			for (var i = 0; i < regex.Length; i++)
			{
				if (regex[i] == '[')
				{
					// A bracket with a backslash before it is literal and does not change the
					// state.
					if (i > 0 && regex[i - 1] == '\\')
						continue;

					inBrackets = true;
				}
				else if (regex[i] == ']')
				{
					if (i > 0 && regex[i - 1] == '\\')
						continue;

					inBrackets = false;
				}
			}

			return inBrackets;
		}

		static string characterClassData =
			@"
ZWNJ=\u200C
ZWJ=\u200D

# treat Anudatta as a kind of consonant modifier like a nukta
IN=\u0952

# Devanagari
IC=\u0915-\u0939\u0958-\u0961\u097D
IH=\u094D
IM=\u093D-\u094C\u0962-\u0963
IMP=\u093F
IN=\u093C
IV=\u0904-\u0914\u0972
IVM=\u0901-\u0903\u0951-\u0954

# Bengali
IC=\u0995-\u09A8\u09AA-\u09B0\u09B2\u09B6-\u09B9\u09CE\u09DC\u09DD\u09DF-\u09E1\u09F0-\u09F1
IH=\u09CD
IM=\u09BD-\u09C4\u09C7\u09C8\u09CB\u09CC\u09D7\u09E2-\u09E3
IMP=\u09BF
IN=\u09BC
IV=\u0985-\u098C\u098F\u0990\u0993\u0994
IVM=\u0981-\u0983

# Gurumuku
IC=\u0A15-\u0A28\u0A2A-\u0A30\u0A32\u0A33\u0A35\u0A36\u0A38\u0A39\u0A59-\u0A5C\u0A5E
IH=\u0A4D
IM=\u0A3E-\u0A42\u0A47\u0A48\u0A4B\u0A4C
IMP=\u0A3F
IN=\u0A3C
IV=\u0A05-\u0A0A\u0A0F\u0A10\u0A13\u0A14
IVM=\u0A01-\u0A03

# Gujarati
IC=\u0A95-\u0AA8\u0AAA-\u0AB0\u0AB2\u0AB3\u0AB5-\u0AB9\u0AE0\u0AE1
IH=\u0ACD
IM=\u0ABD-\u0AC5\u0AC7-\u0AC9\u0ACB\u0ACC\u0AE2-\u0AE3
IMP=\u0ABF
IN=\u0ABC
IV=\u0A85-\u0A8D\u0A8F-\u0A91\u0A93\u0A94
IVM=\u0A81-\u0A83

# Oriya
IC=\u0B15-\u0B28\u0B2A-\u0B30\u0B32\u0B33\u0B35-\u0B39\u0B5C\u0B5D\u0B5F-\u0B61\u0B71
IH=\u0B4D
IMP=\u0B47
IM=\u0B3D-\u0B43\u0B47\u0B48\u0B4B\u0B4C\u0B56\u0B57
IN=\u0B3C
IV=\u0B05-\u0B0C\u0B0F\u0B10\u0B13\u0B14\u0B70
IVM=\u0B01-\u0B03

# Tamil
IC=\u0B95\u0B99\u0B9A\u0B9C\u0B9E\u0B9F\u0BA3\u0BA4\u0BA8-\u0BAA\u0BAE-\u0BB9
IH=\u0BCD
IM=\u0BBE-\u0BC2\u0BC6-\u0BC8\u0BCA-\u0BCC\u0BD7
IMP=\u0BC6\u0BC7\u0BC8
IV=\u0B85-\u0B8A\u0B8E-\u0B90\u0B92-\u0B94
IVM=\u0B81\u0B82\u0B83

# Telugu
IC=\u0C15-\u0C28\u0C2A-\u0C33\u0C35-\u0C39\u0C60\u0C61
IH=\u0C4D
IM=\u0C3E-\u0C44\u0C46-\u0C48\u0C4A-\u0C4C\u0C55\u0C56
IMP=\u0D46
IV=\u0C05-\u0C0C\u0C0E-\u0C10\u0C12-\u0C14
IVM=\u0C01-\u0C03

# Kanada
IC=\u0C95-\u0CA8\u0CAA-\u0CB3\u0CB5-\u0CB9\u0CDE\u0CE0\u0CE1
IH=\u0CCD
IM=\u0CBD-\u0CC4\u0CC6-\u0CC8\u0CCA-\u0CCC\u0CD5\u0CD6
IN=\u0CBC
IV=\u0C85-\u0C8C\u0C8E-\u0C90\u0C92-\u0C94
IVM=\u0C81\u0C82\u0C83

# Malayalam
IC=\u0D15-\u0D28\u0D2A-\u0D39\u0D60\u0D61
IH=\u0D4D
IM=\u0D3E-\u0D43\u0D46-\u0D48\u0D4A-\u0D4C\u0D57
IMP=\u0D46\u0D47\u0D48
IV=\u0D05-\u0D0C\u0D0E-\u0D10\u0D12-\u0D14
IVM=\u0D01\u0D02\u0D03
";
		static Dictionary<string, string> characterClassDictionary = null;

		static void BuildCharacterClassDictionary()
		{
			if (characterClassDictionary == null)
			{
				characterClassDictionary = new Dictionary<string, string>();

				// Splitting on both CR and LF with empty entries removed drops blank lines
				// whatever the line-ending style.
				var lines = characterClassData.Split("\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);

				var classes = new List<string[]>();
				{
					IEnumerable<string> temp = null;
					temp = System.Linq.Enumerable.Where<string>(lines, l => !l.StartsWith("#"));
					IEnumerable<string[]> temp2 = null;
					temp2 = System.Linq.Enumerable.Select(temp, l => l.Split('='));
					classes = System.Linq.Enumerable.ToList<string[]>(temp2);
				}
				// A name that repeats, such as IC in every script section, has its values joined,
				// so it matches the ranges from all sections.
				classes.ForEach((parts) => characterClassDictionary[parts[0]] = !characterClassDictionary.ContainsKey(parts[0]) ? parts[1] : characterClassDictionary[parts[0]] + parts[1]);
			}
		}
	}
}
