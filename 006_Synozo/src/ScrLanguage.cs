using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Text;
using Utilities;
using System.Linq; 

namespace Synozo
{
	/// <summary>
	/// Settings of a Scripture language, stored in an LDS file, and language-aware text services.
	/// </summary>
	public class ScrLanguage
	{
		private const int defaultContextSize = 30;
		readonly string language;
		readonly IniFile ldsfile;
		private CharacterCategorizer characterCategorizer;
		/// <summary>Is the character categorizer for this object completely initialized?</summary>
		private bool letterCaseInitialized;
		private bool AllowSingleCharacterWords = true;
        /// <summary>The string of alphabetic characters that have a lower case form.</summary>
		private string lowerCaseLetters = "";
        /// <summary>The string of alphabetic characters that have an upper case form.</summary>
        private string upperCaseLetters = "";
		/// <summary>The string of alphabetic characters that do not have either an upper case or lower case form.</summary>
		private string noCaseLetters = "";

        public ScrLanguage()
        {
            ldsfile = new IniFile();
        }

        public ScrLanguage(IniFile ldsfile, string language)
        {
            this.language = language;
            this.ldsfile = ldsfile;
        }
		/// <summary>
		/// Get the names of all Scripture languages.
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<string> GetLanguageNames()
		{
            string[] files = Directory.GetFiles(ScrTextCollection.SettingsDirectory, "*.LDS");
            foreach (string file in files)
            {
                string ldsfile = Path.GetFileNameWithoutExtension(file);
                if(ldsfile == "")
                    continue;
                // Each file is fully loaded, so a misnamed file or a bad font can show a dialog
                // while names are listed.
                ScrLanguage lng = new ScrLanguage(ldsfile);
                yield return lng.Name;
            }
		}

        public ScrLanguage(string language)
        {
            if (String.IsNullOrEmpty(language))
                throw new ArgumentNullException("language");
            
            this.language = language;
            ldsfile = new IniFile();
            LoadLDS(language);
        }

