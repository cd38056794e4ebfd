using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Synozo
{
    public sealed class ScriptureReferenceSettings
    {
        #region class UsageCounts
        /// <summary>
        /// Counts per character, used to choose the most common chapter/verse separator and final
        /// punctuation across the project's books.
        /// </summary>
        private class UsageCounts
        {
            /// <summary>Track all the separators used by seperator character</summary>
            // This will end up with: ':' => 1132, '.' => 5 meaning that across the Bible, 1132 times the 
            // last separator was ':' and 5 times it was '.', so ':' is the most used.
            public readonly Dictionary<char, int> Separator = new Dictionary<char, int>();
            
            /// <summary>Track all the final punctuations used by final punctaution character</summary>
            public readonly Dictionary<char, int> Final = new Dictionary<char, int>();

            public void IncrementSeparator(char seperatorChar)
            {
                int curValue;
                // When the key is missing, TryGetValue leaves curValue at 0, so the first
                // occurrence stores 1.
                Separator.TryGetValue(seperatorChar, out curValue);
                Separator[seperatorChar] = curValue + 1;
            }

            public void IncrementFinal(char finalChar)
            {
                int curValue;
                Final.TryGetValue(finalChar, out curValue);
                Final[finalChar] = curValue + 1;
            }
        }
        #endregion

        private readonly ScrText scrText;
        /// <summary>
        /// '\0' stands for "no final punctuation", so references ending without punctuation are
        /// counted as a choice of their own.
        /// </summary>
        private readonly char[] validFinalPuncs = new[] { '.', '\0' };
        public readonly BookNames BookNames;
        
        // Strings used to interpret \r
        public string VerseRangeSeparator;      
        public string VerseSequenceSeparator;   
        public string ChapterVerseSeparator;    
        public string ChapterRangeSeparator;     
        public string BookSequenceSeparator;     
        public string ChapterSequenceSeparator;  
        public string FinalPunctuation;         
        public string ExtraMaterial;            

        public BookNameSource XtSource;
        public BookNameSource RSource;

        public enum BookNameSource { Abbreviation, ShortName, LongName }
        
        internal ScriptureReferenceSettings(ScrText scrText)
        {
            this.scrText = scrText;
            // Empty parameters fall back to built-in defaults; a value made only of whitespace is
            // not empty and is kept as it is.
            this.VerseRangeSeparator = scrText.GetParameterValue(ScrText.ParamName.RangeIndicator);
            if (this.VerseRangeSeparator == string.Empty) 
                this.VerseRangeSeparator = "-";
            
            this.VerseSequenceSeparator = scrText.GetParameterValue(ScrText.ParamName.SequenceIndicator);
            if (this.VerseSequenceSeparator == string.Empty) 
                this.VerseSequenceSeparator = ",";
            
            this.ChapterVerseSeparator = scrText.GetParameterValue(ScrText.ParamName.ChapterVerseSeparator);
            if (this.ChapterVerseSeparator == string.Empty) 
                this.ChapterVerseSeparator = ".";
            
            this.ChapterRangeSeparator = scrText.GetParameterValue(ScrText.ParamName.ChapterRangeSeparator);
            if (this.ChapterRangeSeparator == string.Empty) 
                this.ChapterRangeSeparator = "—";
            
            this.BookSequenceSeparator = scrText.GetParameterValue(ScrText.ParamName.BookSequenceSeparator);
            if (this.BookSequenceSeparator == string.Empty) 
                this.BookSequenceSeparator = "; ";
            
            this.ChapterSequenceSeparator = scrText.GetParameterValue(ScrText.ParamName.ChapterNumberSeparator);
            if (this.ChapterSequenceSeparator == string.Empty) 
                this.ChapterSequenceSeparator = "; ";

            this.FinalPunctuation = scrText.GetParameterValue(ScrText.ParamName.ReferenceFinalPunctuation);
            // An empty final punctuation is replaced by "." only while the settings are
            // unreviewed; once reviewed, empty is accepted as a deliberate choice.
            if (!SettingsHaveBeenReviewed && this.FinalPunctuation == string.Empty)
                this.FinalPunctuation = ".";

            this.ExtraMaterial = scrText.GetParameterValue(ScrText.ParamName.ReferenceExtraMaterial);

            this.BookNames = Synozo.BookNames.Get(scrText.Name);
            this.XtSource = GetBookSource(scrText.GetParameterValue(ScrText.ParamName.BookSourceForMarkerXt), 
                BookNameSource.Abbreviation);
            this.RSource = GetBookSource(scrText.GetParameterValue(ScrText.ParamName.BookSourceForMarkerR), 
                BookNameSource.ShortName);
        }

        /// <summary>Get the source value if it's valid, otherwise return the specified default value.</summary>
        private BookNameSource GetBookSource(string srcInSettings, BookNameSource defaultSource)
        {
            String[] sources = Enum.GetNames(typeof(BookNameSource));
            // Only exact, case-sensitive enum names are accepted; a numeric string such as "1"
            // falls back to the default even though Enum.Parse would accept it.
            return sources.Contains(srcInSettings)
                ? ((BookNameSource)Enum.Parse(typeof(BookNameSource), srcInSettings))
                : defaultSource;
        }

        /// <summary>Record in the project whether or not the cross reference format settings have
        /// been seen by an administrator (such as by being populated with existing content or 
        /// default values or if it is considered OK to be empty).</summary>
        public bool SettingsHaveBeenReviewed
        {
            // Before this setting existed, an empty final punctuation was acceptable. 
            get { return scrText.GetParameterValue(ScrText.ParamName.CrossReferenceSettingsHaveBeenReviewed) == "T"; }
            // Any stored value other than "T" reads as false, including a parameter that is
            // missing.
            set { scrText.SetParameterValue(ScrText.ParamName.CrossReferenceSettingsHaveBeenReviewed, value ? "T" : "F"); }
        }

        /// <summary>
        /// Many times P7 would write the place holder character instead of the description. This method
        /// returns true if only all fields are present and hence we do not need to show descriptions anymore.
        /// </summary>
        /// <param name="scrText">The scripture text in question</param>
        /// <returns>True if no description fields are required.</returns>
        public static bool DescriptionsPresent(ScrText scrText)
        {
            // \r fields in the table at bottom of UsfmChars.hlp.
            // Description in scrtext | \r field | ScriptureReferenceSettings field
            // -----------------------------------------------------------------
            // Chapter range  | <<  | ChapterRangeSeparator
            // Book list      | ;   | BookSequenceSeparator
            // Chapter list   | ;   | ChapterSequenceSeparator
            // Verse sequence | ,   | VerseSequenceSeparator
            // Verse range    | -   | VerseRangeSeparator
            // Chapter : verse| :   | ChapterVerseSeparator
            var paramValues = new string[]
            {
                scrText.GetParameterValue(ScrText.ParamName.ChapterRangeSeparator).Trim(),
                scrText.GetParameterValue(ScrText.ParamName.BookSequenceSeparator).Trim(),   
                scrText.GetParameterValue(ScrText.ParamName.ChapterNumberSeparator).Trim(),  
                scrText.GetParameterValue(ScrText.ParamName.SequenceIndicator).Trim(),  
                scrText.GetParameterValue(ScrText.ParamName.RangeIndicator).Trim(),     
                scrText.GetParameterValue(ScrText.ParamName.ChapterVerseSeparator).Trim()
            };
            // Values are trimmed first, so a separator made only of whitespace counts as missing
            // here even though the constructor keeps it.
            return paramValues.All(paramValue => paramValue != "");
        }

        internal void SetParameterValues()
        {
            scrText.SetParameterValue(ScrText.ParamName.RangeIndicator, VerseRangeSeparator);
            scrText.SetParameterValue(ScrText.ParamName.SequenceIndicator, VerseSequenceSeparator);
            scrText.SetParameterValue(ScrText.ParamName.ChapterVerseSeparator, ChapterVerseSeparator);
            scrText.SetParameterValue(ScrText.ParamName.ChapterRangeSeparator, ChapterRangeSeparator);
            scrText.SetParameterValue(ScrText.ParamName.BookSequenceSeparator, BookSequenceSeparator);
            scrText.SetParameterValue(ScrText.ParamName.ChapterNumberSeparator, ChapterSequenceSeparator);
            scrText.SetParameterValue(ScrText.ParamName.ReferenceFinalPunctuation, FinalPunctuation);
            scrText.SetParameterValue(ScrText.ParamName.ReferenceExtraMaterial, ExtraMaterial);

            // This round trip through GetBookSource turns an out-of-range enum value, such as
            // (BookNameSource)7, back into the default before it is stored.
            scrText.SetParameterValue(ScrText.ParamName.BookSourceForMarkerXt,
                GetBookSource(XtSource.ToString(), BookNameSource.Abbreviation).ToString());
            scrText.SetParameterValue(ScrText.ParamName.BookSourceForMarkerR,
                GetBookSource(RSource.ToString(), BookNameSource.ShortName).ToString());
        }

        public void Save()
        {
            SetParameterValues();
            BookNames.Save();
            scrText.Save();
        }

        #region Support for delimited lists

        public IEnumerable<string> VerseRangeSeparatorList { get { return GetListFromString(VerseRangeSeparator); } }
        public IEnumerable<string> VerseSequenceSeparatorList { get { return GetListFromString(VerseSequenceSeparator); } }
        public IEnumerable<string> ChapterRangeSeparatorList { get { return GetListFromString(ChapterRangeSeparator); } }
        public IEnumerable<string> BookSeparatorList { get { return GetListFromString(BookSequenceSeparator); } }
        public IEnumerable<string> ChapterSeparatorList { get { return GetListFromString(ChapterSequenceSeparator); } }
        public List<string> MajorSeparatorList
        {
            get
            {
                var allMajors = GetListFromString(BookSequenceSeparator).ToList();
                allMajors.AddRange(GetListFromString(ChapterSequenceSeparator));
                var sortedDedupedMajors = from m in allMajors
                                          orderby m.Length descending
                                          select m;
                // Sorting longest first lets a matcher try "; " before ";". Distinct keeps the
                // first occurrence of each value, so the order holds.
                return sortedDedupedMajors.Distinct().ToList();
            }
        }
        public IEnumerable<string> ExtraMaterialList { get { return GetListFromString(ExtraMaterial); } }

        /// <summary>Parses a text that contains alternate versions separated by |,
        /// returning the versions one by one enumerated. The |s can be escaped using
        /// \|.</summary>
        public static IEnumerable<string> GetListFromString(string listString)
        {
            var sb = new StringBuilder();
            // "a|b\|c" gives "a" and "b|c". An empty string gives one empty item, and a trailing
            // "|" gives an extra empty item at the end. A lone backslash is copied as it is.
            for (int index = 0; index < listString.Length; index++)
            {
                if (listString[index] == '\\' && index < listString.Length - 1 &&
                    listString[index + 1] == '|')
                {
                    sb.Append('|');
                    index++;
                }
                else if (listString[index] == '|')
                {
                    yield return sb.ToString();
                    // to clear the stringbuilder, we don't actually delete all the contents. This is a huge
                    // performance difference since no reallocation is required
                    sb.Length = 0;
                }
                else
                {
                    sb.Append(listString[index]);
                }
            }
            yield return sb.ToString();
        }
        #endregion // Support for delimited lists

        #region New Project Wizard Specific Methods
        public bool UpdateDataFromScrTextMarkers(bool findInitialDefaults)
        {
            bool changed = false;
            UsageCounts usageCounts = new UsageCounts();
            foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
            {
                BookNameInfo bookNameInfo;
                GetDefaultsForBook(scrText.Parser, bookNum, usageCounts, findInitialDefaults, out bookNameInfo);
                
                //Set the booknames in the bookname file if the existing values in the file are blank (and the bookname values aren't blank)
                BookNameInfo currentBookName = BookNames[bookNum];
                // A name is only filled in when the stored one is blank, so names an administrator
                // already entered are never overwritten. The second test skips writing when the
                // found value is also blank.
                if (currentBookName.Abbreviation == "" && currentBookName.Abbreviation != bookNameInfo.Abbreviation)
                {
                    BookNames.SetAbbreviation(bookNum, bookNameInfo.Abbreviation);
                    changed = true;
                }
                if (currentBookName.ShortName == "" && currentBookName.ShortName != bookNameInfo.ShortName)
                {
                    BookNames.SetShortName(bookNum, bookNameInfo.ShortName);
                    // Only ShortName is mirrored onto currentBookName; the other names are updated
                    // only through BookNames.
                    currentBookName.ShortName = bookNameInfo.ShortName;
                    changed = true;
                }
                if (currentBookName.LongName == "" && currentBookName.LongName != bookNameInfo.LongName)
                {
                    BookNames.SetLongName(bookNum, bookNameInfo.LongName);
                    changed = true;
                }
            }
            if (findInitialDefaults)
            {
                // find the most used separator to use as the default chapter/verse separator
                if (usageCounts.Separator.Count == 0)
                    ChapterVerseSeparator = ".";
                else
                {
                    char mostUsed = FindMostUsed(usageCounts.Separator);
                    ChapterVerseSeparator = mostUsed.ToString();
                }
                // find the most used final punctuation
                if (usageCounts.Final.Count == 0)
                    FinalPunctuation = ".";
                else
                {
                    char mostUsed = FindMostUsed(usageCounts.Final);
                    // If every final punctuation counted was '\0', FinalPunctuation becomes empty,
                    // meaning references get no trailing punctuation.
                    FinalPunctuation = mostUsed <= 0 ? "" : mostUsed.ToString();
                }
            }
            return changed;
        }

        /// <summary>
        /// Ties go to whichever entry the dictionary enumerates first. Counts are always at least
        /// 1, so an empty dictionary is the only case that returns '\0'.
        /// </summary>
        private char FindMostUsed(Dictionary<char, int> counts)
        {
            int timesUsed = 0;
            char id = '\0';
            foreach (var item in counts)
            {
                if (item.Value > timesUsed)
                {
                    timesUsed = item.Value;
                    id = item.Key;
                }
            }
            return id;
        }
        /// <summary>
        /// Get usage counts while parsing a book
        /// </summary>
        /// <param name="bookNum"></param>
        /// <param name="counts"></param>
        /// <param name="findInitialDefaults"></param>
        /// <param name="bookNameInfo"></param>
        private void GetDefaultsForBook(ScrParser parser, int bookNum, UsageCounts counts, bool findInitialDefaults, out BookNameInfo bookNameInfo)
        {
            // Only the first "digit separator digit" in the token after a reference marker is
            // counted. A decimal point is tested before a colon, so a token with both counts as
            // '.'.
            Regex decimalPointMatch = new Regex(@"\d\.\d");
            Regex colonMatch = new Regex(@"\d\:\d");

            string primary = "";
            string secondary = "";
            string primarySsd = "";
            string mainBookTitle = "";
            string verseText = "";

            // Verse 0 of chapter 1 starts at the book head, so \toc and \h markers are included.
            List<UsfmToken> tokens = parser.GetUsfmTokens(new VerseRef(bookNum, 1, 0, parser.ScrText.Versification), true, true);
            bool lastTokenWasCrossRefSource = false;
            for (int curToken = 0; curToken < tokens.Count; curToken++)
            {
                UsfmToken curScrToken = tokens[curToken];
                // examine the current token for the values we want
                if (curScrToken.Marker == "toc1")
                    primarySsd = GetNextTokenValue(tokens, curToken);
                else if (curScrToken.Marker == "toc2")
                    secondary = GetNextTokenValue(tokens, curToken);
                else if (curScrToken.Marker == "toc3")
                    primary = GetNextTokenValue(tokens, curToken);
                else if (curScrToken.Marker == "h" )
                    mainBookTitle = GetNextTokenValue(tokens, curToken);
                else if (findInitialDefaults)
                {
                    if (curScrToken.Marker == "xo" || curScrToken.Marker == "xt" || curScrToken.Marker == "xot" || 
                        curScrToken.Marker == "xnt" || curScrToken.Marker == "xdc" || curScrToken.Marker == "r")
                    {
                        // A reference marker flags the next token as the reference text to
                        // inspect.
                        lastTokenWasCrossRefSource = true; //this will trick us into looking at the next token to see what the cross ref is
                    }
                    else if (lastTokenWasCrossRefSource)
                    {
                        verseText = curScrToken.ToUsfm();
                        if (decimalPointMatch.Match(verseText).Success)
                            counts.IncrementSeparator('.');
                        else if (colonMatch.Match(verseText).Success)
                            counts.IncrementSeparator(':');
                        lastTokenWasCrossRefSource = false;
                    }
                    else if (curScrToken.Marker == "x*" || curScrToken.Marker == "ex*")
                    {
                        // examine the end marker text for a punctuation that follows the reference
                        // organize by end marker indicator (i.e. x* or ex*)
                        char punctChar = String.IsNullOrEmpty(verseText) ? '\0' : verseText.TrimEnd().Last();
                        if (!Char.IsPunctuation(punctChar))
                            punctChar = '\0';

                        // Only '.' or nothing is counted. Other punctuation, such as ';', is
                        // ignored and never becomes the default.
                        if (validFinalPuncs.Contains(punctChar))
                            counts.IncrementFinal(punctChar);
                    }
                }
            }
            if (secondary == "")
                secondary = mainBookTitle;
            bookNameInfo = new BookNameInfo(Synozo.Canon.BookNumberToId(bookNum), primary, secondary, primarySsd);
        }
        
        /// <summary>Check the current token index all ready for next index if we still have more</summary>
        private string GetNextTokenValue(List<UsfmToken> tokens, int index)
        {
            // When the marker is the last token there is no value, so an empty string is returned.
            if (tokens.Count - 1 <= index)
                return "";

            string result = tokens[index+1].Text;
            if (!String.IsNullOrEmpty(result))
                return result.Trim();
            return "";
        }

        #endregion
    }
}
