/*
 * Converts Hebrew and Syriac text between Unicode and several ASCII transliterations, and builds
 * integer sort keys for Greek/Hebrew words. Each converter walks its input one character at a time
 * with the 1-based Microsoft.VisualBasic Strings.Mid. It builds the output by concatenation from a
 * long if/else or switch chain. ConvertGrkHeb2Number uses a static dictionary that it fills on
 * first use from GrkHebSortElements. It relies on IsShin and GrkHebBreak to adjust letter values
 * and to split the key into words. The methods share no other state and can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;

namespace Utilities
{
    public static partial class StringUtils
    {
        /// <summary>
        /// Maps Hebrew letters (code points 1488–1514) to letters and Hebrew points to mostly
        /// lowercase ASCII letters, one output character per input character. For example, Alef,
        /// Bet gives "AB". Any character that is not listed, including a non-breaking space, yields
        /// nothing, so the output can be shorter than the input.
        /// </summary>
        public static String ConvertUnicode2HEBWEB(String tString)
        {
            String convString = "";
            // Strings.Len returns 0 for a null string, so null input returns an empty string
            // rather than throwing; Mid positions are 1-based, hence the loop from 1 to Len
            // inclusive.
            for (Int32 i = 1; i <= Strings.Len(tString); i++)
            {
                String tChar = Strings.Mid(tString, i, 1);
                // nChar starts empty, so a character that matches no branch below is silently
                // dropped.
                String nChar = "";
                // The branches are tested in order and the first match wins; since every test is
                // against a distinct code point, the order only affects speed, not the result.
                if (tChar == Strings.ChrW(1488).ToString())
                    // Alef.
                    nChar = "A";
                else if (tChar == Strings.ChrW(1489).ToString())
                    // Bet.
                    nChar = "B";
                else if (tChar == Strings.ChrW(1490).ToString())
                    // Gimel.
                    nChar = "C";
                else if (tChar == Strings.ChrW(1491).ToString())
                    // Dalet.
                    nChar = "D";
                else if (tChar == Strings.ChrW(1492).ToString())
                    // Hey.
                    nChar = "E";
                else if (tChar == Strings.ChrW(1493).ToString())
                    // Vav.
                    nChar = "F";
                else if (tChar == Strings.ChrW(1494).ToString())
                    // Zayin.
                    nChar = "G";
                else if (tChar == Strings.ChrW(1495).ToString())
                    // Het.
                    nChar = "H";
                else if (tChar == Strings.ChrW(1496).ToString())
                    // Tet.
                    nChar = "I";
                else if (tChar == Strings.ChrW(1497).ToString())
                    // Yod.
                    nChar = "J";
                else if (tChar == Strings.ChrW(1498).ToString())
                    // Kaf Sofit.
                    nChar = "K";
                else if (tChar == Strings.ChrW(1499).ToString())
                    // Kaf.
                    nChar = "L";
                else if (tChar == Strings.ChrW(1500).ToString())
                    // Lamed.
                    nChar = "M";
                else if (tChar == Strings.ChrW(1501).ToString())
                    // Mem Sofit.
                    nChar = "N";
                else if (tChar == Strings.ChrW(1502).ToString())
                    // Mem.
                    nChar = "O";
                else if (tChar == Strings.ChrW(1503).ToString())
                    // Nun Sofit.
                    nChar = "P";
                else if (tChar == Strings.ChrW(1504).ToString())
                    // Nun.
                    nChar = "Q";
                else if (tChar == Strings.ChrW(1505).ToString())
                    // Samek.
                    nChar = "R";
                else if (tChar == Strings.ChrW(1506).ToString())
                    // Ayin.
                    nChar = "S";
                else if (tChar == Strings.ChrW(1507).ToString())
                    // Pey Sofit.
                    nChar = "T";
                else if (tChar == Strings.ChrW(1508).ToString())
                    // Pey.
                    nChar = "U";
                else if (tChar == Strings.ChrW(1509).ToString())
                    // Tzadik Sofit.
                    nChar = "V";
                else if (tChar == Strings.ChrW(1510).ToString())
                    // Tzadik.
                    nChar = "W";
                else if (tChar == Strings.ChrW(1511).ToString())
                    // Qof.
                    nChar = "X";
                else if (tChar == Strings.ChrW(1512).ToString())
                    // Reish.
                    nChar = "Y";
                else if (tChar == Strings.ChrW(1513).ToString())
                    // Shin, Sin.
                    nChar = "Z";
                else if (tChar == Strings.ChrW(1474).ToString())
                    nChar = "t";
                else if (tChar == Strings.ChrW(1473).ToString())
                    nChar = "s";
                else if (tChar == Strings.ChrW(1514).ToString())
                    nChar = "a";
                else if (tChar == Strings.ChrW(1463).ToString())
                    nChar = "i";
                else if (tChar == Strings.ChrW(1464).ToString())
                    nChar = "j";
                else if (tChar == Strings.ChrW(1462).ToString())
                    nChar = "h";
                else if (tChar == Strings.ChrW(1461).ToString())
                    nChar = "g";
                else if (tChar == Strings.ChrW(1460).ToString())
                    nChar = "f";
                else if (tChar == Strings.ChrW(1465).ToString())
                    nChar = "k";
                else if (tChar == Strings.ChrW(1467).ToString())
                    nChar = "m";
                else if (tChar == Strings.ChrW(1456).ToString())
                    nChar = "b";
                else if (tChar == Strings.ChrW(1458).ToString())
                    nChar = "d";
                else if (tChar == Strings.ChrW(1457).ToString())
                    nChar = "c";
                else if (tChar == Strings.ChrW(1459).ToString())
                    nChar = "e";
                else if (tChar == Strings.ChrW(1468).ToString())
                    nChar = "n";
                else if (tChar == Strings.ChrW(1470).ToString())
                    nChar = "p";
                else if (tChar == " ")
                    nChar = " ";
                else if (tChar == "?")
                    nChar = "?";
                else if (tChar == "[")
                    nChar = "[";
                else if (tChar == "]")
                    nChar = "]";
                else if (tChar == "*")
                    nChar = "*";
                else if (tChar == ",")
                    nChar = ",";
                else if (tChar == "\u00A0")
                    nChar = "";
                // Repeated string concatenation is quadratic in the input length, which matters
                // only for very long inputs.
                convString = convString + nChar;
            }
            return convString;
        }

        /// <summary>
        /// Reverses ConvertUnicode2HEBWEB for letters, points and spaces. Uppercase A–Z give the 26
        /// letter code points 1488–1513, and the lowercase letters give points and 1514. Input "AB"
        /// returns Alef, Bet.
        /// </summary>
        public static String ConvertHEBWEB2Unicode(String tString)
        {
            String convString = "";
            for (Int32 i = 1; i <= Strings.Len(tString); i++)
            {
                String tChar = Strings.Mid(tString, i, 1);
                String nChar = "";
                // The switch is case-sensitive, so "a" and "A" produce different code points; a
                // caller must not change the case of the encoded text.
                switch (tChar)
                {
                    case "A":
                        // Alef.
                        nChar = Strings.ChrW(1488).ToString();
                        break;
                    case "B":
                        // Bet.
                        nChar = Strings.ChrW(1489).ToString();
                        break;
                    case "C":
                        // Gimel.
                        nChar = Strings.ChrW(1490).ToString();
                        break;
                    case "D":
                        // Dalet.
                        nChar = Strings.ChrW(1491).ToString();
                        break;
                    case "E":
                        // Hey.
                        nChar = Strings.ChrW(1492).ToString();
                        break;
                    case "F":
                        // Vav.
                        nChar = Strings.ChrW(1493).ToString();
                        break;
                    case "G":
                        // Zayin.
                        nChar = Strings.ChrW(1494).ToString();
                        break;
                    case "H":
                        // Het.
                        nChar = Strings.ChrW(1495).ToString();
                        break;
                    case "I":
                        // Tet.
                        nChar = Strings.ChrW(1496).ToString();
                        break;
                    case "J":
                        // Yod.
                        nChar = Strings.ChrW(1497).ToString();
                        break;
                    case "K":
                        // Kaf Sofit.
                        nChar = Strings.ChrW(1498).ToString();
                        break;
                    case "L":
                        // Kaf.
                        nChar = Strings.ChrW(1499).ToString();
                        break;
                    case "M":
                        // Lamed.
                        nChar = Strings.ChrW(1500).ToString();
                        break;
                    case "N":
                        // Mem Sofit.
                        nChar = Strings.ChrW(1501).ToString();
                        break;
                    case "O":
                        // Mem.
                        nChar = Strings.ChrW(1502).ToString();
                        break;
                    case "P":
                        // Nun Sofit.
                        nChar = Strings.ChrW(1503).ToString();
                        break;
                    case "Q":
                        // Nun.
                        nChar = Strings.ChrW(1504).ToString();
                        break;
                    case "R":
                        // Samek.
                        nChar = Strings.ChrW(1505).ToString();
                        break;
                    case "S":
                        // Ayin.
                        nChar = Strings.ChrW(1506).ToString();
                        break;
                    case "T":
                        // Pey Sofit.
                        nChar = Strings.ChrW(1507).ToString();
                        break;
                    case "U":
                        // Pey.
                        nChar = Strings.ChrW(1508).ToString();
                        break;
                    case "V":
                        // Tzadik Sofit.
                        nChar = Strings.ChrW(1509).ToString();
                        break;
                    case "W":
                        // Tzadik.
                        nChar = Strings.ChrW(1510).ToString();
                        break;
                    case "X":
                        // Qof.
                        nChar = Strings.ChrW(1511).ToString();
                        break;
                    case "Y":
                        // Reish.
                        nChar = Strings.ChrW(1512).ToString();
                        break;
                    case "Z":
                        // Shin, Sin.
                        nChar = Strings.ChrW(1513).ToString();
                        break;
                    // Lowercase codes mostly stand for points, except "a", which restores code
                    // point 1514, the letter that ConvertUnicode2HEBWEB encodes as "a".
                    case "t":
                        nChar = Strings.ChrW(1474).ToString();
                        break;
                    case "s":
                        nChar = Strings.ChrW(1473).ToString();
                        break;
                    case "a":
                        nChar = Strings.ChrW(1514).ToString();
                        break;
                    case "i":
                        nChar = Strings.ChrW(1463).ToString();
                        break;
                    case "j":
                        nChar = Strings.ChrW(1464).ToString();
                        break;
                    case "h":
                        nChar = Strings.ChrW(1462).ToString();
                        break;
                    case "g":
                        nChar = Strings.ChrW(1461).ToString();
                        break;
                    case "f":
                        nChar = Strings.ChrW(1460).ToString();
                        break;
                    case "k":
                        nChar = Strings.ChrW(1465).ToString();
                        break;
                    case "m":
                        nChar = Strings.ChrW(1467).ToString();
                        break;
                    case "b":
                        nChar = Strings.ChrW(1456).ToString();
                        break;
                    case "d":
                        nChar = Strings.ChrW(1458).ToString();
                        break;
                    case "c":
                        nChar = Strings.ChrW(1457).ToString();
                        break;
                    case "e":
                        nChar = Strings.ChrW(1459).ToString();
                        break;
                    case "n":
                        nChar = Strings.ChrW(1468).ToString();
                        break;
                    case "p":
                        nChar = Strings.ChrW(1470).ToString();
                        break;
                    // Both "~" and a plain space produce a space, so the distinction between them
                    // is lost on conversion and cannot be recovered by converting back.
                    case "~":
                        // Space with In-word Break.
                        nChar = " ";
                        break;
                    case " ":
                        nChar = " ";
                        break;
                    // For any other character nChar stays empty, so the character is dropped from
                    // the output after the message is shown.
                    default:
                        String msg =
                            "Unrecognized character in word " + tString +
                            ": " + tChar;
                        // MsgBox blocks until the user dismisses it and is shown once per
                        // unrecognized character, so a word with three bad characters raises three
                        // dialogs.
                        Interaction.MsgBox(msg, MsgBoxStyle.Exclamation, "Conversion");
                        break;
                }
                convString = convString + nChar;
            }
            return convString;
        }

        /// <summary>
        /// Builds the lookup keyed by each element's CP value; if two elements share a CP, the
        /// later one in GrkHebSortElements overwrites the earlier one.
        /// </summary>
        private static void InitializeGrkHebSortDictionary()
        {
            grkHebSortDictionary = new Dictionary<int, GrkHebSortElement>();
            for (int i = 0; i < GrkHebSortElements.Length; i++)
            {
                grkHebSortDictionary[GrkHebSortElements[i].CP] = GrkHebSortElements[i];
            }
        }

        /// <summary>
        /// Key is generated for all words. 
        /// Nun Sofit == Nun. Mem Sofit == Mem. 
        /// </summary>
        public static int[] ConvertGrkHeb2Number(string key)
        {
            // Lazy initialization: the dictionary is built on the first call and reused by every
            // later call.
            if (grkHebSortDictionary == null)
            {
                InitializeGrkHebSortDictionary();
            }

            // res collects the key values in input order; resEnd holds keys deferred to the end of
            // the current word.
            var res = new List<int>();
            var resEnd = new List<int>();
            for (int i = 0; i < key.Length; i++)
            {
                GrkHebSortElement elem;
                // key[i] is a char, implicitly widened to int to match the dictionary's key type.
                if (grkHebSortDictionary.TryGetValue(key[i], out elem))
                {
                    // Elements whose first key value is at least c2ND are held back in resEnd and
                    // appended after the word instead of in place. This lets their values affect
                    // ordering only after all other characters of the word are compared.
                    if (elem.Key[0] >= c2ND)
                    {
                        resEnd.AddRange(elem.Key);
                    }
                    else
                    {
                        // Each element's key values are appended in place; an element can
                        // contribute more than one value.
                        res.AddRange(elem.Key);
                        // Shin dot substitution.
                        if (IsShin(key, i))
                        {
                            // Bumps the last value just added by one when this shin is followed by
                            // a shin dot, so such a letter sorts right after the same letter
                            // without the dot. This assumes elem.Key is non-empty, which the
                            // Key[0] test above already requires.
                            res[res.Count - 1]++;
                        }
                    }
                }
                else if (key[i] < 0x0590 || key[i] > 0x05FF)
                {
                    // Characters missing from the dictionary and outside 0x0590–0x05FF are
                    // lowercased and decomposed to FormD, and each resulting UTF-16 unit is
                    // appended. For example, "É" gives 'e' followed by the combining acute accent,
                    // and so [101, 769]. Unlisted characters inside that range add nothing.
                    var parallelNums = key[i].ToString().ToLower().Normalize(NormalizationForm.FormD).Select(x => (int)x);
                    res.AddRange(parallelNums);
                }

                // At the last character a space is assumed as the next character, so the final
                // word is always closed with a 0 just like any word followed by a real break.
                var nextChar = i + 1 < key.Length ? key[i + 1] : ' ';
                // The break character itself is still processed as an ordinary character on its
                // own pass; only the character before it triggers the word terminator.
                if (GrkHebBreak(nextChar))
                {
                    // Deferred values are flushed after a 0 separator, so a word ends as [word
                    // values..., 0, deferred values..., 0]; a word with nothing deferred ends with
                    // a single 0.
                    if (resEnd.Count > 0)
                    {
                        res.Add(0);
                        res.AddRange(resEnd);
                        // A fresh list is started so that deferred values never carry over into
                        // the next word.
                        resEnd = new List<int>();
                    }
                    res.Add(0);
                }
            }
            // An empty key gives an empty array; for characters missing from the dictionary, "ab"
            // gives [97, 98, 0].
            return res.ToArray();
        }

        /// <summary>
        /// Space, non-breaking space and hyphen are the only characters that end a word for
        /// sort-key purposes.
        /// </summary>
        private static bool GrkHebBreak(char cc)
        {
            switch (cc)
            {
                case ' ':
                case '\u00A0':
                case '-':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when position i holds a shin (1513) and the next character that is not
        /// a dagesh (1468) is a shin dot (1473). Any number of dageshes may sit in between.
        /// </summary>
        private static bool IsShin(string key, int i)
        {
            if (key[i] != 1513)   // Not a shin
            {
                return false;
            }

            // i is a local copy, so advancing it does not move the caller's loop index.
            i++;
            // Skips every dagesh directly after the shin; the empty loop body is intentional,
            // since all the work is in the loop condition.
            for (; i < key.Length && key[i] == 1468; i++) ;

            // A shin followed only by dageshes, or a shin that ends the string, has no dot to
            // find.
            if (i >= key.Length)  // End of string
            {
                return false;
            }

            return key[i] == 1473; // Shin dot
        }

        /// <summary>
        /// Converts pointed Hebrew to a Beta-style code, one Unicode character at a time. Final and
        /// non-final forms of Kaf, Mem, Nun, Pey and Tzadik collapse to the same code, so the
        /// conversion cannot be reversed exactly. Any character not listed, including punctuation,
        /// becomes a space.
        /// </summary>
        public static String ConvertHebrew2Beta(String tCodeForm)
        {
            String convString = "";
            for (Int32 i = 1; i <= Strings.Len(tCodeForm); i++)
            {
                String tChar = Strings.Mid(tCodeForm, i, 1);
                // tChar is reused as the output, so each branch replaces the input character with
                // its code, which may be more than one character long.
                if (tChar == Strings.ChrW(1469).ToString())
                    tChar = "-";
                else if (tChar == Strings.ChrW(1488).ToString())
                    // Alef.
                    tChar = ")";
                else if (tChar == Strings.ChrW(1489).ToString())
                    // Bet.
                    tChar = "B";
                else if (tChar == Strings.ChrW(1490).ToString())
                    // Gimel.
                    tChar = "G";
                else if (tChar == Strings.ChrW(1491).ToString())
                    // Dalet.
                    tChar = "D";
                else if (tChar == Strings.ChrW(1492).ToString())
                    // Hey.
                    tChar = "H";
                else if (tChar == Strings.ChrW(1493).ToString())
                    // Vav.
                    tChar = "W";
                else if (tChar == Strings.ChrW(1494).ToString())
                    // Zayin.
                    tChar = "Z";
                else if (tChar == Strings.ChrW(1495).ToString())
                    // Het.
                    tChar = "X";
                else if (tChar == Strings.ChrW(1496).ToString())
                    // Tet.
                    tChar = "+";
                else if (tChar == Strings.ChrW(1497).ToString())
                    // Yod.
                    tChar = "Y";
                else if (tChar == Strings.ChrW(1498).ToString() || tChar == Strings.ChrW(1499).ToString())
                    // Kaf Sofit.
                    tChar = "K";
                else if (tChar == Strings.ChrW(1500).ToString())
                    // Lamed.
                    tChar = "L";
                else if (tChar == Strings.ChrW(1501).ToString() || tChar == Strings.ChrW(1502).ToString())
                    // Mem Sofit.
                    tChar = "M";
                else if (tChar == Strings.ChrW(1503).ToString() ||
                    tChar == Strings.ChrW(1504).ToString())
                    // Nun Sofit.
                    tChar = "N";
                else if (tChar == Strings.ChrW(1505).ToString())
                    // Samek.
                    tChar = "S";
                else if (tChar == Strings.ChrW(1506).ToString())
                    // Ayin.
                    tChar = "(";
                else if (tChar == Strings.ChrW(1507).ToString() || tChar == Strings.ChrW(1508).ToString())
                    // Pey Sofit.
                    tChar = "P";
                else if (tChar == Strings.ChrW(1509).ToString() || tChar == Strings.ChrW(1510).ToString())
                    // Tzadik Sofit.
                    tChar = "C";
                else if (tChar == Strings.ChrW(1511).ToString())
                    // Qof.
                    tChar = "Q";
                else if (tChar == Strings.ChrW(1512).ToString())
                    // Reish.
                    tChar = "R";
                else if (tChar == Strings.ChrW(1513).ToString())
                // Shin, Sin.
                {
                    // A shin with no following shin or sin dot, including a shin at the end of the
                    // string where Mid returns an empty string, is written as "#".
                    tChar = "#";
                    if (Strings.Mid(tCodeForm, i + 1, 1) == Strings.ChrW(1474).ToString())
                    {
                        tChar = "&";
                        // Advancing i here makes the loop skip the dot, so the dot is not
                        // converted a second time as a separate character.
                        i++;
                    }
                    else if (Strings.Mid(tCodeForm, i + 1, 1) == Strings.ChrW(1473).ToString())
                    {
                        tChar = "$";
                        i++;
                    }
                    else if (Strings.Mid(tCodeForm, i + 1, 1) == Strings.ChrW(1468).ToString())
                    {
                        // With a dagesh between shin and dot, both marks are consumed together; a
                        // shin plus dagesh at the very end becomes "#". A dagesh followed by
                        // something other than a dot also gives "#", and the dagesh is then
                        // handled on the next pass.
                        if (i == Strings.Len(tCodeForm) - 1)
                        {
                            tChar = "#";
                            i++;
                        }
                        else if (Strings.Mid(tCodeForm, i + 2, 1) == Strings.ChrW(1474).ToString())
                        {
                            tChar = "&";
                            i += 2;
                        }
                        else if (Strings.Mid(tCodeForm, i + 2, 1) == Strings.ChrW(1473).ToString())
                        {
                            tChar = "$";
                            i += 2;
                        }
                    }
                }
                else if (tChar == Strings.ChrW(1514).ToString())
                    // Taw.
                    tChar = "T";
                else if (tChar == Strings.ChrW(1456).ToString())
                    tChar = ":";
                else if (tChar == Strings.ChrW(1457).ToString())
                    tChar = ":E";
                else if (tChar == Strings.ChrW(1458).ToString())
                    tChar = ":A";
                else if (tChar == Strings.ChrW(1459).ToString())
                    tChar = ":F";
                else if (tChar == Strings.ChrW(1460).ToString())
                    tChar = "I";
                else if (tChar == Strings.ChrW(1461).ToString())
                    tChar = "\"";
                else if (tChar == Strings.ChrW(1462).ToString())
                    tChar = "E";
                else if (tChar == Strings.ChrW(1463).ToString())
                    tChar = "A";
                else if (tChar == Strings.ChrW(1464).ToString())
                    tChar = "F";
                else if (tChar == Strings.ChrW(1465).ToString())
                    tChar = "O";
                else if (tChar == Strings.ChrW(1467).ToString())
                    tChar = "U";
                else if (tChar == Strings.ChrW(1468).ToString())
                    tChar = ".";

                else
                    tChar = " ";
                // Reduced points yield two characters (":E", ":A", ":F"), so the output can be
                // longer than the input.
                convString = convString + tChar;
            }
            return convString;
        }

        /// <summary>
        /// Converts Syriac text already in Unicode to 
        /// BetaCode (SERO).
        /// </summary>
        public static String ConvertSyriac2Beta(String tCodeForm)
        {
            // Converts Syriac letters to single ASCII codes, with some pairs of code points (for
            // example 1808 and 1809) merged into one code. Unlike ConvertHebrew2Beta, a character
            // that matches no branch is copied to the output unchanged, so spaces, punctuation and
            // Syriac vowel marks pass straight through.
            String convString = "";
            for (Int32 i = 1; i <= Strings.Len(tCodeForm); i++)
            {
                String tChar = Strings.Mid(tCodeForm, i, 1);
                // Comparisons are against whole one-character strings, and the first matching
                // branch wins; since each code point appears once, the branch order does not
                // change the result.
                if (tChar == Strings.ChrW(1808).ToString() ||
                    tChar == Strings.ChrW(1809).ToString())
                    tChar = "A";
                else if (tChar == Strings.ChrW(1810).ToString())
                    tChar = "B";
                else if (tChar == Strings.ChrW(1811).ToString() ||
                    tChar == Strings.ChrW(1812).ToString())
                    tChar = "G";
                else if (tChar == Strings.ChrW(1813).ToString() ||
                    tChar == Strings.ChrW(1814).ToString())
                    tChar = "D";
                else if (tChar == Strings.ChrW(1815).ToString())
                    tChar = "H";
                else if (tChar == Strings.ChrW(1816).ToString())
                    tChar = "O";
                else if (tChar == Strings.ChrW(1817).ToString())
                    tChar = "Z";
                else if (tChar == Strings.ChrW(1818).ToString())
                    tChar = "K";
                else if (tChar == Strings.ChrW(1819).ToString() ||
                    tChar == Strings.ChrW(1820).ToString())
                    tChar = ";";
                else if (tChar == Strings.ChrW(1821).ToString())
                    tChar = "Y";
                else if (tChar == Strings.ChrW(1823).ToString())
                    tChar = "C";
                else if (tChar == Strings.ChrW(1824).ToString())
                    tChar = "L";
                else if (tChar == Strings.ChrW(1825).ToString())
                    tChar = "M";
                else if (tChar == Strings.ChrW(1826).ToString())
                    tChar = "N";
                else if (tChar == Strings.ChrW(1827).ToString() ||
                    tChar == Strings.ChrW(1828).ToString())
                    tChar = "S";
                else if (tChar == Strings.ChrW(1829).ToString())
                    tChar = "E";
                else if (tChar == Strings.ChrW(1830).ToString() ||
                    tChar == Strings.ChrW(1831).ToString())
                    tChar = "I";
                else if (tChar == Strings.ChrW(1832).ToString())
                    tChar = "/";
                else if (tChar == Strings.ChrW(1833).ToString())
                    tChar = "Q";
                else if (tChar == Strings.ChrW(1834).ToString())
                    tChar = "R";
                else if (tChar == Strings.ChrW(1835).ToString())
                    tChar = "W";
                else if (tChar == Strings.ChrW(1836).ToString())
                    tChar = "T";
                // Each input character contributes exactly one output character, so the output
                // length always equals the input length.
                convString = convString + tChar;
            }
            // Null input returns an empty string, because Strings.Len treats null as length 0.
            return convString;
        }
    }
}