        private void LoadLDS(string name)
        {
	        string sfmfile = name;
	        string extension = Path.GetExtension(sfmfile);
            // ".lds" is added unless the name already ends in it (in any case). A bare name is
            // then looked for in the settings directory.
            if (extension == null || extension.ToLowerInvariant() != ".lds")
		        sfmfile += ".lds";
	        if (Path.GetDirectoryName(sfmfile) == "")
		        sfmfile = Path.Combine(ScrTextCollection.SettingsDirectory, sfmfile);
            if (!File.Exists(sfmfile))
				throw new ArgumentException(String.Format("Language file {0}.lds does not exist", name));
            ldsfile.Load(sfmfile);
            // Only the language named "_chinese_" turns off single-character words.
            if (Path.GetFileNameWithoutExtension(sfmfile).ToLowerInvariant() == "_chinese_")
		        AllowSingleCharacterWords = false;
        // A file whose name differs from its General.name is renamed to the file name and saved at
        // once. This shows a dialog during loading.
        if (Path.GetFileNameWithoutExtension(sfmfile).ToLowerInvariant() != Name.ToLowerInvariant())
		        {
				        MessageBox.Show(String.Format(NetLoc.Localizer.Str("Language file {0} has the wrong name \"{1}\". Renaming language to \"{2}\""),
				            sfmfile, Name, Path.GetFileNameWithoutExtension(sfmfile)),
					        NetLoc.Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				        Name = Path.GetFileNameWithoutExtension(sfmfile);
				        Save();
		        }
		        // verify that the font can be loaded
				        try
				        {
						        // The font is only created to test it. An ArgumentException falls
						        // back to Arial in memory, without saving.
						        using (Font f = new Font(FontName, FontSize))
						        {
						        }
				        }
				        catch(ArgumentException)
				        {
						        MessageBox.Show(String.Format(NetLoc.Localizer.Str("Language file {0} specified font {1} which can not be fully loaded. Switching to Arial."), 
						            sfmfile, FontName),
							        NetLoc.Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
						        FontName = "Arial";
				        }

        }

        public void Reload()
        {
            if (!String.IsNullOrEmpty(language))
                LoadLDS(language);
            characterCategorizer = null;
            letterCaseInitialized = false;
        }

        /// <summary>
        /// Save on a different filename
        /// </summary>
        /// <param name="name">file name to save the LDS file</param>
        public void Save(string name)
        {
	        string sfmfile = name;
	        // Unlike LoadLDS, any existing extension is kept as it is.
	        if (Path.GetExtension(sfmfile) == "")
		        sfmfile += ".lds";
	        if (Path.GetDirectoryName(sfmfile) == "")
		        sfmfile = Path.Combine(ScrTextCollection.SettingsDirectory, sfmfile);
	        ldsfile.Save(sfmfile);
        }
		/// <summary>
		/// Get the filename for this language
		/// </summary>
		public string FileName
		{
			get { return Path.Combine(ScrTextCollection.SettingsDirectory, language + ".lds"); }
		}

        /// <summary>
        /// Save the LDS file
        /// </summary>
        public void Save()
        {
            // Need to make the lds file read/write if it exists
            if (File.Exists(FileName))
                FileUtilities.MakeFileWritable(FileName);
            ldsfile.Save(FileName);
            // The categorizer is dropped so it is rebuilt from the saved values. Cached projects
            // are then reloaded.
            characterCategorizer = null;

            // if the lds for this language has changed, update all projects in cache with the new values.
            ScrTextCollection.ReloadLanguage(this);
        }

        /// <summary>
        /// The name must be "section.key", or words[1] throws. A missing value reads as "".
        /// </summary>
        public string GetParameterValue(string name)
        {
	        string[] words = name.Split('.');
	        string section = words[0];
	        string key = words[1];
	        string val = ldsfile.Read(section, key);
	        if (val == null)
		        val = "";
	        return val;
        }

        public void SetParameterValue(string name, string value)
        {
	        string[] words = name.Split('.');
            ldsfile.Write(words[0], words[1], value);
	        characterCategorizer = null;
        }

        public string Name
        {
            get { return GetParameterValue("General.name"); }
            set { SetParameterValue("General.name", value); }
        }

        /// <summary>
		/// Default font size for this language.
        /// </summary>
        public int FontSize
        {
            get
            {
                int result;
                // A missing or non-numeric size gives 10.
                if (int.TryParse(GetParameterValue("General.size"), out result))
                    return result;
                return 10;
            }

            set
            {
                SetParameterValue("General.size", value.ToString());
            }
        }

        /// <summary>
		/// Default font name for this language.
        /// </summary>
        public string FontName
        {
            get { return GetParameterValue("General.font"); }
		    set { SetParameterValue("General.font", value.Trim()); }
        }

        /// <summary>
		/// Some fonts have special typographic features that may be enabled with plain text
		/// without requiring Graphite. This is a string, used when choosing all fonts for
		/// Scripture in the language, that specifies what features to enable.
        /// </summary>
        public string FontFeatureSettings
        {
            get { return GetParameterValue("General.fontFeatureSettings"); }
		    set { SetParameterValue("General.fontFeatureSettings", value.Trim()); }
        }

        /// <summary>
        /// Html Lang attribute for this language.
        /// </summary>
        public string HtmlLang
        {
            get { return GetParameterValue("General.htmlLang"); }
            set { SetParameterValue("General.htmlLang", value.Trim()); }
        }

        /// <summary>
		/// separator between baseform and variant
        /// </summary>
        public char Separator
        {
	        get
	        {
		        string s = GetParameterValue("General.separator");
		        // An empty setting means "/".
		        if (s == "")
		        	s = "/";
		return s[0];
	        }
            set { SetParameterValue("General.separator", value.ToString()); }
        }
        
        public string MedialPunctuation
        {
            get { return GetParameterValue("Punctuation.medial"); }
            set { SetParameterValue("Punctuation.medial", value.Trim(' ')); }
        }

        public string Diacritics
        {
            get { return GetParameterValue("Punctuation.diacritics"); }
            set { SetParameterValue("Punctuation.diacritics", value.Trim(' ')); }
        }

        public string FootnoteCallers
        {
            get { return GetParameterValue("Punctuation.footnotes"); }
            set { SetParameterValue("Punctuation.footnotes", value.Trim()); }
        }
        public string CrossReferenceCallers
        {
            get { return GetParameterValue("Punctuation.crossreferences"); }
            set { SetParameterValue("Punctuation.crossreferences", value.Trim()); }
        }

        public string VerseSegments
        {
            get { return GetParameterValue("Punctuation.versesegments"); }
            set { SetParameterValue("Punctuation.versesegments", value.Trim()); }
        }

        public bool DiacriticsFollow
        {
            // Anything other than exactly "No", including a missing value, means diacritics follow
            // the base.
            get { return GetParameterValue("Punctuation.diacriticsfollow") != "No"; }
            set
            {
                SetParameterValue("Punctuation.diacriticsfollow", value ? "Yes" : "No");
            }
        }
        
        public bool RightToLeft
        {
            // Only "T" means right-to-left.
            get { return GetParameterValue("General.RTL") == "T"; }
            set { SetParameterValue("General.RTL", value ? "T" : "F"); }
        }

        /// <summary>
        /// Get the character inventory, or set it and reset the letter cases
        /// </summary>
        public string Characters
        {
	        get
	        {
                // Lines are ordered by the numeric part of the key. A non-numeric suffix parses to
                // -1, so such lines sort first.
                var items = ldsfile.ReadSection("Characters").Where(x => x.Key.StartsWith("Chr")).OrderBy(x => SafeParse(x.Key.Substring(3))).Select(x => x.Value);
                return String.Join("\r\n", items.ToArray()) + "\r\n";
	        }
		    set
		        {
                    string[] lines = value.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // The section is rewritten as Chr01, Chr02 and so on, in line order. Blank
                    // lines are dropped.
                    ldsfile.WriteSection("Characters", lines.Select((line, index) => new KeyValuePair<string, string>(String.Format("Chr{0:00}", index + 1), line)));
            	    // Clearing the flag makes the three getters below recategorize the letters
            	    // from the new inventory before their values are written to General.
            	    letterCaseInitialized = false;
                    SetParameterValue("General.UpperCaseLetters", UpperCaseLetters);
                    SetParameterValue("General.LowerCaseLetters", LowerCaseLetters);
                    SetParameterValue("General.NoCaseLetters", NoCaseLetters);
        }
	    }

        /// <summary>
        /// Returns a RegEx pattern string that matches a verse number taking into account the possible verse segments.
        /// </summary>
        /// <remarks>
        /// Examples:
        ///        "123"  returns "\d+"
        ///        "abc"  returns "\d+(abc)?"
        ///        "abc|def|ghi"  returns "\d+(abc|def|ghi)?"
        /// Thus a RegEx match for a verse number is either "23" or "23abc"
        /// </remarks>
        public string VerseRegexPattern
	    {
	        get
	        {
	            string s = VerseSegRegexPattern;
	            if (s.Length == 0)
	                return @"\d+";
	            return @"\d+(" + VerseSegRegexPattern + ")?";
	        }
	    }

	    public string VerseSegRegexPattern
	    {
	        get
	        {
                // Longer segments come first so the alternation prefers them. For example,
                // segments "a ab" give "ab|a", so "12ab" is not cut to "12a".
                var items = from s in VerseSegmentList
                            orderby s.Length descending
                            select Regex.Escape(s);

                var arr = items.ToArray();
	            if (arr.Length == 0)
	                return "";
                return string.Join("|", arr);
	        }
	    }
	    public string[] VerseSegmentList
	    {
	        get { return VerseSegments.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }
	    }

        private int SafeParse(string str)
        {
            int x;
            return int.TryParse(str, out x) ? x : -1;
        }

        /// <summary>
        /// Get list of errors in language, if any
        /// </summary>
        public string Errors
        {
            get { return GetParameterValue("General.errors"); }
        }

	    /// <summary>
	    /// Search the text for the next occurrence of searchFor after start.
	    /// Return the index and length of the occurrence if any.
	    /// </summary>
	    /// <param name="text">text to search</param>
	    /// <param name="start">offset to start search</param>
	    /// <param name="searchFor">string to look for</param>
	    /// <param name="findReplaceOptions">options that specify whether to match case, diacritics, etc.</param>
	    /// <returns></returns>
	    public MatchRange SearchText(string text, int start, string searchFor, FindReplaceOptions findReplaceOptions)
	    {
	        return SearchTextAll(text, start, searchFor, findReplaceOptions).FirstOrDefault();
	    }

	    public IEnumerable<MatchRange> SearchTextAll(string text, int start, string searchFor, FindReplaceOptions findReplaceOptions)
	    {
            // An empty search yields nothing rather than matching at every position.
            if (searchFor.Length == 0)
				// invalid search string
				yield break;

			// initialize the character categorizer
			CreateCharacterCategorizer();

			// Build the regular expression pattern. The pattern is different if the search string starts or ends with
			// an alphabetic character since we need to match the beginning and end of actual words.
			StringBuilder searchPattern = new StringBuilder();

			// handle the beginning of the search string as specified, and optimize "word" boundaries
			if (findReplaceOptions.MatchAtBeginningOfWord)
			{
				// The lookbehind keeps a match from starting after a base character, a diacritic
				// or word-medial punctuation. It is left out when the first search character
				// counts as a single-character word, so such a character can match inside a run.
				if (!characterCategorizer.IsSingleCharacterWord(searchFor[0]))
					searchPattern.AppendFormat(@"(?<![{0}]|[{1}]|[{2}])",
						CharacterCategorizer.BaseCharacterRegex, CharacterCategorizer.DiacriticCharacterRegex, CharacterCategorizer.WordMedialRegex);
			}

			// create the regular expression from the search string.
			// matchString contains the portion of the regular expression
			// that will match the search string.
			searchPattern.Append("(");
			string regEx = null;
			// Diacritics are ignored only when NFD keeps the same number of base characters as
			// the text. Otherwise this search goes on as an exact diacritic match; the caller's
			// options are left as they are.
			bool ignoreDiacritics = findReplaceOptions.IgnoreDiacritics && NumberBaseCharactersMatchInNFD(text);
			// A "regex:" prefix passes the rest through unchanged. Case, diacritic and
			// normalization handling are then skipped, but the word-boundary assertions still
			// apply.
			if (searchFor.StartsWith("regex:"))
			{
				regEx = searchFor.Substring(6);
				searchPattern.Append(regEx);
			}
			else
			{
				// Here we are matching diacritics before the regular character (e.g. Hebrew language does this).
				// If the language follows the base character, then handle below.
				if (ignoreDiacritics && !CharacterCategorizer.DiacriticsFollowBaseCharacters())
				{
					// With diacritics written before the base, optional diacritics are allowed
					// ahead of the first character.
					searchPattern.AppendFormat(@"[{0}]*",
																			CharacterCategorizer.DiacriticCharacterRegex);
				}

				// If we need to ignore the diacritics, we need to normalize the search pattern to decompose any
				// character sequences that match (for example it's possible to enter é as a single character
				// or as e followed by ´). Normally this is not a problem since the search string is typically
				// taken from the orthography in the text, which presumably will have the same form.
				string normalizedSearch = ignoreDiacritics ?
																			searchFor.Normalize(NormalizationForm.FormD) :
																			searchFor;

				// We need to read the text to search unnormalized so that the indices are
				// correct, but to find the characters matching the search string, we need the NFD
				// form, because if the search string contains a diacritic, it only matches the NFD
				// character not the NFC one.
				foreach (char searchChar in normalizedSearch)
				{
					// With diacritics ignored, diacritics in the search string are dropped. Each
					// base character is then followed by an optional diacritic run (below), so any
					// marks match.
					if (!ignoreDiacritics || !CharacterCategorizer.IsDiacritic(searchChar))
					{
						string charMatch;
						if (findReplaceOptions.MatchCase)
						{
							charMatch = StringUtils.FullRegexEscape(searchChar.ToString());
						}
						else
						{
							char upper = CharacterCategorizer.ToUpper(searchChar);
							char lower = CharacterCategorizer.ToLower(searchChar);
							// A class with both cases is used only when the categorizer gives
							// distinct forms. Caseless characters stay a single escaped literal.
							if (upper != lower)
							{
								charMatch = string.Format("[{0}{1}]", StringUtils.FullRegexEscape(upper.ToString()),
								StringUtils.FullRegexEscape(lower.ToString()));
							}
							else charMatch = StringUtils.FullRegexEscape(lower.ToString());
						}
						searchPattern.Append(charMatch);

						if (ignoreDiacritics)
						{
							searchPattern.AppendFormat(@"[{0}]*",
																						 CharacterCategorizer.DiacriticCharacterRegex);
						}
					}
				}
			}
			searchPattern.Append(")");

			// Add the regular expression for the part of the match that matches the end of the search string.
			if (findReplaceOptions.MatchAtEndOfWord)
			{
				// This is the same test at the end: the match may not be followed by a
				// word-forming character, unless the last search character is a single-character
				// word.
				if (!characterCategorizer.IsSingleCharacterWord(searchFor[searchFor.Length - 1]))
					searchPattern.AppendFormat(@"(?![{0}]|[{1}]|[{2}])",
						CharacterCategorizer.BaseCharacterRegex, CharacterCategorizer.DiacriticCharacterRegex, CharacterCategorizer.WordMedialRegex);
			}

			// Create the Regex from the search pattern.
			// Since we don't by default ignore case or culture, using invariant culture doesn't hurt.

			Regex matchString;
			try
			{
				matchString = new Regex(searchPattern.ToString(), RegexOptions.Singleline | RegexOptions.CultureInvariant);
			}
			catch (ArgumentException)
			{
				// This reports the user's regex text if there was one, otherwise the whole
				// generated pattern.
				throw new SearchRegexInvalidException(regEx ?? searchPattern.ToString());
			}

			// If we are going to ignore diacritics, we need to create a version of the text to search
			// in Normalization Form D, which decomposes characters so that all diacritics following
			// a base character are separate code points.  This makes it possible to figure out which
			// char indexes correspond to the matches (by counting base character and diacritics separately).
			string textToSearch = null;
			MatchCollection matches;
			if (ignoreDiacritics)
			{
				// When diacritics are ignored, only the part of the text from start onward is
				// normalized, so match indexes are relative to start. The mapping below therefore
				// begins with offset = start.
				textToSearch = (start <= 0 ? text : text.Substring(start)).Normalize(NormalizationForm.FormD);
				matches = matchString.Matches(textToSearch);
			}
			else
				matches = matchString.Matches(text, start);
			int startGroupPos;
			int endGroupPos;
			int offset = start;
			int tempStart = 0;

			foreach (Match currGroup in matches)
			{
				// Get the offset into the normalized text for the match.  (This offset may not correspond
				// the original text.  For example, if the text has \u1EB9, then the normalized text will have
				// e followed by \u0323 there might be one or two diacritics following the base character.)
				// The numbers refer to the text in the current match group.
				startGroupPos = currGroup.Groups[0].Index;
				// This holds the length of the match, not an end position.
				endGroupPos = currGroup.Groups[0].Length;

				if (!ignoreDiacritics)
				{
					// Return a range pointing back to the original text
					yield return new MatchRange(startGroupPos, endGroupPos);
					continue;
				}

				// If we are ignoring diacritics it gets a little tricky to figure out the start and end
				int baseCharCount;
				// tempStart is kept across matches, so each match only counts the NFD characters
				// after the previous match. It keeps the base-character count since the last
				// match, not since the start.
				for (baseCharCount = 0; tempStart < startGroupPos; tempStart++)
					if (!characterCategorizer.IsDiacritic(textToSearch[tempStart]))
						baseCharCount++;

				// This walks the original text forward by the same number of base characters,
				// letting diacritics pass without being counted. It relies on
				// NumberBaseCharactersMatchInNFD having confirmed that NFC and NFD have equal base
				// counts.
				while (baseCharCount > 0)
				{
					// we now need to find the corresponding characters in the original text
					if (!characterCategorizer.IsDiacritic(text[offset]))
						baseCharCount--;
					offset++;
				}

				// When we get here, offset points to the start of the matching search substring in the original text

				// Count the base characters of the match in the NFD text so that the end can
				// be moved back to the non-normalized text
				int newStart = offset;
				// The count runs to the NFD end of the match. For example, precomposed "é" becomes
				// "e" plus U+0301 in NFD, so a 2-character NFD match holds 1 base character and
				// maps to 1 character of the original text.
				for (baseCharCount = 0; tempStart < (startGroupPos + endGroupPos); tempStart++)
					if (!characterCategorizer.IsDiacritic(textToSearch[tempStart]))
						baseCharCount++;

				while (baseCharCount > 0)
				{
					// we now need to find the corresponding characters in the original text
					if (!characterCategorizer.IsDiacritic(text[offset]))
						baseCharCount--;
					offset++;
				}
				// The length is measured in the original text, so it can differ from the NFD match
				// length.
				int count = offset - newStart;

				// Have the enumerator return the calculated range
				yield return new MatchRange(newStart, count);
			}

    }

        /// <summary>
        /// For languages that ignore diacritics, the text that is being searched is normalized NFD, because
        /// the check for whether a character is a diacritic relies on the character database's decomposition
        /// of the character.  (We don't want to handcode a list of all diacriticized characters in the language.)
        /// For scripts that are unicode Level 2 (like Devanagari and Khmer), this normalization causes diacritics
        /// that normally appear after the base character to appear before it.  This function verifies that
        /// the number of base characters is the same in the NFC and NFD forms, as a precondition
        /// before allowing diacritics to be ignored.
        /// </summary>
        /// <param name="searchFor"></param>
        /// <returns></returns>
        private bool NumberBaseCharactersMatchInNFD(string searchFor)
		{
			string normalizedSearch = searchFor.Normalize(NormalizationForm.FormD);
			// Counting base characters in both forms catches scripts where NFD reorders or splits
			// marks. Diacritics are ignored only when the counts are equal.
			int numBaseCharsInNFC = searchFor.Sum(c => CharacterCategorizer.IsDiacritic(c) ? 0 : 1);
			int numBaseCharsInNFD = normalizedSearch.Sum(c => CharacterCategorizer.IsDiacritic(c) ? 0 : 1);
			return numBaseCharsInNFC == numBaseCharsInNFD;
		}

	    /// <summary>
        /// Search backward from the found position to find the beginning of the last chapter and verse
        /// </summary>
        /// <param name="text"></param>
        /// <param name="foundPos"></param>
        /// <param name="chapter">Chapter at the found position</param>
        /// <param name="verse">Verse at the found position</param>
        /// <param name="verseOffset">offset of the verse marker within the text</param>
        public void FindChapterVerseOffset(string text, int foundPos, out string chapter, out string verse, out int verseOffset)
        {
            verseOffset = 0;
            verse = "0";
            chapter = "1";
            // The value is clamped so that Substring(foundPos, 3) stays inside the text. For
            // example, with length 10 and foundPos 9, the search starts at 7. If the text is
            // shorter than 3, foundPos goes negative and the defaults are returned.
            if (foundPos + 3 > text.Length)
                foundPos = text.Length - 3;
            for ( ; foundPos >= 0; )
            {
                if (text[foundPos] != '\\')
                    foundPos--;
                else
                {
                    string tag = text.Substring(foundPos, 3);
                    // The backward scan stops at the first chapter marker. The first verse marker
                    // met (the nearest one before the position) is kept, and later ones are passed
                    // over because verse is no longer "0".
                    if (tag == "\\c ")
                    {
                        chapter = GetToken(text, foundPos + 3);
                        // If no verse was found and the chapter is not 1, the offset of the
                        // chapter marker is used instead.
                        if (chapter != "1" && verseOffset == 0)
                            verseOffset = foundPos;
                        break;
                    }
                    // we'll take the first verse we find, but keep looking for chapters
                    else if (verse == "0" && tag == "\\v ")
                    {
                        verseOffset = foundPos;
                        string scrVerse = GetToken(text, foundPos + 3);
                        // A verse token is accepted only if it starts with a digit. The offset is
                        // still recorded even when the token is rejected.
                        if (scrVerse.Length > 0 && char.IsDigit(scrVerse[0]))
                            verse = scrVerse;
                    }
                    foundPos--;
                }

            }
        }

        private string GetToken(string text, int pos)
        {
            int i;
            for (i = pos; i < text.Length; i++)
            {
                char ch = text[i];
                // A token ends at whitespace, at the next backslash marker, or at the end of the
                // text. It is empty if pos is at one of these.
                if (char.IsWhiteSpace(ch) || ch == '\\')
                    break;
            }
            return text.Substring(pos, i - pos);
        }

        /// <summary>
        /// Takes the given match and returns it in an easily displayable format, with surrounding context
        /// and the match set off by double backslashes. The match is first expanded to whole displayable clusters.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public string StringInContext(string text, int offset, int length)
        {
            return StringInContext(text, offset, length, defaultContextSize);
        }


        /// <summary>
        /// Takes the given match and returns it in an easily displayable format, with surrounding context
        /// and the match set off by double backslashes. The match is first expanded to whole displayable clusters.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="contextSize"></param>
        /// <returns></returns>
        public string StringInContext(string text, int offset, int length, int contextSize)
        {
            // The match is first widened to whole clusters, so the markers never split a base
            // character from its marks.
            ExpandToDisplayableContext(text, ref offset, ref length);

			// find the previous start of a word
			int revStart = offset;
			int start = offset - 1;
			// The scan moves back at most contextSize characters. It snaps to just after the
			// farthest space found, and stops at a line break. For example, with offset 50 and a
			// size of 30, it goes back no further than 20, starting on a word boundary within that
			// span.
			while ((offset - start) <= contextSize)
			{
				if (start <= 0)
				{
					revStart = 0;
					break;
				}

				if (text[start] == ' ')
                    revStart = start + 1;
				else if (text[start] == '\n' || text[start] == '\r')
				{
					revStart = start + 1;
					break;
				}
				start--;
			}

			int found = offset + length;
			int forwardEnd = found;
			// The forward context likewise ends at the last space within contextSize, or at the
			// first line break.
			for (int forwardPos = found; (forwardPos - found) <= contextSize && forwardPos < text.Length; forwardPos++)
			{
			    if (text[forwardPos] == ' ')
					forwardEnd = forwardPos;
				else if (text[forwardPos] == '\r' || text[forwardPos] == '\n')
				{
					forwardEnd = forwardPos;
					break;
				}
			}

			string before = text.Substring(revStart, offset - revStart);
			string match = text.Substring(offset, length);
			string after = text.Substring(found, forwardEnd - found);
			string joiner1 = DetermineJoiner(before, match);
			string joiner2 = DetermineJoiner(match, after);
            // ZWJ is placed on both sides of each "\\" marker when the neighbouring Arabic letters
            // join. This keeps their connected shapes when the marker is inserted between them.
            return before + joiner1 + "\\\\" + joiner1 + match + joiner2 + "\\\\" + joiner2 + after.TrimEnd();
        }

	    /// <summary>
        /// Ensures that the offset and length of the match are the same as it would be displayed if the given text were
        /// displayed.  This is particularly important for character like West Syraic Syriac Letter Yodh in NFD, as the actual
        /// character match might be at Yodh, but the Syriac Vowel and Diacritic Mark that the user wants to see precede it in
        /// the text.  (At the end of the process, when the writing system is asked to handle the word, the mark will end up
        /// following the character instead of preceding it as it does in NFD.)
        /// </summary>
        /// <param name="text"></param>
        /// <param name="offset">The offset for the matched characters.</param>
        /// <param name="length">The number of characters that match the match string.</param>
        public static void ExpandToDisplayableContext(string text, ref int offset, ref int length)
        {
            if (text.Length == 0 || length == 0)
                return;

            // Preceding adjustments must occur first since they will change the offset of the match.
            int matchOffset = offset;
            // Only a window of 20 characters on each side is split into clusters. matchOffset is
            // the match position within that window, while offset stays in full-text terms.
            if (offset > 20)
            {
                text = text.Substring(offset - 20);
                matchOffset = 20;
            }
            int endOfContext = matchOffset + length + 20;
            if (text.Length > endOfContext)
                text = text.Substring(0, endOfContext);

            if (displayableClusterRegex == null)
                displayableClusterRegex = new ExtendedRegex("(" + DisplayableClusterRegexStr + ")");
            // Because the pattern is one capture group, Split returns non-cluster text at even
            // indexes and clusters at odd indexes. The array length is always odd, so
            // clusters[position + 1] exists.
            string[] clusters = displayableClusterRegex.Split(text);

            int clusterOffset;
            int foundCluster = FindCluster(clusters, matchOffset, out clusterOffset);
            if (foundCluster != -1)
            {
                // The start moves back to the start of the cluster that holds the first matched
                // character, and the length grows by the same amount.
                int precedingBaseChars = matchOffset - clusterOffset;
                length = length + precedingBaseChars;
                offset = offset - precedingBaseChars;
                matchOffset = matchOffset - precedingBaseChars;
            }
            foundCluster = FindCluster(clusters, matchOffset + length - 1, out clusterOffset);
            if (foundCluster != -1)
            {
                // The end grows to the end of the cluster that holds the last matched character.
                int followingBaseChars = clusterOffset + clusters[foundCluster].Length - (matchOffset + length);
                length = length + followingBaseChars;
            }
        }

        private static int FindCluster(string[] clusters, int offset, out int clusterOffset)
        {
			// The walk covers clusters only, at odd positions. It returns -1 if the offset falls
			// in the text between clusters or past the last one.
			clusterOffset = clusters[0].Length; // start after the first segment, which precedes the first cluster
            int position = 1;
            while (position < clusters.Length)
            {
                if (clusterOffset > offset)
                    return -1;
                if (clusterOffset + clusters[position].Length > offset)
                    break;
                // Each step skips over one cluster and the non-cluster text after it.
                clusterOffset = clusterOffset + clusters[position].Length + clusters[position + 1].Length;
                position += 2;
            }
            if (position >= clusters.Length)
                return -1;
            return position;
        }


        /// <summary>
        /// A displayable cluster is one or more orthographic symbols that can be displayed as one unit.
        /// The algorithm for this is that each initial character cannot be a word forming diacritic
        /// or be a medial character (except being a zero width ligature produces a medial character
        /// that is also an initial character).  The following diacritics are treated the same as
        /// initial characters.
        /// </summary>
        public static string DisplayableClusterRegexStr
        {
            get
            {
                const string anyNonInitial = @"(?:\p{IC}\p{IN}*[\p{IH}\p{ZWJ}])*";
                string simpleInitial = anyNonInitial + @"\p{IC}[\p{IN}\p{IM}\p{IVM}\p{IH}]*\p{ZWNJ}?";
                string simpleVowel = anyNonInitial + @"\p{IV}\p{IN}*(?:[\p{IH}\p{ZWJ}]\p{IC}\p{IN}*\p{IH}?)*[\p{IM}\p{IVM}\p{IN}]*\p{ZWNJ}?";

                // The vowel-led form is tried before the consonant-led form in the alternation.
                return simpleVowel + @"|" + simpleInitial;
            }
        }

        /// <summary>
        /// Figure out if we have to join the first and the second strings to represent it according to the rules of the current language
        /// </summary>
        private string DetermineJoiner(string first, string second)
        {
            // see if first ends in a Joining character
            int firstIdx = first.Length - 1;
            // The scan skips trailing diacritics to reach the last base character. It stops at
            // index 0, so a string made only of diacritics tests its first character.
            for (; firstIdx > 0; firstIdx -= 1)
            {
                if (!CharacterCategorizer.IsDiacritic(first[firstIdx]))
                    break;
            }
            // This is reached only when first is empty (index -1).
            if (firstIdx < 0) // first is empty
                return "";
            if(!IsJoiner(first[firstIdx], LeftJoining))
                return "";
            // see if second starts in a Joining character
            firstIdx = 0; // reusing firstIdx variable
            for (; firstIdx < second.Length; firstIdx++)
            {
                if (!CharacterCategorizer.IsDiacritic(second[firstIdx]))
                    break;
            }
            if (firstIdx >= second.Length) // every char in second is a diacritic
                return "";
            if(!IsJoiner(second[firstIdx], RightJoining))
                return "";
            // ZWJ is returned only when the left side ends in a letter that joins to the left and
            // the right side starts with a letter that joins to the right.
            return "\x200D";
        }

        // linear search among blocks of the following form
        // { startOfRange , endOfRange }+, list terminated with a zero
        private bool IsJoiner(char cc, int[] joining)
        {
            // The table is read in start/end pairs until the terminating 0, and both ends are
            // inclusive. A table without the trailing 0 would run past its end.
            int idx = 0;
            for (; joining[idx] != 0; idx += 2)
                if (cc >= joining[idx] && cc <= joining[idx + 1])
                    return true;
            return false;
        }

        /// <summary>
        /// Get a character categorizer for this language.
        /// </summary>
        public CharacterCategorizer CharacterCategorizer
		{
			// This member used to be called 'AllWordFormingCharacters' which returned the entire character
			// inventory of the language plus every other language (since the user's default language is used
			// for spell checking).
			get
			{
				// The single-character setting is copied on every access because the file may have
				// been reloaded since the categorizer was built.
				CreateCharacterCategorizer();
				// this may have changed, so do it every time
				characterCategorizer.AllowSingleCharacterWords = AllowSingleCharacterWords;
				return characterCategorizer;
			}
		}

        /// <summary>
        /// Create the character categorizer.
        /// </summary>
        private void CreateCharacterCategorizer()
        {
			// The categorizer is built once and reset to null whenever a parameter is set or the
			// file is saved. The next access then rebuilds it from the current values.
			if (characterCategorizer != null)
				return;
            // we used to skip the rest of this function if the language is the same as a previous call,
            // but now we are lazy-loading the casing info, which doesn't need to be computed
            // unless that information is needed, so we must always recompute this function unless
            // it's already been run.
            char separator = (GetParameterValue("General.separator").Length > 0) ?
                GetParameterValue("General.separator")[0] : '/';

			// Create a combined list of word-forming characters from the Characters (in the LDS file) and the Unwanted Characters.
			// Note that we use the separator to ignore "redundant" characters in the LDS file.
			int num = 0;
			string charInventory = "";
			string upperChars = "";
			string lowerChars = "";
			List<string> unwanted = new List<string>();
			bool defined = false;
			while (true)
			{
				++num;
				string key = "Chr" + num.ToString("D2");
				string line = GetParameterValue("Characters." + key);
				if (line == "")
					break;
				foreach (char ch in line)
				{
					// The inventory is every character on the Chr lines except the separator and
					// spaces.
					if (ch != separator && ch != ' ')
						charInventory += ch;
				}
				foreach (string s in line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				{
					// Each space-separated item is split on the separator and its parts added to
					// the list passed as the categorizer's "unwanted" list.
					unwanted.AddRange(s.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries));
				}
				// A 3-character item with the separator in the middle, such as "a/A", is an
				// explicit case pair. Only pairs that pass the test below are passed on as
				// upper/lower mappings.
				foreach (string currLine in line.Split(' '))
					if (currLine.Length == 3 && currLine[1] == separator)
					{
						defined = true;
						char upper = currLine[2];
						char lower = currLine[0];
						if (upper == lower || Char.ToUpperInvariant(upper) != lower)
						{
							upperChars += upper;
							lowerChars += lower;
						}
					}

			}
			string punc = GetParameterValue("Punctuation.medial");
			// ZWNJ and ZWJ always count as word-medial, so they do not break words.
			punc += " \u200C \u200D"; // add ZWNJ and ZWJ
			string diacriticChars = GetParameterValue("Punctuation.diacritics");
			bool diacriticsFollowBase = GetParameterValue("Punctuation.diacriticsfollow") != "No";
			// Case is ignored only with a "|" separator and no explicit case pair in the
			// inventory.
			characterCategorizer = new CharacterCategorizer(charInventory, punc, diacriticChars,
				lowerChars, upperChars, unwanted, diacriticsFollowBase)
									   {IgnoreCase = separator == '|' && !defined};

		}

        #region LazyInitProperties
        /// <summary>
        /// The string of alphabetic characters that do not have either an upper case or lower case form.
        /// </summary>
        public string NoCaseLetters
        {
            get
            {
                if (!letterCaseInitialized)
                    CategorizeLetters();
                return noCaseLetters;
            }
        }

        /// <summary>
        /// The string of alphabetic characters that have a lower case form.
        /// </summary>
        public string LowerCaseLetters
        {
            get
            {
                if (!letterCaseInitialized)
                    CategorizeLetters();
                return lowerCaseLetters;
            }
        }

        /// <summary>
        /// The string of alphabetic characters that have an upper case form.
        /// </summary>
        public string UpperCaseLetters
        {
            get
            {
                if (!letterCaseInitialized)
                    CategorizeLetters();
                return upperCaseLetters;
            }
        }

        private void CategorizeLetters()
        {
            lowerCaseLetters = "";
            upperCaseLetters = "";
            noCaseLetters = "";
            foreach (string line in CharacterLines())
            {
                foreach (string[] either in LowerUpperPairs(line))
                {
                    if (either.Length == 1)
                    {
                        // saw it one char at a time in the data (only real problem with scanning one char at a time)
                        string caseless = either[0];
                        // A lone item counts as caseless only if it is a single character not
                        // already listed as lower or upper.
                        if (caseless.Length <= 1 && lowerCaseLetters.IndexOf(caseless[0]) < 0 &&
                            upperCaseLetters.IndexOf(caseless[0]) < 0)
                            noCaseLetters += caseless;
                    }
                    else
                    {
                        // For a pair, the first part is taken as lower case and the second as
                        // upper. AddLetter skips items longer than one character, duplicates and
                        // diacritics.
                        lowerCaseLetters = AddLetter(lowerCaseLetters, either[0]);
                        upperCaseLetters = AddLetter(upperCaseLetters, either[1]);
                    }
                }
            }
            letterCaseInitialized = true;
        }

        private string AddLetter(string letters, string letter)
		{
			if (letter.Length < 1 || letter.Length > 1)
				return letters;
			char c = letter[0];
			if (letters.IndexOf(c) >= 0)
				return letters;
			if (CharacterCategorizer.IsDiacritic(c))
				return letters;
			return letters + c;
		}

        /// <summary>
        /// Return string arrays representing upper and lower cases.
        /// Each array may have 1 or 2 strings in it depending on whether they are the same.
        /// </summary>
        private List<string[]> LowerUpperPairs(string line)
        {
            // The separator defaults to "/" when the setting is empty, the same as in the
            // Separator property.
            char separator = (GetParameterValue("General.separator").Length > 0) ?
                GetParameterValue("General.separator")[0] : '/';
            List<string[]> result = new List<string[]>();
            foreach (string chr in line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] either = chr.Split(separator);
                result.Add(either);
            }
            return result;
        }

        /// <summary>
        /// Get all the lines in the inventory, as they are defined in the LDS file
        /// </summary>
        /// <remarks>some lines separate with vertical
        /// slashes; other lines separate rows with spaces.</remarks>
        private IEnumerable<string> CharacterLines()
        {
            // Lines are read from Chr01 upward until the first missing or empty one. Lines after a
            // gap are never read.
            for (int j = 0; ; ++j)
            {
                string chrLine = "Chr" + (j + 1).ToString("D2");
                string line = GetParameterValue("Characters." + chrLine);
                if (line == "")
                    break;
                yield return line;
            }
        }
#endregion LazyInitProperties

        /// <summary>
        /// Ranges of left joining characters: pairs of first and last character, terminated with a zero
        /// </summary>
        private static int[] LeftJoining = 
	{
	0x0628, 0x0628, 0x062A, 0x062B, 0x0679, 0x0680, 0x0646, 0x0646, 0x06B9, 0x06BD,
	0x0626, 0x0626, 0x0649, 0x0649, 0x064A, 0x064A, 0x0678, 0x0678, 0x06CC, 0x06CC,
	0x06CE, 0x06CE, 0x06D0, 0x06D1, 0x062C, 0x062E, 0x0681, 0x0687, 0x06BF, 0x06BF,
	0x0633, 0x0634, 0x069A, 0x069C, 0x06FA, 0x06FA, 0x0635, 0x0636, 0x069D, 0x06DE,
	0x06FB, 0x06FB, 0x0637, 0x0638, 0x069F, 0x069F, 0x0639, 0x0639, 0x063A, 0x063A,
	0x06A0, 0x06A0, 0x06FC, 0x06FC, 0x0641, 0x0641, 0x06A1, 0x06A6, 0x0642, 0x0642,
	0x06A7, 0x06A8, 0x0645, 0x0645, 0x0647, 0x0647, 0x06BE, 0x06BE, 0x06C1, 0x06C1,
	0x0643, 0x0643, 0x06AC, 0x06AE, 0x06AA, 0x06AA, 0x06A9, 0x06A9, 0x06AB, 0x06AB,
	0x06AF, 0x06B4, 0x0644, 0x0644, 0x06B5, 0x06B8,
	0
        };

        /// <summary>
        /// Ranges of right joining characters: pairs of first and last character, terminated with a zero
        /// </summary>
        private static int[] RightJoining = 
	{
	0x0628, 0x0628, 0x062A, 0x062B, 0x0679, 0x0680, 0x0646, 0x0646, 0x06B9, 0x06BD,
	0x0626, 0x0626, 0x0649, 0x0649, 0x064A, 0x064A, 0x0678, 0x0678, 0x06CC, 0x06CC,
	0x06CE, 0x06CE, 0x06D0, 0x06D1, 0x062C, 0x062E, 0x0681, 0x0687, 0x06BF, 0x06BF,
	0x0633, 0x0634, 0x069A, 0x069C, 0x06FA, 0x06FA, 0x0635, 0x0636, 0x069D, 0x06DE,
	0x06FB, 0x06FB, 0x0637, 0x0638, 0x069F, 0x069F, 0x0639, 0x0639, 0x063A, 0x063A,
	0x06A0, 0x06A0, 0x06FC, 0x06FC, 0x0641, 0x0641, 0x06A1, 0x06A6, 0x0642, 0x0642,
	0x06A7, 0x06A8, 0x0645, 0x0645, 0x0647, 0x0647, 0x06BE, 0x06BE, 0x06C1, 0x06C1,
	0x0643, 0x0643, 0x06AC, 0x06AE, 0x06AA, 0x06AA, 0x06A9, 0x06A9, 0x06AB, 0x06AB,
	0x06AF, 0x06B4, 0x0644, 0x0644, 0x06B5, 0x06B8,
	0x0622, 0x0623, 0x0625, 0x0625, 0x0627, 0x0627, 0x0671, 0x0673, 0x0675, 0x0675,
	0x0624, 0x0624, 0x0648, 0x0648, 0x0676, 0x0677, 0x06C4, 0x06CB, 0x06CF, 0x06CF,
	0x062F, 0x062F, 0x0630, 0x0630, 0x0688, 0x0690, 0x0631, 0x0632, 0x0691, 0x0699,
	0x0629, 0x0629, 0x06C0, 0x06C0, 0x06C2, 0x06C3, 0x06CD, 0x06CD, 0x06D2, 0x06D3,
	0
        };
        private static ExtendedRegex displayableClusterRegex = null;

    }
}
