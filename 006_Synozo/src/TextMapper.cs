/*
 * Reads a changes table file into a list of RegexReplacement rules and applies them to text. The
 * ReadMap overloads lead to the path version, which records the path for error messages and passes
 * the file's lines to InputMap. InputMap parses each nonblank line not starting with # through
 * GetQuotedString into up to two "in" context regexes, a find regex and a replacement string.
 * MapText applies the rules in order. When a rule has an outer context, only the text it matches
 * goes to DoReplacement, which narrows further by the inner context before applying Find; the
 * currentPattern field carries the active rule into those callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Synozo;
using NetLoc;

namespace Synozo
{
    public class TextMapper
    {
        /// <summary>
        /// Path of the last file read, quoted in the error message box.
        /// </summary>
        private string changesTable = "";
        private Encoding changesEncoding;
        /// <summary>
        /// Rule being applied by MapText, read by the DoReplacement callbacks during the
        /// Regex.Replace calls.
        /// </summary>
        private RegexReplacement currentPattern;

        public TextMapper()
        {
            changesEncoding = Encoding.UTF8;
        }

        public List<RegexReplacement> ReadMap(ScrText scrText)
        {
            return ReadMap(scrText, changesEncoding);
        }

        public List<RegexReplacement> ReadMap(ScrText scrText, Encoding encoding)
        {
            // The table is the file PrintDraftChanges.txt in the project's directory.
            return ReadMap(scrText.Directory + @"\PrintDraftChanges.txt", encoding);
        }

        public List<RegexReplacement> ReadMap(string changesFile, Encoding encoding)
        {
            changesTable = changesFile;

            // == ReadFile
            string[] changes = File.ReadAllLines(changesFile, encoding);

            // == InputMap
            return InputMap(changes);
        }

        private List<RegexReplacement> InputMap(string[] changes)
        {
            string cur;
            RegexReplacement pattern;
            List<RegexReplacement> regexs = new List<RegexReplacement>();
            string str;
            string temp;
            string left, right;

            foreach (string ch in changes)
            {
                // Lines are trimmed before the blank and comment tests.
                cur = ch.Trim();

                // comment or blank line
                if (cur == "" || cur.StartsWith("#"))
                    continue;

                pattern = new RegexReplacement();

                // Accepted line form: an optional "in 'outer' :", an optional second "in 'inner'
                // :", then 'find' > 'replace'; either quote kind may be used, and the first "in"
                // clause becomes the outer context.
                try
                {
                    // in 'Range of search Text' : 'Search text' > 'replace text
                    if (cur.StartsWith("in "))
                    {
                        cur = cur.Substring(3, cur.Length - 3);
                        GetQuotedString(cur, out left, out temp);
                        pattern.ContextOuter = new Regex(left);
                        cur = Regex.Replace(temp, @"^\s*:\s*", @"");
                    }

                    // in 'Range of search Text' : 'Search text' > 'replace text
                    if (cur.StartsWith("in "))
                    {
                        // A second "in" clause narrows further: it is matched only inside text
                        // already matched by the outer context.
                        cur = cur.Substring(3, cur.Length - 3);
                        GetQuotedString(cur, out left, out temp);
                        pattern.ContextInner = new Regex(left);
                        cur = Regex.Replace(temp, @"^\s*:\s*", @"");
                    }

                    // search text in pattern:
                    //  '^$'
                    //  '(?-m)REM' >> '\\c $\n\\c P \r\n\\rem'
                    //  '(?<!\\\\)[\x22\u0201C-\u0201D]' >> '\\nn<<1\>>>'
                    GetQuotedString(cur, out left, out temp);

                    // Removes the whitespace and at most one '>' between the find string and the
                    // replacement string.
                    temp = Regex.Replace(temp, @"^\s*>?\s*", @""); //trim separator from beginning

                    // replacement text in pattern:
                    GetQuotedString(temp, out right, out str);

                    // The replacement is written in Python regex style and is converted to .NET
                    // form.
                    right = AdaptPyRegExPattern(right);

                    pattern.Find = new Regex(left);
                    pattern.Replace = right;
                }
                catch (Exception ex)
                {
                    // The message names the table file and the parser's error; reading continues
                    // with the following lines.
                    MessageBox.Show(Localizer.Str("There is a problem with an expression in the changes table.\n") + changesTable + "\n\n" + ex.Message, Localizer.Str("Changes Table Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                regexs.Add(pattern);
            }

            return regexs;
        }

        private void GetQuotedString(string text, out string quoted, out string rest)
        {
            string[] parts;
            Regex regex;

            if (text.StartsWith("\'"))
            {
                text = text.Substring(1, text.Length - 1);
                
                regex = new Regex(@"(?<!\\)\'");
                // After the opening quote is removed, the rest must hold an odd number of
                // unescaped quotes (the closing one plus whole pairs), which gives an even number
                // of pieces. Example: "abc' > 'd'" has three quotes and four pieces, so it passes;
                // "abc" gives one piece and fails.
                if (regex.Split(text).Length % 2 != 0)
                {
                    throw new ArgumentException(Localizer.Str("Unmatched single quote marks in the expression:\n") + "'" + text);
                }

                // Splitting into at most two pieces keeps any later quotes inside rest.
                parts = regex.Split(text, 2);
                quoted = parts[0];
                quoted = quoted.Replace(@"\'", @"'");
                quoted = Regex.Replace(quoted, @"\\u....", delegate(Match m) { return UndoEscape(m); });
                rest = parts[1];
            }
            else if (text.StartsWith("\""))
            {
                text = text.Substring(1, text.Length - 1);
                
                regex = new Regex("(?<!\\\\)\"");
                if (regex.Split(text).Length % 2 != 0)
                {
                    throw new ArgumentException(Localizer.Str("Unmatched double quote marks in the expression:\n") + '\"' + text);
                }

                parts = regex.Split(text, 2);
                quoted = parts[0];
                quoted = quoted.Replace(@"\""", @"""");
                quoted = Regex.Replace(quoted, @"\\u....", delegate(Match m) { return UndoEscape(m); });
                rest = parts[1];
            }
            else
            {
                throw new ArgumentException(Localizer.Str("Expression string does not begin with a quote:\n") + text);
            }
        }

        private string AdaptPyRegExPattern(string pattern)
        {
            string expression = "";

            // Python group references become .NET ones: \1 becomes $1, because "$$" in the
            // replacement yields a literal dollar sign, which is followed by group 1's digits.
            expression = Regex.Replace(pattern, @"\\(\d+)", @"$$$1");
            // The escape text \r\n becomes a real carriage return and line feed, and \t becomes a
            // tab unless its backslash is itself escaped.
            expression = expression.Replace(@"\r\n", "\r\n");
            expression = Regex.Replace(expression, @"(?<!\\)\\t", "\t");

            return expression;
        }

        private string UndoEscape(Match m)
        {
            string ucharm = "";

            try
            {
                int hexNum = int.Parse(m.Value.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
                ucharm = Convert.ToChar(hexNum).ToString();
                return ucharm;
            }
            catch
            {
                throw new ArgumentException(Localizer.Str("Invalid Hex value used in an expression: ") + m);
            }
        }

        /// <summary>
        /// Applies each rule in list order to the output of the previous one, so later rules see
        /// earlier changes; if a rule throws, the exception is caught and the text keeps its state
        /// from before that rule.
        /// </summary>
        public string MapText(List<RegexReplacement> replacements, string text)
        {
            foreach (RegexReplacement r in replacements)
            {
                currentPattern = r;

                try
                {
                    // With an outer context only the matched spans are passed to DoReplacement and
                    // replaced by its result, and text outside them stays as it was.
                    if (currentPattern.ContextOuter != null)
                        text = currentPattern.ContextOuter.Replace(text, delegate(Match m) { return DoReplacement(m); });
                    else
                        text = currentPattern.Find.Replace(text, currentPattern.Replace);
                }
                catch { }
            }

            return text;
        }

        /// <summary>
        /// Handles one outer-context match: narrows further by the inner context when one is set,
        /// otherwise applies Find to the whole match.
        /// </summary>
        private string DoReplacement(Match m)
        {
            string input = m.ToString();

            if (currentPattern.ContextInner != null)
                input = currentPattern.ContextInner.Replace(input, delegate(Match m1) { return DoReplacement2(m1); });
            else
                input = currentPattern.Find.Replace(input, currentPattern.Replace);

            return input;
        }

        private string DoReplacement2(Match m)
        {
            string input = m.ToString();

            // Innermost step: Find and Replace are applied within one inner-context match.
            input = currentPattern.Find.Replace(input, currentPattern.Replace);

            return input;
        }
    }

    /// <summary>
    /// One rule: a find regex, a replacement string and optional outer and inner context regexes;
    /// unset regexes stay null, and Replace defaults to an empty string.
    /// </summary>
    public class RegexReplacement
    {
        public RegexReplacement() { }

        private string replacementString = "";
        private Regex regexContextInner, regexContextOuter, regexFind;

        public Regex ContextOuter { get { return regexContextOuter; } set { regexContextOuter = value; } }
        public Regex ContextInner { get { return regexContextInner; } set { regexContextInner = value; } }
        public Regex Find { get { return regexFind; } set { regexFind = value; } }
        public string Replace { get { return replacementString; } set { replacementString = value; } }
    }
}
