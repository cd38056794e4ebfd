using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// Versification is the system of organizing the text into books, chapters and verses.
	/// Although every publisher of Scripture uses essentially the same system of chapter
	/// and verse numbering, they use different partitioning of verses within a chapter.
	/// This may be as simple as using a different verse number for the psalm title, or as
	/// complex as a different organization for chapters and verses of a whole book.  This
	/// file decribes a feature in Synozo to reorganize verses in a Scripture text so that
	/// it uses the "standard" versification of the text.
	/// </summary>
	public sealed class Versification
	{
		#region Constants
		/// <summary>Max verse value for nonexistant chapter or verse in nonexistant book</summary>
		public const int NonCanonicalLastChapterOrVerse = 998;
		#endregion

		/// <summary>
		/// Nested class for accessing versification tables.
		/// </summary>
		public static class Table
		{
			#region Member Data

			internal const char commentSymbol = '#';
			internal const char excludedSymbol = '-';
			internal const char segmentSymbol = '*';
			internal const char unspecifiedSegSymbol = '-';
			internal const char segmentSep = ',';
			internal const char mappingSymbol = '=';
			internal const char versExtensionSymbol = '!';
			internal const char chapVerseSep = ':';
			internal const char customVersificationSeparator = '-';
			internal const string customVersFilename = "custom.vrs";
			internal static readonly string errInvalid;
			internal static readonly string errDuplicateExcluded;
			internal static readonly string errDuplicateSegment;
			internal static readonly string errInvalidManyToOneMap;
			private static bool mergeMode = false;
			private static readonly Dictionary<string, Versification> versifications;
			private static readonly List<string> versificationFiles;

			#endregion

			#region Constructor
			/// <summary>
			/// Initializes the <see cref="Versification.Table"/> class.
			/// </summary>
			static Table()
			{
				errInvalid = Localizer.Str("Invalid syntax in line [{0}]\nFile: {1}");
				errDuplicateExcluded = Localizer.Str("Duplicate excluded verse in line [{0}]\nFile: {1}");
				errDuplicateSegment = Localizer.Str("Duplicate verse segment in line [{0}\nFile: {1}");
				errInvalidManyToOneMap = Localizer.Str("Must map to or from a single verse in line [{0}]\nFile: {1}");

				versifications = new Dictionary<string, Versification>();
				versificationFiles = new List<string>(new[]
				{
					string.Empty,
					"org.vrs",
					"lxx.vrs",
					"vul.vrs",
					"eng.vrs",
					"rsc.vrs",
					"rso.vrs",
					"oth.vrs",
					"oth2.vrs",
					"oth3.vrs",
					"oth4.vrs",
					"oth5.vrs",
					"oth6.vrs",
					"oth7.vrs",
					"oth8.vrs",
					"oth9.vrs",
					"oth10.vrs",
					"oth11.vrs",
					"oth12.vrs",
					"oth13.vrs",
					"oth14.vrs",
					"oth15.vrs",
					"oth16.vrs",
					"oth17.vrs",
					"oth18.vrs",
					"oth19.vrs",
					"oth20.vrs",
					"oth21.vrs",
					"oth22.vrs",
					"oth23.vrs",
					"oth24.vrs"
				});
			}
			#endregion

			#region Public and Internal methods

			/// <summary>
			/// Gets a value indicating whether the versification with the specified name exists in
			/// the 'versifications' dictionary.
			/// </summary>
			/// <param name="versName">Name of the versification.</param>
			/// <returns>
			/// 	<c>true</c> if versification exists; otherwise, <c>false</c>.
			/// </returns>
			public static bool Exists(string versName)
			{
				if (string.IsNullOrEmpty(versName))
					return false;
				lock (versifications)
					return versifications.ContainsKey(versName);
			}

			/// <summary>
			/// Loads all the built-in versifications and creates an unordered enumeration
			/// of the loaded versifications that are present.
			/// </summary>
			public static IEnumerable<ScrVers> VersificationTables()
			{
				for (int i = 1; i < versificationFiles.Count; i++)
					Get(GetVersificationStr(i));

				List<Versification> toLoad;
				lock (versifications)
					toLoad = versifications.Values.ToList();

				foreach (Versification versInfo in toLoad)
					if (versInfo != null && versInfo.IsPresent)
						yield return new ScrVers(versInfo);
			}

			/// <summary>
			/// Updated the definition of a versification from its file even if
			/// it has been previously loaded.  Null or non-existent versification
			/// are unchanged.
			/// </summary>
			/// <param name="vers">The versification to reload</param>
			public static void ForceReload(ScrVers vers)
			{
				Versification loadedVers;
				lock (versifications)
					versifications.TryGetValue(vers.Name, out loadedVers);

				if (loadedVers != null && File.Exists(loadedVers.PathName))
				{
					loadedVers.ReInitialize();
					ReadVersificationFile(loadedVers.PathName, loadedVers);
				}
			}

			/// <summary>
			/// Forces a reload of all the built-in versifications.  Currently
			/// called after a Synozo update in case a built-in versification
			/// file was changed.  Should not be called without reason as it can
			/// cause performance hits on all versification subsequent uses.
			/// </summary>
			public static void ReloadVersifications()
			{
				for (ScrVersType t = ScrVersType.Original; t <= ScrVersType.Other24; t++)
					ForceReload(new ScrVers(t.ToString()));
			}

			#endregion

			#region Private methods

			private static void RecordVersificationError(string message)
			{
				// Check for already existing error
				string file = Path.Combine(ScrTextCollection.SettingsDirectory, "VersificationErrors.txt");
				if (File.Exists(file))
				{
					using (var reader = new StreamReader(file, Encoding.UTF8))
					{
						for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
						{
							if (line.Trim() == message)
								return;
						}
					}
				}

				// Invoke an event on main thread to warn the user of the error that
				// was just recorded.

				ThreadStart start = () => MessageBox.Show(message, Localizer.Str("Error in versification"));
				Utilities.Progress.ProgressUtils.InvokeLaterOnUIThread(start);

				// Record the error. We do this even if user never sees/acts upon the warning.
				using (var writer = new StreamWriter(file, true, Encoding.UTF8))
					writer.WriteLine(message);
			}

			private static void ReadVersificationFile(string fileName, Versification versification)
			{
				foreach (string line in GetLinesFromFile(fileName))
				{
					try
					{
						ProcessVersLine(line, fileName, versification);
					}
					catch (InvalidVersificationLineException e)
					{
						RecordVersificationError(e.Message);
					}
				}
			}

			private static IEnumerable<string> GetLinesFromFile(string fileName)
			{
				List<string> lines = new List<string>();
				using (TextReader reader = new StreamReader(fileName))
				{
					for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
						lines.Add(line);
				}
				return lines;
			}

			/// <summary>
			/// Parses one line of a .vrs file. A line starting with '#' is a comment, but "#!"
			/// followed by content is an extension line, read as if the "#!" were not there. This
			/// is how excluded verses and segments are stored so older readers skip them. Extension
			/// content needs more than two characters after the '#'.
			/// </summary>
			private static void ProcessVersLine(string line, string fileName, Versification versification)
			{
				line = line.Trim();

				bool commentLine = line.Length > 0 && line[0] == commentSymbol;

				string[] segments = line.Split(new[] { commentSymbol }, 2);
				line = segments[0].Trim();
				string comment = commentLine ? segments[1].Trim() : string.Empty;

				if (line == string.Empty && comment.Length > 2 && comment[0] == versExtensionSymbol)
				{
					line = comment.Substring(1).Trim();
				}
				else if (line == string.Empty)
					return;

				// A line with a mapping symbol defines a verse mapping
				// Also, when long vs short ranges are used, we need to read those from comment lines
				if (line.Contains(mappingSymbol))
				{
					// A leading '&' marks a range-to-one mapping. It is accepted from both normal
					// and "#!" lines. A plain mapping is only taken from a non-comment line, so a
					// commented-out mapping stays ignored.
					if (line[0]=='&')
					{
						ParseRangeToOneMappingLine(fileName, versification, line);
					}
					else if (!commentLine)
						ParseMappingLine(fileName, versification, line);
				}
				// A line with a leading dash is an excluded verse
				else if (line[0] == excludedSymbol)
					ParseExcludedVerseLine(fileName, versification, line);
				// A line with a leading asterisk is a verse segment
				else if (line[0] == segmentSymbol)
				{
					// The comment symbol was already split off, so this rejects a segment line
					// that still contains '#'.
					if (line.IndexOf(Versification.Table.commentSymbol) != -1)
						throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));

					ParseVerseSegmentsLine(fileName, versification, line);
				}
				// A comment symbol in the middle a line is a complete comment, so ignore it
				// (note that lines starting with a comment symbol are commented out mappings)
				else if (commentLine && char.IsPunctuation(line[0]))
					return;
				// Anything else is a chapter verse line
				else
					ParseChapterVerseLine(fileName, versification, line);
			}

			/// <summary>
			/// Parses the chapter verse line.
			/// </summary>
			private static void ParseChapterVerseLine(string fileName, Versification versification, string line)
			{
				string[] pieces = line.Split(' ');
				int bookNum = Canon.BookIdToNumber(pieces[0]);
				if (bookNum == 0)
					throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));
				// Books missing before bookNum are padded with a one-chapter, one-verse entry, so
				// bookList stays indexed by book number minus one.
				while (versification.bookList.Count < bookNum)
					versification.bookList.Add(new[] { 1 });
				// Chapters already recorded for this book are copied first, so a later line for
				// the same book can extend or override individual chapters. For example, "GEN
				// 3:24" after "GEN 1:31 2:25" gives chapters {31, 25, 24}.
				List<int> chapters = new List<int>(versification.bookList[bookNum - 1]);
				for (int i = 1; i < pieces.Length; i++)
				{
					string[] details = pieces[i].Split(chapVerseSep);
					int chapter;
					if (!int.TryParse(details[0], out chapter) || chapter <= 0)
						throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));

					int verse;
					if (details.Length != 2 || !int.TryParse(details[1], out verse) || verse < 0)
						throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));

					// Skipped chapters are filled with a verse count of 1. For example, "PSA 3:8"
					// on an empty book gives {1, 1, 8}.
					if (chapters.Count < chapter)
					{
						for (int j = chapters.Count; j < chapter; j++)
						{
							chapters.Add(1);
						}
					}
					chapters[chapter - 1] = verse;
				}
				versification.bookList[bookNum - 1] = chapters.ToArray();
			}

			/// <summary>
			/// Parses the excluded verse line.
			/// </summary>
			/// <param name="fileName">Name of the file being parsed.</param>
			/// <param name="scrVers">The versification whose excluded verses are being set.</param>
			/// <param name="line">The line being parsed.</param>
			private static void ParseExcludedVerseLine(string fileName, Versification scrVers, string line)
			{
				line = line.Trim();
				// Eight characters is the shortest well-formed line, for example "-GEN 1:1".
				if (line.Length < 8 || line[0] != excludedSymbol || !line.Contains(chapVerseSep) || !line.Contains(' '))
					throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));

				string[] parts = line.Split(' ');
				try
				{
					string bookName;
					int chapter;
					int verse;
					GetVerseReference(parts, out bookName, out chapter, out verse);
					VerseRef vRef = new VerseRef(bookName, chapter.ToString(), verse.ToString(), new ScrVers(scrVers));
					// Excluded verses are keyed by the BBBCCCVVV integer. A second entry for the
					// same verse is a duplicate error, not a silent no-op.
					if (!scrVers.excludedVerses.Contains(vRef.BBBCCCVVV))
						scrVers.excludedVerses.Add(vRef.BBBCCCVVV);
					else
						throw new InvalidOperationException("Duplicate verse key");
				}
				catch (Exception e)
				{
					// The duplicate case is told apart from parse failures by its exception type
					// and message. All other failures are reported as invalid syntax.
					string msg = (e is InvalidOperationException && e.Message.Equals("Duplicate verse key")) ?
						errDuplicateExcluded : errInvalid;
					throw new InvalidVersificationLineException(string.Format(msg, line, fileName));
				}
			}

			/// <summary>
			/// Parses the verse segments line.
			/// </summary>
			/// <param name="fileName">Name of the file being parsed.</param>
			/// <param name="scrVers">The versification whose verse segments are being set.</param>
			/// <param name="line">The line being parsed.</param>
			/// <remarks>The segment line format has been extended to allow 'hidden' verse segments.
			/// The line '*GEN 2:5 a,-,c' indicates that Gen 2:5 has 3 segments a and c are visible (and addressable),
			/// but the second segment (-) is hidden.  Hidden segments are appended to the segment that immediately
			/// precedes it.  In this case, the contents of Gen 2:5c would be the contents of Gen 2:5b, if there were
			/// a 'b' segment.  This allows verse bridges that begin with hidden segments to be represented in
			/// versifications which don't support hidden verses.
			/// </remarks>
			private static void ParseVerseSegmentsLine(string fileName, Versification scrVers, string line)
			{
				line = line.Trim();
				if (line.Length < 8 || line[0] != segmentSymbol ||
					!line.Contains(chapVerseSep) ||
					!line.Contains(' ') || !line.Contains(segmentSep))
				{
					throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));
				}

				// Remove spaces between chapter:verse and end of verse point
				int index = line.IndexOf(chapVerseSep);
				// Spaces after the first ':' are removed, so "*GEN 2:5 a, b" splits into just the
				// book token and "2:5a,b". Any segment text glued to the verse number is then
				// dropped by the comma split below.
				line = RemoveSpaces(line, index);

				string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					int commaIndex = parts[1].IndexOf(segmentSep);
					if (commaIndex == -1)
						throw new ArgumentException();

					// Everything after the first comma is the segment list, and the verse
					// reference keeps only what comes before it. In "2:5,a,-,c" the segments are
					// {"a", "", "c"}.
					string segmentList = parts[1].Substring(commaIndex + 1);
					parts[1] = parts[1].Substring(0, commaIndex);
					string bookName;
					int chapter;
					int verse;
					GetVerseReference(parts, out bookName, out chapter, out verse);
					List<string> segments = new List<string>();
					foreach (string segment in segmentList.Split(segmentSep))
						segments.Add(segment.Equals(unspecifiedSegSymbol.ToString()) ? string.Empty : segment);
					// A list made only of the unspecified symbol, such as "*GEN 1:1,-", defines no
					// segments and is rejected.
					if (segments.Count == 1 && string.IsNullOrEmpty(segments[0]))
						throw new ArgumentException("No verse segments defined");
					var vref = new VerseRef(bookName, chapter.ToString(), verse.ToString(), new ScrVers(scrVers));
					// While a custom file is merged over its base, a segment line replaces the
					// inherited entry. Otherwise Dictionary.Add throws, and the catch below
					// reports that as a duplicate segment.
					if (mergeMode && scrVers.verseSegments.ContainsKey(vref.BBBCCCVVV))
						scrVers.verseSegments[vref.BBBCCCVVV] = segments.ToArray();
					else
						scrVers.verseSegments.Add(vref.BBBCCCVVV, segments.ToArray());
				}
				catch (Exception e)
				{
					// This relies on the framework's English message text for a duplicate
					// dictionary key.
					string msg = e.Message.Equals("An item with the same key has already been added.")
						? errDuplicateSegment : errInvalid;
					throw new InvalidVersificationLineException(string.Format(msg, line, fileName));
				}

			}

			/// <summary>
			/// Removes the spaces after the given index.
			/// </summary>
			/// <param name="line">The line.</param>
			/// <param name="index">The index.</param>
			/// <returns>a line with spaces after the given index removed</returns>
			private static string RemoveSpaces(string line, int index)
			{
				// The index must leave at least one character before it, because the book token
				// precedes the ':'.
				if (index < 1)
					throw new ArgumentException("Invalid index " + index);

				if (string.IsNullOrEmpty(line) || line.Length < 2)
					throw new ArgumentException("Invalid line");

				StringBuilder sb = new StringBuilder();
				sb.Append(line.Substring(0, index));
				string restOfLine = line.Substring(index);
				foreach (string part in restOfLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
					sb.Append(part);
				return sb.ToString();
			}

			/// <summary>
			/// Parses the mapping line.
			/// </summary>
			/// <param name="fileName">Name of the file being parsed.</param>
			/// <param name="versification">The versification whose mapping are being set.</param>
			/// <param name="line">The line being parsed.</param>
			private static void ParseMappingLine(string fileName, Versification versification, string line)
			{
				try
				{
					string[] elements = line.Split(mappingSymbol);
					// Only the left side's range end is used. "PSA 51:1-2 = PSA 51:3" maps
					// 51:1→51:3 and 51:2→51:4. The right side advances in step with the left, and
					// any end on the right is ignored.
					string[] versPieces = elements[0].Trim().Split(excludedSymbol);
					string[] standardPieces = elements[1].Trim().Split(excludedSymbol);
					VerseRef vers = new VerseRef(versPieces[0], ScrVers.Unknown);
					// With no end given, the end is 0, so the loop adds exactly one mapping before
					// the break.
					int versEndVerseNum = versPieces.Length == 1 ? 0 : int.Parse(versPieces[1]);
					VerseRef standard = new VerseRef(standardPieces[0], ScrVers.Unknown);
					do
					{
						// need .Clone() because VerseRef is passed by reference and is value equality
						versification.mappings.AddMapping(vers.Clone(), standard.Clone());
						// An end verse lower than the start still records the start mapping once.
						if (vers.VerseNum >= versEndVerseNum)
							break;
						vers.VerseNum++;
						standard.VerseNum++;
					} while (true);
				}
				catch // Whatever fails in exception handler
				{
					throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));
				}
			}

			/// <summary>
			/// Parses the mapping line.
			/// </summary>
			/// <param name="fileName">Name of the file being parsed.</param>
			/// <param name="versification">The versification whose mapping are being set.</param>
			/// <param name="line">The line being parsed.</param>
			private static void ParseRangeToOneMappingLine(string fileName, Versification versification, string line)
			{
				// The leading '&' is dropped before splitting.
				line = line.Substring(1);
				VerseRef[] left, right;
				try
				{
					string[] elements = line.Split(mappingSymbol);
					string[] versPieces = elements[0].Trim().Split(excludedSymbol);
					string[] standardPieces = elements[1].Trim().Split(excludedSymbol);
					left = GetReferences(versPieces);
					right = GetReferences(standardPieces);
				}
				catch (Exception)
				{
					throw new InvalidVersificationLineException(string.Format(errInvalid, line, fileName));
				}
				// At least one side must be a single verse. Many-to-many is rejected, while
				// one-to-many and many-to-one are both allowed.
				if (left.Length != 1 && right.Length != 1)
					throw new InvalidVersificationLineException(string.Format(errInvalidManyToOneMap, line, fileName));

				// Every pair is added in reverse order. On a one-to-many line, the lowest standard
				// verse ends up as the value for the single verse, and the lowest verse wins the
				// reverse lookup.
				versification.mappings.AddMapping(left, right);
			}

			/// <summary>
			/// Parses a reference with single or multiple verses.
			/// </summary>
			/// <param name="versePieces">The verse attribute split by '-'</param>
			/// <returns>a list of verse refrerences</returns>
			private static VerseRef[] GetReferences(string[] versePieces)
			{
				// Only the start reference carries book and chapter. The piece after '-' is a bare
				// verse number on the same chapter.
				if (versePieces.Length == 1)
					return new[] { new VerseRef(versePieces[0], ScrVers.Unknown) };
				VerseRef vers = new VerseRef(versePieces[0], ScrVers.Unknown);
				int versEndVerseNum = int.Parse(versePieces[1]);
				List<VerseRef> versList = new List<VerseRef>();
				do
				{
					versList.Add(vers.Clone());
					if (vers.VerseNum >= versEndVerseNum)
						break;
					vers.VerseNum++;
				} while (true);
				return versList.ToArray();
			}

			private static void GetVerseReference(string[] parts, out string bookName, out int chapter, out int verse)
			{
				// parts[0] still carries its leading '-' or '*', which is dropped here.
				bookName = parts[0].Substring(1);
				if (Canon.BookIdToNumber(bookName) == 0)
					throw new Exception();
				string[] chapterVerse = parts[1].Split(':');
				chapter = int.Parse(chapterVerse[0]);
				verse = int.Parse(chapterVerse[1]);
			}

			private static Versification CreateCustomVersification(Versification versification,
				string scrTextName)
			{
				// Custom names have the form "<base>-<project>". Get splits on the first '-' to
				// get them back.
				string customVersName = versification.name + Table.customVersificationSeparator + scrTextName;

				Versification custom;
				// This lookup is not locked here. It is only reached from Get, which holds the
				// versifications lock.
				if (versifications.TryGetValue(customVersName, out custom))
				{
					if (custom != null)
						return custom;
				}

				string scrTextVers = GetCustomVersificationFilePath(scrTextName);
				// A project without custom.vrs just uses the base versification, and no custom
				// entry is cached.
				if (string.IsNullOrEmpty(scrTextVers))
					return versification;

				custom = new Versification(versification, customVersName);

				// mergeMode is a static flag read by the segment parser. It must be reset in
				// finally, or later ordinary loads would silently overwrite segments instead of
				// reporting duplicates.
				mergeMode = true;
				try
				{
					ReadVersificationFile(scrTextVers, custom);
				}
				finally
				{
					mergeMode = false;
				}

				versifications.Add(customVersName, custom);

				return custom;
			}

			#endregion

			/// <summary>
			/// Report the string version of a versification code, or String.Empty if the code is invalid.
			/// </summary>
			/// <param name="versCode">The versification code as defined by ScrVersType.</param>
			/// <returns>The belong versification code, or String.Empty if the code is not in range.</returns>
			internal static string GetVersificationStr(int versCode)
			{
				if (!Enum.IsDefined(typeof(ScrVersType), versCode))
					return string.Empty;
				return Enum.GetName(typeof(ScrVersType), versCode);
			}

			/// <summary>
			/// Returns an existing static versification for the given name if found,
			/// otherwise creates a new versification for the given name.
			/// 
			/// Versification names that contain a custom versification separator ('-') are
			/// treated as a 'custom versification'.  That is, a special versification that is
			/// based upon a standard versification but modified to have project specific
			/// customizations to make the text 'fit'.  See the custom versification dialog
			/// for more info.
			/// 
			/// Note that no error checking is performed on the custom versification, which may
			/// cause problems if the custom versification contains bad values.
			/// </summary>
			internal static Versification Get(string versName)
			{
				if (string.IsNullOrEmpty(versName))
					return null;
				// Only the first '-' separates base from project, so a project name may itself
				// contain '-'.
				var strs = versName.Split(new[] { Table.customVersificationSeparator }, 2);
				if (strs.Length > 1)
					versName = strs[0];

				Versification versInfo;
				lock (versifications)
				{
					versifications.TryGetValue(versName, out versInfo);

					if (versInfo != null)
					{
						return strs.Length != 1 ? Table.CreateCustomVersification(versInfo, strs[1]) : versInfo;
					}

					// Clears any cached null entry before a fresh load under the same name.
					versifications.Remove(versName);
					versInfo = new Versification(versName);
					string fileName = versInfo.PathName;
					// if this is a customization
					if (!File.Exists(fileName))
						fileName = Path.Combine(ScrTextCollection.SettingsDirectory ?? "", versificationFiles[4]);
					if (File.Exists(fileName))
						Table.ReadVersificationFile(fileName, versInfo);

					versifications.Add(versName, versInfo);
					return strs.Length != 1 ? Table.CreateCustomVersification(versInfo, strs[1]) : versInfo;
				}
			}

			internal static int GetVersificationCode(string versName)
			{
				if (!Enum.IsDefined(typeof(ScrVersType), versName))
					return 0;
				return (int) Enum.Parse(typeof (ScrVersType), versName);
			}

			internal static string GetFileName(string scrVersName)
			{
				int vers = GetVersificationCode(scrVersName);
				// GetVersificationCode returns 0 for unknown names, never -1. So an unknown name
				// reaches index 0, the empty entry, and PathName becomes empty.
				if (vers == -1)
					return string.Empty;
				return versificationFiles[vers];
			}

			internal static string GetCustomVersificationFilePath(string scrTextName)
			{
				if (!ScrTextCollection.IsPresent(scrTextName))
					return "";
				ScrText scr = ScrTextCollection.Get(scrTextName);
				string scrTextVers = Path.Combine(scr.Directory, customVersFilename);
				if (!File.Exists(scrTextVers))
					return "";
				return scrTextVers;
			}
		}

		#region Member data

		// these correspond to versification files that are shipped with Synozo
		internal enum ScrVersType { Unknown, Original, Septuagint, Vulgate, English, RussianProtestant, RussianOrthodox, Other,
			/// <summary>
			/// Enum order must match versificationFiles. Each value's integer is used as the index
			/// into that list.
			/// </summary>
			Other2, Other3, Other4, Other5, Other6, Other7, Other8, Other9, Other10, Other11, Other12, Other13, Other14,
			Other15, Other16, Other17, Other18, Other19, Other20, Other21, Other22, Other23, Other24 };

		private readonly bool isCustomized;
		private readonly string name;
		private readonly List<int[]> bookList;
		private readonly VerseMappings mappings;
		private readonly HashSet<int> excludedVerses;
		private readonly Dictionary<int, string[]> verseSegments;
		private string description;

		#endregion

		#region Private members

		private Versification(string versName)
		{
			name = versName;
			isCustomized = false;
			Code = Table.GetVersificationCode(versName);
			bookList = new List<int[]>();
			mappings = new VerseMappings();
			excludedVerses = new HashSet<int>();
			verseSegments = new Dictionary<int, string[]>();
		}

		/// <summary>
		/// bookList copies the list but shares its int[] chapter arrays with the base. Parsing
		/// always replaces a book's array rather than editing it in place, so the base is not
		/// changed. The segment dictionary copy likewise shares the arrays but replaces them on
		/// write.
		/// </summary>
		private Versification(Versification orig, string newName)
		{
			name = newName;
			isCustomized = true;
			Code = orig.Code;
			description = orig.description;
			bookList = new List<int[]>(orig.bookList);
			mappings = new VerseMappings(orig.mappings);
			excludedVerses = new HashSet<int>(orig.excludedVerses);
			verseSegments = new Dictionary<int, string[]>(orig.verseSegments);
		}

		/// <summary>
		/// Cleans out overridable data back to empty.  Used to re-read in after
		/// a change on disk.
		/// </summary>
		private void ReInitialize()
		{
			bookList.Clear();
			mappings.Clear();
			excludedVerses.Clear();
			verseSegments.Clear();
		}
		#endregion

		#region Internal Properties

		internal string Name { get { return name; } }

		internal Versification BaseVersification
		{
			get
			{
				if (!IsCustomized)
					return (null);
				// Custom names always contain the separator, so IndexOf is never -1 here.
				string baseName = Name.Substring(0, Name.IndexOf(Table.customVersificationSeparator));
				return (Table.Get(baseName));
			}
		}

		/// <summary>
		/// Gets the file path.
		/// </summary>
		/// <value>The file path.</value>
		internal string PathName
		{
			get
			{
				string fileName = FileName;
				if (string.IsNullOrEmpty(fileName))
					return string.Empty;
				return Path.Combine(ScrTextCollection.SettingsDirectory ?? "", fileName);
			}
		}

		/// <summary>
		/// Gets the name of the versification file (w/o path).
		/// </summary>
		/// <value>The name of the file.</value>
		internal string FileName
		{
			get
			{
				return Table.GetFileName(name);
			}
		}

		internal bool IsPresent
		{
			get
			{
				if (isCustomized)
				{
					// A customization counts as present only while both its base file and the
					// project's custom.vrs exist.
					if (!BaseVersification.IsPresent)
						return (false);
					string r = Name.Substring(Name.IndexOf(Table.customVersificationSeparator) + 1);
					return (!String.IsNullOrEmpty(Table.GetCustomVersificationFilePath(r)));
				}
				if (!Enum.IsDefined(typeof (ScrVersType), Code))
					return false;
				return File.Exists(PathName);
			}
		}

		internal bool IsCustomized
		{
			get { return isCustomized; }
		}

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		internal int Code { get; private set; }

		internal bool HasVerseSegments
		{
			get
			{
				return verseSegments != null && verseSegments.Count > 0;
			}
		}

		internal bool HasExcludedVerses
		{
			get
			{
				return excludedVerses.Count > 0;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Returns the last book number in this versification
		/// </summary>
		/// <returns></returns>
		internal int LastBook()
		{
			return bookList == null ? 0 : bookList.Count;
		}

		/// <summary>
		/// Returns the last chapter number in the book with the specified number
		/// in this versification.
		/// </summary>
		internal int LastChapter(int bookNum)
		{
			if (!Canon.IsCanonical(bookNum))
				return NonCanonicalLastChapterOrVerse;
			// Books past the loaded list are treated as one chapter of one verse, not as errors.
			if (bookNum > bookList.Count)
				return 1;
			int[] chapters = bookList[bookNum - 1];
			return chapters.Length;
		}

		/// <summary>
		/// Returns the last verse number for the specified chapter in the specified
		/// book in this versification.
		/// </summary>
		internal int LastVerse(int bookNum, int chapterNum)
		{
			if (!Canon.IsCanonical(bookNum))
				return NonCanonicalLastChapterOrVerse;

			if (bookNum > bookList.Count)
				return 1;

			int[] chapters = bookList[bookNum - 1];
			if (chapterNum > chapters.Length || chapterNum < 1)
				return 1;

			return chapters[chapterNum - 1];
		}

		/// <summary>
		/// Determines whether verse with the specified verse reference
		/// has been marked as excluded from this versification.
		/// </summary>
		internal bool IsExcluded(int bbbcccvvv)
		{
			return excludedVerses.Contains(bbbcccvvv);
		}

		/// <summary>
		/// Gets the verse segments for the verse with the specified verse reference, if any.
		/// </summary>
		/// <returns>A representation of the verse segments, or null if the verse has none on record.</returns>
		internal string[] VerseSegments(VerseRef verseRef)
		{
			string[] segments;
			if (verseSegments.TryGetValue(verseRef.BBBCCCVVV, out segments))
				return segments;
			return null;
		}

		/// <summary>
		/// Changes the versification, taking into consideration ranges.
		/// This should not be used when attempting to change the versification of a
		/// single VerseRef, as it will treat any '-' or ',' as a range symbol.
		/// </summary>
		/// <param name="vref"></param>
		internal void ChangeVersificationWithRanges(VerseRef vref)
		{
			VerseRef vrefClone = vref.Clone();

			// Split verse by range characters
			string[] vs = Regex.Split(vref.Verse, "([,\\-])");

			// Change versification for first verse
			vref.Verse = vs[0];
			ChangeVersification(vref);

			// Reassemble verse string, changing the versification of
			// each verse in the string to this versification
			for (int i = 2; i < vs.Length; i += 2)
			{
				// Each later verse is converted from a fresh clone of the original reference, not
				// from the already-converted vref.
				VerseRef vrefClone2 = vrefClone.Clone();
				vrefClone2.Verse = vs[i];
				ChangeVersification(vrefClone2);
				vref.Verse = vref.Verse + vs[i - 1] + vrefClone2.Verse;
			}
		}

		/// <summary>
		/// Change the versification of this VerseRef object from whatever
		/// its current state is to the versification of this Versification
		/// object's versification. Warning - This will not work well if this
		/// VerseRef represents more than one verse.
		/// </summary>
		internal void ChangeVersification(VerseRef vref)
		{
			// ignore null values
			if (vref == null)
				return;

			// Set Unknown versifications to this versification
			if (vref.Versification == ScrVers.Unknown || (vref.Versification.VersInfo == this))
			{
				vref.Versification = new ScrVers(this);
				return;
			}

			Versification vrefVersification = vref.Versification.VersInfo;
			VerseRef lhs = vref.Clone();
			// Clearing the versification makes lhs compare equal to mapping keys, which are
			// created with ScrVers.Unknown.
			lhs.Versification = ScrVers.Unknown;
			VerseRef vrefVersStandard =
				vrefVersification.mappings != null
					? (vrefVersification.mappings.GetStandard(lhs) ?? lhs) : lhs;
			// Both lookups use the source reference numbers. They agree when neither versification
			// maps it, or both map it to the same standard verse. In that case the reference is
			// only retagged if it exists here.
			VerseRef vrefStandard = mappings != null ? (mappings.GetStandard(lhs) ?? lhs) : lhs;

			// Does this VerseRef already represent a verse in this versification?
			if (vrefVersStandard.Equals(vrefStandard) && BookChapterVerseExists(vref))
			{
				vref.Versification = new ScrVers(this);
				return;
			}

			// Otherwise, transliterate the VerseRef to this versification
			VerseRef newValue = mappings != null ? (mappings.GetVers(vrefVersStandard) ?? vrefVersStandard) : vrefVersStandard;
			// Only copy newValue if it actually changed something
			if (!lhs.Equals(newValue))
				newValue.CopyTo(vref);
			// Update versification info to the new valid versification
			vref.Versification = new ScrVers(this);
		}

		/// <summary>
		/// Performs a check against this versification to see if the book, chapter,
		/// and verse number all exist. Does not test against versification exclusions.
		/// </summary>
		/// <param name="vRef">The reference that needs to be validated.</param>
		private bool BookChapterVerseExists(VerseRef vRef)
		{
			if ((vRef.BookNum <= LastBook()) && (vRef.ChapterNum <= LastChapter(vRef.BookNum)) &&
				(vRef.VerseNum <= LastVerse(vRef.BookNum, vRef.ChapterNum)))
			{
				return true;
			}
			return false;
		}

		internal void WriteToStream(StringWriter stream)
		{
			stream.WriteLine("# List of books, chapters, verses");
			stream.WriteLine("# One line per book.");
			stream.WriteLine("# One entry for each chapter.");
			stream.WriteLine("# Verse number is the maximum verse number for that chapter.");

			for (int i = 0; i < bookList.Count; i++)
			{
				int[] chapters = bookList[i];
				stream.Write(Canon.BookNumberToId(i + 1));
				for (int j = 0; j < chapters.Length; j++)
					stream.Write(" " + (j + 1) + ":" + chapters[j]);
				stream.WriteLine();
			}

			stream.WriteLine("#");
			stream.WriteLine("# Mappings from this versification to standard versification");

			Dictionary<VerseRef, VerseRef> mappingRanges = mappings.GetMappingRanges();
			foreach (KeyValuePair<VerseRef, VerseRef> kvp in mappingRanges)
				stream.WriteLine(kvp.Key + " = " + kvp.Value);

			stream.WriteLine("#");
			stream.WriteLine("# Excluded verses");

			// Excluded verses and segments are written as "#!" lines, which ProcessVersLine reads
			// back as extension lines.
			foreach (int verse in excludedVerses)
				stream.WriteLine("#! -" + new VerseRef(verse));

			stream.WriteLine("#");
			stream.WriteLine("# Verse segment information");

			foreach (KeyValuePair<int, string[]> entry in verseSegments)
			{
				stream.Write("#! *" + new VerseRef(entry.Key));
				foreach (string value in entry.Value)
					stream.Write("," + (value.Length == 0 ? "-" : value));
				stream.WriteLine();
			}
		}

		/// <summary>
		/// To the string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// The description is cached after the first call and is not reset by ReInitialize or
			// ForceReload.
			if (description != null)
				return description;
			description = FileName;
			if (IsPresent && !string.IsNullOrEmpty(PathName))
			{
				TextReader reader = new StreamReader(PathName);
				try
				{
					for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
					{
						// The description is taken from the first line of the form '#
						// versification "Name"', matched without regard to case. If no such line
						// exists, the file name is used, or failing that the versification name.
						Regex r = new Regex("#[ ]*versification[ ]*\"(.*)\\\"", RegexOptions.IgnoreCase);
						Match m = r.Match(line);
						if (m.Success)
						{
							description = m.Groups[1].Value;
							break;
						}
					}
				}
				finally
				{
					if (reader != null)
						reader.Dispose();
				}
			}
			if (string.IsNullOrEmpty(description))
				description = Name;
			if (isCustomized)
				description = description + " (" + Localizer.Str("Customized") + ")";
			return description;
		}

		#endregion

		#region Nested VerseMappings class
		/// <summary>
		/// Represents the mappings between verses in this versification and the standard
		/// versification of English
		/// </summary>
		private sealed class VerseMappings
		{
			private readonly Dictionary<VerseRef, VerseRef> versToStandard;
			private readonly Dictionary<VerseRef, VerseRef> standardToVers;

			public VerseMappings()
			{
				versToStandard = new Dictionary<VerseRef, VerseRef>(100);
				standardToVers = new Dictionary<VerseRef, VerseRef>(100);
			}

			public VerseMappings(VerseMappings origMapping)
			{
				versToStandard = new Dictionary<VerseRef, VerseRef>(origMapping.versToStandard);
				standardToVers = new Dictionary<VerseRef, VerseRef>(origMapping.standardToVers);
			}

			public int VersCount { get { return versToStandard.Count; } }

			public void AddMapping(VerseRef vers, VerseRef standard)
			{
				// Each side must be one verse, not a range or list. Ranges are expanded by the
				// parsers before reaching here.
				if (vers.AllVerses().Count() != 1 || standard.AllVerses().Count() != 1)
					throw new ArgumentException("Mappings must resolve into a single reference on both sides.");

				// A later mapping for the same key overwrites the earlier one in each direction
				// independently. So many-to-one data leaves the reverse dictionary holding only
				// the last pair added.
				versToStandard[vers] = standard;
				standardToVers[standard] = vers;
			}

			public void AddMapping(VerseRef[] vers, VerseRef[] standard)
			{
				for (int i = vers.Length - 1; i >= 0; i--)
				{
					for (int j = standard.Length - 1; j >= 0; j--)
					{
						AddMapping(vers[i], standard[j]);
					}
				}
			}

			public VerseRef GetVers(VerseRef standard)
			{
				VerseRef vers;
				standardToVers.TryGetValue(standard, out vers);
				return vers;
			}

			public VerseRef GetStandard(VerseRef vers)
			{
				VerseRef standard;
				versToStandard.TryGetValue(vers, out standard);
				return standard;
			}

			public Dictionary<VerseRef, VerseRef> GetMappingRanges()
			{
				// The entries are sorted so that consecutive verses are visited in order and can
				// be joined into ranges.
				var clone = new SortedDictionary<VerseRef, VerseRef>(versToStandard);
				// The reverse entries are merged back in, so pairs that survive only in
				// standardToVers are still written out. A conflicting pair overwrites the forward
				// one for the same key.
				foreach (KeyValuePair<VerseRef, VerseRef> kvp in standardToVers)
					clone[kvp.Value] = kvp.Key;
				Dictionary<VerseRef, VerseRef> ranges = new Dictionary<VerseRef, VerseRef>();
				while (clone.Count > 0)
				{
					KeyValuePair<VerseRef, VerseRef> firstKvp = clone.First();
					VerseRef key2 = firstKvp.Key.Clone();
					VerseRef value2 = firstKvp.Value.Clone();
					int key;
					int value;
					VerseRef check;
					do
					{
						clone.Remove(key2);
						key = key2.VerseNum;
						value = value2.VerseNum;
						key2.VerseNum++;
						value2.VerseNum++;
					} while (clone.TryGetValue(key2, out check) && check.Equals(value2));
					var key3 = firstKvp.Key.Clone();
					var value3 = firstKvp.Value.Clone();
					if (key3.VerseNum != key)
					{
						key3.Verse = key3.VerseNum + "-" + key;
						value3.Verse = value3.VerseNum + "-" + value;
					}
					ranges.Add(key3, value3);
				}
				return ranges;
			}

			public void Clear()
			{
				versToStandard.Clear();
				standardToVers.Clear();
			}
		}
		#endregion
	}
}
