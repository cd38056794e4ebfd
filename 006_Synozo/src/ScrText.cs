using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using Ionic.Zip;
using Microsoft.VisualBasic.FileIO;
using Utilities;
using Utilities.Progress;
using NetLoc;
using Synozo.AutoCorrect;
using Synozo.BiblicalTerms;
using Synozo.Languages;
using Synozo.LexicalClient;
using Palaso.WritingSystems;

namespace Synozo
{
	/// <summary>
	/// A ScrText object encapsulates a Scripture Text.
	/// </summary>
	public partial class ScrText : IGetText, IPutText, IDisposable
	{
		#region SynozoSettingsName enum

		public enum ParamName
		{
			AssociatedLexicalProject,
			BaseTranslation,
			BiblicalTermsListSetting,
			BookSourceForMarkerR,
			BookSourceForMarkerXt,
			BookSequenceSeparator,
			BooksPresent,
			CallerSequence,
			ChapterMarker,
			ChapterRangeSeparator,
			ChapterNumberSeparator,
			ChapterVerseSeparator,
			ContinueAt,
			ContinueInnerQuotes,
			ContinueQuotes,
			Copyright,
			CreatedWithPTW6,
			CrossReferenceSettingsHaveBeenReviewed,
			DateArchived,
			DefaultFont,
			DefaultFontSize,
			Directory,
			Editable,
			Encoding,
			EthnologueCode,
			FileNameBookNameForm,
			FileNameChapterNumberForm,
			FileNameForm,
			FileNamePostPart,
			FileNamePrePart,
			FullName,
			GuessTranslationsDestinationText,
			Guid,
			InitialImportBooksDirectory,
			InnerInnerQuotes,
			InterlinearModelText,
			InnerQuotes,
			Language,
			LanguageIsoCode,
			LastBackedUp,
			Mapin,
			Mapout,
			MinSynozoVersion,
			Name,
			P6TermsImported,
			Quotes,
			RangeIndicator,
			ReferenceExtraMaterial,
			ReferenceFinalPunctuation,
			ResourceText,
			RunFromCD,
			SBCategories,
			SBCurrentMergedBookString,
			SBIgnoreInQuotedText,
			SBIncludeCrossReferences,
			SBIncludeFootnotes,
			SBNotesTextName,
			SBMergedTextName,
			SBPlaceNotesAtEndOfQuotedText,
			SBSideBarsTextName,
			SegmentOrder,
			SequenceIndicator,
			StyleSheet,
			StylesheetModificationDate,
			TextEntryFontSizeAdjustment,
			TextHasChanged,
			TMSId,
			TranslationInfo,
			VerboseQuotes,
			VerseMarker,
			Versification,
			Vertical,
			WordSuffixes,
			WordPrefixes,
			Zipped,
		}

		#endregion

		#region Member Variables

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<ParameterChangedEventArgs> ParamChanged;

		private bool suspendNotifications;
		private ITextLock suspendedTextLock;

		private FigureAccessHelper figureAccess;

		private List<string> prefixes;
		private List<string> suffixes;
		private bool nbspWarned;

		protected ScrLanguage languageEngine;
		private LexicalApp lexicalApplication;

		protected ScrStylesheet scrDefaultStylesheet;
		protected ScrStylesheet scrFrontBackStylesheet;

		private CCTable mapin;
		private byte[] mapinSource;
		private CCTable mapout;
		private byte[] mapoutSource;

		private readonly ScrParser parser;

		private TECKitWrapper tecKitWrapper;
		private static readonly Regex chapterSplitRegex =
			new Regex(@"\\c\s+", RegexOptions.Compiled);
		private static readonly Regex chapterNumberRegex =
			new Regex(@"^\s*\d+(?=\s|\\|$)", RegexOptions.Compiled);
		private ZipFile zipFile;
		private MRUCache<int, byte[]> bookDataCache;
		private ScrVers versification;
		private TranslationInformation translationInfo;
		private AutoCorrectAdapter autoCorrect;

		private readonly Dictionary<string, string> parametersDictionary = new Dictionary<string, string>();
		private readonly object syncHandle = new object();

		#endregion

		#region Construction and loading

		public ScrText()
		{
			parser = new ScrParser(this);
		}

		public ScrText(string name)
			: this(name, false)
		{
		}

		public ScrText(string name, bool ignoreLoadErrors)
			: this()
		{
			BasicLoad(name, ignoreLoadErrors);
			if (ignoreLoadErrors)
			{
				try
				{
					ExtendedLoad(name);
				}
				catch (Exception)
				{
					// load errors are ignored on request
				}
			}
			else
			{
				ExtendedLoad(name);
			}
		}

		/// <summary>
		/// Resolves a bare name to "&lt;SettingsDirectory&gt;\&lt;name&gt;.ssf". For example, "ABC"
		/// becomes "...\ABC.ssf". When errors are ignored and the file is missing, loading goes on
		/// with an empty settings set, and Name falls back to the file name.
		/// </summary>
		private void BasicLoad(string name, bool ignoreLoadErrors)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Name cannot be empty");

			string path = name;
			if (Path.GetExtension(path) == "")
				path += ".ssf";
			if (Path.GetDirectoryName(path) == "")
				path = Path.Combine(SettingsDirectory, path);

			if (File.Exists(path) || !ignoreLoadErrors)
				ReadSsfFile(path);

			if (Name == "")
				Name = Path.GetFileNameWithoutExtension(path);

			// Resource texts can only be opened when registration allows access to resources. This
			// is checked before any book data is touched.
			if (IsResourceText)
			{
				if (!ScrTextCollection.RegistrationOK || !RegistrationInfo.AllowAccessToResources())
					throw new SynozoNotRegisteredException();
			}

			if (DefaultStylesheetName == "")
				DefaultStylesheetName = "usfm.sty";

			// The chapter and verse markers are always forced to "c" and "v", whatever the file
			// says.
			SetParameterValue(ParamName.ChapterMarker, "c");
			SetParameterValue(ParamName.VerseMarker, "v");
		}

		public virtual void Load(string name)
		{
			BasicLoad(name, false);
			ExtendedLoad(name);
		}

		private void ExtendedLoad(string name)
		{
			LoadEncoding();
			LoadMapin();
			LoadMapout();
		}

		/// <summary>
		/// The table is rebuilt only when the bytes of mapout.cct differ from those last loaded.
		/// Re-setting the parameter with an unchanged file keeps the existing table. A missing file
		/// clears the table, and writing then skips mapping.
		/// </summary>
		private void LoadMapout()
		{
			string path = Path.Combine(Directory, "mapout.cct");
			if (File.Exists(path))
			{
				byte[] source = File.ReadAllBytes(path);
				if (mapout != null && SourceMatched(source, mapoutSource))
					return;
				mapout = new CCTable(path);
				mapoutSource = source;
			}
			else
			{
				mapout = null;
			}
		}

		private void LoadMapin()
		{
			string path = Path.Combine(Directory, "mapin.cct");
			if (File.Exists(path))
			{
				byte[] source = File.ReadAllBytes(path);
				if (mapin != null && SourceMatched(source, mapinSource))
					return;
				mapin = new CCTable(path);
				mapinSource = source;
			}
			else
			{
				mapin = null;
			}
		}

		/// <summary>
		/// Byte-for-byte equality. A null on either side counts as different, so the first load
		/// always builds the table.
		/// </summary>
		private bool SourceMatched(byte[] source, byte[] oldSource)
		{
			if (source == null || oldSource == null)
				return false;
			if (source.Length != oldSource.Length)
				return false;
			for (int i = 0; i < source.Length; i++)
			{
				if (source[i] != oldSource[i])
					return false;
			}
			return true;
		}

		private void LoadEncoding()
		{
			tecKitWrapper = new TECKitWrapper(Encoding, SettingsDirectory);
		}

		#endregion

		#region Properties

		/// <summary>
		/// A program can associate additional parameter names with their values through
		/// this property.
		/// </summary>
		public Dictionary<string, string> ParametersDictionary
		{
			get
			{
				return parametersDictionary;
			}
		}

		public TECKitWrapper Encoder
		{
			get
			{
				if (tecKitWrapper == null)
					LoadEncoding();
				return tecKitWrapper;
			}
		}

		public bool HasMapIn
		{
			get { return mapin != null; }
		}

		public bool HasMapOut
		{
			get { return mapout != null; }
		}

		public string ChapterVerseSeparator
		{
			get { return ReferenceSettings.ChapterVerseSeparator; }
		}

		#endregion

		/// <summary>
		/// Save the current state to the SSF file.
		/// </summary>
		public void Save(string path)
		{
			// For backwards compatibility, before writing we need to write the obselete
			// param values into the dictionary

			// DefaultFont
			SetParameterValue(ParamName.DefaultFont, DefaultFont);
			// DefaultFontSize
			SetParameterValue(ParamName.DefaultFontSize, DefaultFontSize.ToString());
			SaveWithoutTriggerLoadsOfOtherObjects(path);
		}


		/// <summary>
		/// Save the current state to the SSF file.
		/// </summary>
		public virtual void SaveWithoutTriggerLoadsOfOtherObjects(string path)
		{
			if (path == null)
				path = SSFPath;
			string backupFile = CreateBackupFile(path);

			// BooksPresent is recomputed from the files on disk before writing, so the saved value
			// matches the actual book files.
			SetBooksPresent();

			// bug fix: it turns out that XmlTextWriter writes TWO newline
			// characters, not one.
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.OmitXmlDeclaration = true;
			settings.NewLineChars = "\r\n";

			// For a valid derived translation, Versification is left out of the file, because the
			// getter takes it from the base translation.
			bool derivedTranslation = TranslationInfo.IsValidDerivedTranslation;

			using (FlushingStream backingStream = new FlushingStream(path))
				using (XmlWriter scrWriter = XmlWriter.Create(backingStream, settings))
				{
					scrWriter.WriteStartElement("ScriptureText");

					// Keys are written in dictionary order as plain elements. ReadSsfFile maps
					// each element back to a key by name, so the order carries no meaning.
					foreach (KeyValuePair<string, string> kvp in parametersDictionary)
					{
						// Don't save the versification for managed translations.
						if (derivedTranslation && kvp.Key == ParamName.Versification.ToString())
							continue;

						scrWriter.WriteElementString(kvp.Key, kvp.Value);
					}

					scrWriter.WriteStartElement("Naming");
					scrWriter.WriteAttributeString("PrePart", TrimIfAllWhiteSpace(FileNamePrePart));
					scrWriter.WriteAttributeString("PostPart", TrimIfAllWhiteSpace(FileNamePostPart));
					scrWriter.WriteAttributeString("BookNameForm", TrimIfAllWhiteSpace(FileNameForm));
					scrWriter.WriteAttributeString("ChapterNumberForm", TrimIfAllWhiteSpace(FileNameChapterNumberForm));
					scrWriter.WriteEndElement();
					// end of element Naming

					scrWriter.WriteEndElement(); // end of element ScriptureText
					scrWriter.Flush();
				}

			// The written file is reloaded as XML to verify it. If it cannot be parsed, the new
			// file is replaced with the backup and FileWriteException is raised, so the previous
			// settings survive.
			try
			{
				// .NET gotcha: If you use an XmlDocument, and if the text contains no
				// non-ASCII characters, then unless there is an XML declaration,
				// it will re-encode it using the system code page, not UTF-8.  So
				// we suppress the XML declaration.
				XmlDocument document = new XmlDocument();
				document.Load(path);
			}
			catch (Exception e)
			{
				// restore the SSF file
				ErrorUtils.IgnoreErrors(() => File.Delete(path));
				ErrorUtils.IgnoreErrors(() => File.Move(backupFile, path));
				throw new FileWriteException(path, e);
			}
		}

		/// <summary>
		/// Save the current state to the SSF file at default location.
		/// </summary>
		public void Save()
		{
			Save(null);
		}

		public virtual void Reload()
		{
			string name = Name;
			// When a project named "<name>7" exists in SLTTexts, the reload uses that name
			// instead.
			if (ScrTextCollection.SLTTexts.Contains(name.ToLowerInvariant() + "7"))
				name += "7";
			scrDefaultStylesheet = null;
			scrFrontBackStylesheet = null;
			versification = null;
			translationInfo = null;
			Load(name);
			languageEngine = null;
			// The settings file is saved right away when the book files on disk no longer match
			// BooksPresent.
			if (SetBooksPresent())
				Save();
		}

		public void ReloadStylesheet()
		{
			scrDefaultStylesheet = null;
			scrFrontBackStylesheet = null;
		}

		public ScrStylesheet DefaultStylesheet
		{
			get
			{
				// A custom.sty in the project folder is layered on the global stylesheet. The
				// result is cached until ReloadStylesheet or Reload.
				if (scrDefaultStylesheet == null)
				{
					string globalFile = Path.Combine(SettingsDirectory, DefaultStylesheetName);
					string customFile = Path.Combine(Directory, "custom.sty");
					if (File.Exists(customFile))
					{
						scrDefaultStylesheet = new ScrStylesheet(globalFile, customFile);
					}
					else
					{
						scrDefaultStylesheet = new ScrStylesheet(globalFile);
					}
				}
				return scrDefaultStylesheet;
			}
		}

		public ScrStylesheet ScrStylesheet(int bookNum)
		{
			// Only non-canonical books use frtbak.sty when it exists. Without it, they share the
			// default stylesheet object.
			if (Canon.IsCanonical(bookNum))
				return DefaultStylesheet;

			// Book is FRT or BAK; :if "frtbak.sty" is available, then that is the
			// stylesheet used for FRT and BAK books; otherwise, the default one is used.
			if (scrFrontBackStylesheet == null)
			{
				string customFile = Path.Combine(Directory, "frtbak.sty");
				if (File.Exists(customFile))
				{
					scrFrontBackStylesheet = new ScrStylesheet(customFile);
				}
				else
				{
					scrFrontBackStylesheet = DefaultStylesheet;
				}
			}
			return scrFrontBackStylesheet;
		}

		/// <summary>
		/// This reads an SSF file and loads the information from it using
		/// an XmlReader.
		/// </summary>
		/// <param name="path">A string giving a file name. (Presumably of an SSF file.)</param>
		private void ReadSsfFile(string path)
		{
			// Settings from any earlier load are discarded, so a key missing from the file reads
			// as "" afterwards.
			parametersDictionary.Clear();
			string lastRead = string.Empty;

			using (FileStream reader =
				new FileStream(path, System.IO.FileMode.Open, FileAccess.Read))
					{
						XmlReader svr = XmlReader.Create(reader);
						while (svr.Read())
						{
							if (svr.NodeType == XmlNodeType.Element)
							{
								// Container elements reset lastRead, so their own text is not
								// stored under the previous key.
								if (svr.Name == "ScriptureText" || svr.Name == "File")
								{
									lastRead = string.Empty;
								}
								else if (svr.Name == "Naming")
								{
									ProcessNamingElement(svr);
								}
								else if (svr.Name == "ChapterSequenceSeparator")
								{
									// for backwards compatabilty
									lastRead = ParamName.ChapterRangeSeparator.ToString();
								}
								else
								{
									lastRead = svr.Name;
								}
							}
							else if (svr.NodeType == XmlNodeType.Text)
							{
								if (lastRead == ParamName.EthnologueCode.ToString())
								{
									// avoid conversion to a kind of string
									LanguageID = LanguageId.FromEthnologueCode(svr.Value);
								}
								else if (lastRead != string.Empty) // don't overwrite the value
								{
									SetParameterValue(lastRead, svr.Value);
								}
							}
						}
					}

			string style_path = GetParameterValue(ParamName.StyleSheet);
			// A StyleSheet value containing a directory is reduced to its file name. The file is
			// re-saved at once unless the text is zipped, since zipped texts are not written back.
			if (System.IO.Path.GetFileName(style_path) != style_path)
			{
				// if this code is running, then an older, obsolete SSF parameter of the form
				//
				//    StyleSheet    c:\path\to\usfm.sty
				//
				// has been found. Convert the parameter to the new, current standard form of
				//
				//    StyleSheet    usfm.sty
				//
				DefaultStylesheetName = System.IO.Path.GetFileName(style_path);
				if (!IsZipped)
					SaveWithoutTriggerLoadsOfOtherObjects(path);
			}

		}

		/// <summary>
		/// Helper function to ReadSffFile, to process the "Naming" element.
		/// </summary>
		/// <param name="svr"></param>
		private void ProcessNamingElement(XmlReader svr)
		{
			if (!svr.HasAttributes)
				return;

			while (svr.MoveToNextAttribute())
			{
				if (svr.Name == "PrePart")
				{
					FileNamePrePart = TrimIfAllWhiteSpace(svr.Value);
				}
				else if (svr.Name == "PostPart")
				{
					FileNamePostPart = TrimIfAllWhiteSpace(svr.Value);
				}
				else if (svr.Name == "BookNameForm")
				{
					FileNameForm = TrimIfAllWhiteSpace(svr.Value);
				}
				else if (svr.Name == "ChapterNumberForm")
				{
					FileNameChapterNumberForm = TrimIfAllWhiteSpace(svr.Value);
				}
				else
				{
					// Any unexpected Naming attribute aborts loading, so a settings file with
					// extra naming fields cannot be opened.
					throw new InvalidDataException("Unknown attribute " + svr.Name);
				}
			}

		}

		private string TrimIfAllWhiteSpace(string value)
		{
			// A value made only of whitespace becomes "". A value with text and surrounding spaces
			// is kept exactly as it is, spaces included.
			if (Regex.IsMatch(value, @"^\s+$"))
				return "";

			return value;
		}

		public string JoinedName
		{
			get
			{
				// With GRK and either HEB or LXX present, GRK is hidden (null), and HEB or LXX is
				// shown joined with GRK.
				if (ScrTextCollection.IsPresent("GRK"))
				{
					if (ScrTextCollection.IsPresent("HEB") || ScrTextCollection.IsPresent("LXX"))
					{
						if (Name == "GRK")
							return null;
						if (Name == "HEB")
							return "HEB/GRK";
						if (Name == "LXX")
							return "LXX/GRK";
					}
				}
				return Name;
			}
		}

		public string JoinedFullName
		{
			get
			{
				if (ScrTextCollection.IsPresent("GRK"))
				{
					if (ScrTextCollection.IsPresent("HEB") || ScrTextCollection.IsPresent("LXX"))
					{
						if (Name == "GRK")
							return null;
						if (Name == "HEB")
							return FullName + "/" + ScrTextCollection.Get("GRK").FullName;
						if (Name == "LXX")
							return FullName + "/" + ScrTextCollection.Get("GRK").FullName;
					}
				}
				return FullName;
			}
		}

		public string JoinedNameAndFullName
		{
			get
			{
				if (JoinedName == null)
					return null;
				return JoinedName + " - " + JoinedFullName;
			}
		}

		public string JoinedLanguage
		{
			get
			{
				if (ScrTextCollection.IsPresent("GRK"))
				{
					if (ScrTextCollection.IsPresent("HEB") || ScrTextCollection.IsPresent("LXX"))
					{
						if (Name == "GRK")
							return null;
						if (Name == "HEB")
							return Language + "/" + ScrTextCollection.Get("GRK").Language;
						if (Name == "LXX")
							return Language + "/" + ScrTextCollection.Get("GRK").Language;
					}
				}
				return Language;
			}
		}

		public ScrText GetJoinedText(string book)
		{
			if (Name == "HEB" || Name == "LXX")
			{
				if (Canon.IsBookNT(book) && ScrTextCollection.IsPresent("GRK"))
					return ScrTextCollection.Get("GRK");
			}
			// Books in neither testament come from LXX when HEB has none and LXX has text for
			// them.
			if (Name == "HEB" && !Canon.IsBookNT(book) && !Canon.IsBookOT(book) && ScrTextCollection.IsPresent("LXX"))
			{
				ScrText lxx = ScrTextCollection.Get("LXX");
				if (lxx.BookPresent(Canon.BookIdToNumber(book)))
					return lxx;
			}
			return this;
		}

		public BookSet JoinedBooksPresentSet
		{
			get
			{
				BookSet books = new BookSet(BooksPresentSet);
				if (Name == "HEB" && ScrTextCollection.IsPresent("GRK"))
				{
					foreach (int num in ScrTextCollection.Get("GRK").BooksPresentSet.SelectedBookNumbers)
						books.Add(num);
				}
				if (Name == "HEB" && ScrTextCollection.IsPresent("LXX"))
				{
					foreach (int num in ScrTextCollection.Get("LXX").BooksPresentSet.SelectedBookNumbers)
						books.Add(num);
				}
				if (Name == "LXX" && ScrTextCollection.IsPresent("GRK"))
				{
					foreach (int num in ScrTextCollection.Get("GRK").BooksPresentSet.SelectedBookNumbers)
						books.Add(num);
				}
				return books;
			}
		}

		public ScriptureReferenceSettings ReferenceSettings
		{
			get { return new ScriptureReferenceSettings(this); }
		}

		/// <summary>
		/// Returns the full path of the default .sty file.
		/// </summary>
		public string DefaultSTYPath
		{
			get { return Path.Combine(SettingsDirectory, DefaultStylesheetName); }
		}

		/// <summary>
		/// Returns a string of the form "<Name> -  <FullName>",
		/// for instance: ETR -  Etroari
		/// </summary>
		public string AnnotatedName
		{
			get { return Name + " -  " + FullName; }
		}

		/// <summary>
		/// The full path of the LDS file whose name is given by Language
		/// </summary>
		public string LDSPath
		{
			get { return Path.Combine(SettingsDirectory, Language + ".lds"); }
		}

		/// <summary>
		/// (Read-only). The full path of the SSF file for this ScrText.
		/// </summary>
		public string SSFPath
		{
			get { return Path.Combine(SettingsDirectory, Name + ".ssf"); }
		}

		/// <summary>
		/// (Read-only). The full path of the Settings directory for this ScrText.
		/// </summary>
		public string SettingsDirectory
		{
			get { return ScrTextCollection.SettingsDirectory; }
		}

		/// <summary>
		/// Get a setting for this Scripture text's settings (.SSF) file.
		/// </summary>
		public string GetParameterValue(ParamName parmName)
		{
			return GetParameterValue(paramStringValue[parmName]);
		}

		/// <summary>
		/// Get a setting for this Scripture text's settings (.SSF) file.
		/// </summary>
		public string GetParameterValue(string parmName)
		{
			string parmValue;
			if (!parametersDictionary.TryGetValue(parmName, out parmValue))
				return string.Empty;
			return parmValue;
		}

		/// <summary>
		/// Maps each ParamName to its own identifier text. That text is the element name used in
		/// the .ssf file, so renaming an enum member changes the stored key.
		/// </summary>
		private static readonly Dictionary<ParamName, string> paramStringValue =
			new Dictionary<ParamName, string>();

		static ScrText()
		{
			foreach (FieldInfo fi in typeof(ParamName).GetFields())
			{
				if (fi.IsLiteral && fi.IsStatic) // only add the constants
					paramStringValue.Add(EnumUtils.ParseString<ParamName>(fi.Name), fi.Name);
			}
		}

		/// <summary>
		/// Set a setting for this scripture text's SSF file.
		/// </summary>
		public void SetParameterValue(ParamName paramName, string parmValue)
		{
			// The old value is captured before writing so that ParamChanged can report both the
			// old and the new value. A key that was never set reports null.
			string oldParamValue;
			parametersDictionary.TryGetValue(paramStringValue[paramName], out oldParamValue);
			SetParameterValue(paramName.ToString(), parmValue);
			switch (paramName)
			{
				// Changing the encoding or a mapping parameter reloads the related converter
				// immediately, so later reads and writes use it.
				case ParamName.Encoding:
					LoadEncoding();
					break;

				case ParamName.Mapin:
					LoadMapin();
					break;

				case ParamName.Mapout:
					LoadMapout();
					break;
			}
			if (ParamChanged != null)
				ParamChanged(this, new ParameterChangedEventArgs(paramName, oldParamValue, parmValue));
		}

		/// <summary>
		/// This overload writes the dictionary only, with no converter reload and no ParamChanged
		/// event.
		/// </summary>
		public void SetParameterValue(string parmName, string parmValue)
		{
			parametersDictionary[parmName] = parmValue;
		}

		/// <summary>
		/// Short Name of the Scripture Text. Example: "PTSA"
		/// </summary>
		public string Name
		{
			get { return GetParameterValue(ParamName.Name); }
			set { SetParameterValue(ParamName.Name, value); }
		}

		/// <summary>
		/// Gets or sets the language ID that is culturally associated with the Scripture text.
		/// </summary>
		public LanguageId LanguageID
		{
			get
			{
				string id = GetParameterValue(ParamName.LanguageIsoCode);
				if (!string.IsNullOrEmpty(id))
					return new LanguageId(id);

				// Without a stored ISO code, the code is found by matching the language name
				// against the standard ISO 639 names and is then cached in the settings. The match
				// ignores case and any suffix starting at "(" or " uni". For example, "Greek
				// (Koine)" and "Greek Unicode" both match "greek".
				string language = LanguageNameWithoutExtra(Language);
				var result = StandardTags.ValidIso639LanguageCodes.FirstOrDefault(t =>
					LanguageNameWithoutExtra(t.Name).Equals(language, StringComparison.OrdinalIgnoreCase));

				if (result != null)
				{
					var langId = new LanguageId(result.Code, "", "", "");
					SetParameterValue(ParamName.LanguageIsoCode, langId.ToString());
					return langId;
				}

				return new LanguageId(null);
			}
			set
			{
				SetParameterValue(ParamName.LanguageIsoCode, value == null ? null : value.ToString());
				SetParameterValue(ParamName.EthnologueCode, value == null ? null : value.Id);
			}
		}

		private string LanguageNameWithoutExtra(string fullName)
		{
			fullName = fullName.ToLowerInvariant();
			int firstExtra = fullName.IndexOf('(');
			if (firstExtra == -1)
				firstExtra = fullName.IndexOf(" uni", StringComparison.Ordinal);
			if (firstExtra == -1)
				firstExtra = fullName.IndexOf(" unicode", StringComparison.Ordinal);
			if (firstExtra != -1)
				return fullName.Substring(0, firstExtra).Trim();
			return fullName;
		}

		/// <summary>
		/// The name of the directory containing this ScrText's settings.
		/// Example: "C:\My Synozo Projects\PTSA"
		/// </summary>
		public string Directory
		{
			// An empty setting, or a directory whose parent folder does not exist, falls back to
			// "<SettingsDirectory>\<Name>". A trailing backslash is removed first, so FileInfo
			// sees the folder itself.
			get
			{
				string dir = GetParameterValue(ParamName.Directory);
				if (dir == "")
					return Path.Combine(SettingsDirectory, Name);

				if (dir.EndsWith("\\"))
					dir = dir.Substring(0, dir.Length - 1);

				FileInfo dirInfo = new FileInfo(dir);
				if (!dirInfo.Directory.Exists)
					dir = Path.Combine(SettingsDirectory, Name);

				return dir;
			}
			set
			{
				SetParameterValue(ParamName.Directory, value);
			}
		}

		public string BooksPresent
		{
			get
			{
				string present = GetParameterValue(ParamName.BooksPresent);
				// Pads the string with "0" up to Canon.LastBook characters, so indexing any valid
				// book number stays in range. A stored "11" still reports every later book as
				// absent.
				for (; present.Length < Canon.LastBook; ) // workaround for bug(?) in taking a part of a string past the end.
					present += "0";
				return present;
			}
			set
			{
				// Listeners are told only about a real change.
				if (value != BooksPresent)
				{
					SetParameterValue(ParamName.BooksPresent, value);
					ScrTextCollection.OnScrTextBooksPresentChanged(Name);
				}
			}
		}

		public BookSet BooksPresentSet
		{
			get { return new BookSet(BooksPresent); }
			set { BooksPresent = value.Books; }
		}

		public BookSet BooksPresentForVerseControl
		{
			get
			{
				return (TranslationInfo.Type == ProjectType.ConsultantNotes ||
					TranslationInfo.Type == ProjectType.GlobalConsultantNotes) ?
					BookSet.AllBooks : JoinedBooksPresentSet;
			}
		}

		/// <summary>
		/// The encoding of Scripture stored in the script file.
		/// </summary>
		public string Encoding
		{
			get { return GetParameterValue(ParamName.Encoding); }
			set { SetParameterValue(ParamName.Encoding, value); }
		}

		/// <summary>
		/// Gets the default size (em or pt) for this Scripture text's font.
		/// </summary>
		public int DefaultFontSize
		{
			// Size comes from the language file's General.size, rounded to the nearest integer:
			// 10.5 gives 11 and 10.4 gives 10. When the value is missing or unreadable, the size
			// is 12. Reading this property also stores the value in the settings.
			get
			{

				int size = 12;
				// First, see if there is an entry in the LDS file.
				LoadLanguage();
				string ldsSizeStr = languageEngine.GetParameterValue("General.size");
				float ldsSize;
				if (float.TryParse(ldsSizeStr, out ldsSize))
					size = (int)(ldsSize + 0.5);

				// write it back for backward compatibility.
				SetParameterValue(ParamName.DefaultFontSize, size.ToString());

				return size;
			}
		}

		public string DefaultFont
		{
			get
			{
				// First, see if there is an entry in the LDS file.
				LoadLanguage();
				return languageEngine.GetParameterValue("General.font");
			}
		}

		/// <summary>
		/// Minimum version of Synozo needed to read this Scripture text
		/// </summary>
		public Version MinSynozoDataVersion
		{
			get
			{
				string ptVer = GetParameterValue(ParamName.MinSynozoVersion);
				if (!string.IsNullOrEmpty(ptVer))
					return new Version(ptVer);
				return new Version();
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				SetParameterValue(ParamName.MinSynozoVersion, value.ToString());
			}
		}

		/// <summary>
		/// Read the FontFeatures string from the LDS file.
		/// </summary>
		public string DefaultFontFeatureSettings
		{
			get
			{
				LoadLanguage();
				return languageEngine.GetParameterValue("General.fontFeatureSettings");
			}
		}

		public bool Editable
		{
			get
			{
				// Zipped texts are never editable, whatever the Editable setting says.
				if (!IsEditableText)
					return false;
				return !IsZipped;
			}

			set
			{
				// A zipped text cannot be set to editable or read-only, because its books cannot
				// be written.
				if (IsZipped)
					throw new SafetyCheckException("Text is zipped and cannot be made editable");
				SetParameterValue(ParamName.Editable, value ? "T" : "F");
			}
		}

		public string FileNameForm
		{
			get { return GetParameterValue(ParamName.FileNameBookNameForm); }
			set { SetParameterValue(ParamName.FileNameBookNameForm, value); }
		}

		public string FileNamePostPart
		{
			get { return GetParameterValue(ParamName.FileNamePostPart); }
			set { SetParameterValue(ParamName.FileNamePostPart, value); }
		}

		public string FileNamePrePart
		{
			get { return GetParameterValue(ParamName.FileNamePrePart); }
			set { SetParameterValue(ParamName.FileNamePrePart, value); }
		}

		public string FileNameChapterNumberForm
		{
			get { return GetParameterValue(ParamName.FileNameChapterNumberForm); }
			set { SetParameterValue(ParamName.FileNameChapterNumberForm, value); }
		}

		/// <summary>
		/// Short Name of the language. Example: "English"
		/// </summary>
		public string FullName
		{
			get { return GetParameterValue(ParamName.FullName); }
			set { SetParameterValue(ParamName.FullName, value); }
		}

		public bool IsByChapter
		{
			// Any non-empty chapter number form means one file per chapter.
			get { return FileNameChapterNumberForm.Length > 0; }
		}

		/// <summary>
		/// Is this text be treated as a "resource text" - for example, that can't be
		/// edited/exported/translated, that is associated with a label that explains
		/// briefly where it came from, and so forth? When this is true, the object is
		/// handled especially by the application. IsResourceText is treated
		/// as false when the object is first created by the ScrTextCollection class.
		/// </summary>
		public bool IsResourceText
		{
			get
			{
				string rtStr = GetParameterValue(ParamName.ResourceText);
				return rtStr != null && rtStr == "T";
			}
		}

		public string DefaultHtmlLang
		{
			get
			{
				LoadLanguage();
				return languageEngine.HtmlLang;
			}
		}

		/// <summary>
		/// Gets whether the Scripture text's font is laid out right-to-left.
		/// </summary>
		public bool RightToLeft
		{
			get
			{
				LoadLanguage();
				return languageEngine.RightToLeft;
			}
		}

		public bool Vertical
		{
			get
			{
				return GetParameterValue(ParamName.Vertical) == "T";
			}
		}

		public bool IsEditableText
		{
			get
			{
				string edString = GetParameterValue(ParamName.Editable);
				return edString != null && edString == "T";
			}
		}

		/// <summary>
		/// True if this is a zipped (formerly resource) text.
		/// </summary>
		public bool IsZipped
		{
			get
			{
				string zipped = GetParameterValue(ParamName.Zipped);
				return zipped != null && zipped == "T";
			}
		}

		/// <summary>
		/// The default stylesheet file name. (normal usfm.sty)
		/// </summary>
		public string DefaultStylesheetName
		{
			get
			{
				string scrStyleSheet = GetParameterValue(ParamName.StyleSheet);
				return Path.GetFileName(scrStyleSheet);
			}
			// The stylesheet read under the old name is dropped, so the new one is read when next needed.
			set { SetParameterValue(ParamName.StyleSheet, value); ReloadStylesheet(); }
		}

		/// <summary>
		/// Gets the versification scheme.
		/// </summary>
		public ScrVers Versification
		{
			// A project with a base translation, other than itself, always uses the base project's
			// versification. It never uses its own setting or cache.
			get
			{
				if (TranslationInfo.BaseTranslationExists &&
					TranslationInfo.BaseProjectName != Name)
				{
					return TranslationInfo.BaseScrText.Versification;
				}

				// The cached value is kept until the setter resets it to Unknown. A missing or
				// non-numeric setting becomes English.
				if (versification != ScrVers.Unknown)
					return versification;

				string vers = GetParameterValue(ParamName.Versification);
				int verNum;
				if (vers == "" || !int.TryParse(vers, out verNum))
					return versification = ScrVers.English;

				return versification = new ScrVers(verNum, Name);
			}
			set
			{
				versification = ScrVers.Unknown;
				SetParameterValue(ParamName.Versification, value.Code.ToString());
			}
		}

		/// <summary>
		/// GUID that identifies a Scripture text. When an SSF file for a Scripture text
		/// passes from one owner to another, they must also pass a GUID that will serve
		/// to ensure that nobody mistakenly uses a similarly-named text in a project that
		/// does not have the same domain.
		/// </summary>
		public string Guid
		{
			get
			{
				return GetParameterValue(ParamName.Guid);
			}
			set
			{
				// Each derived text records this project's GUID. Those texts are re-saved with the
				// new value before this project's own setting changes.
				foreach (string name in DerivedTexts)
				{
					ScrText text = ScrTextCollection.Get(name);
					text.TranslationInfo = new TranslationInformation(text.TranslationInfo, value);
					text.Save();
				}
				SetParameterValue(ParamName.Guid, value);
			}
		}

		/// <summary>
		/// The guid of this project from the project management server.
		/// </summary>
		public string TMSId
		{
			get
			{
				return GetParameterValue(ParamName.TMSId);
			}
			set
			{
				SetParameterValue(ParamName.TMSId, value);
			}
		}

		/// <summary>
		/// The date and time that this project was archived
		/// </summary>
		public string DateArchived
		{
			get
			{
				return GetParameterValue(ParamName.DateArchived);
			}
			set
			{
				SetParameterValue(ParamName.DateArchived, value);
			}
		}

		/// <summary>
		/// The language in which this text is written.
		/// </summary>
		public virtual string Language
		{
			get { return GetParameterValue(ParamName.Language); }
			set { SetParameterValue(ParamName.Language, value); languageEngine = null; LoadLanguage(); }
		}

		/// <summary>
		/// An integer offset to the text entry font size
		/// </summary>
		public int TextEntryFontSizeAdjustment
		{
			get
			{
				int val;
				int.TryParse(GetParameterValue(ParamName.TextEntryFontSizeAdjustment), out val);
				return val;
			}
			set
			{
				SetParameterValue(ParamName.TextEntryFontSizeAdjustment, value.ToString());
			}
		}

		/// <summary>
		/// True if the user imported terms from a P6 project with this P7 project.
		/// </summary>
		public bool P6TermsImported
		{
			get
			{
				return GetParameterValue(ParamName.P6TermsImported) == "T";
			}
			set
			{
				SetParameterValue(ParamName.P6TermsImported, (value ? "T" : "F"));
			}
		}

		/// <summary>
		/// Biblical terms to use with this Scripture text.
		/// If this value is null, then the default project settings will be used.
		/// </summary>
		public BiblicalTermsInfo BiblicalTermsSettings
		{
			get { return new BiblicalTermsInfo(GetParameterValue(ParamName.BiblicalTermsListSetting)); }
			set { SetParameterValue(ParamName.BiblicalTermsListSetting, value == null ? "": value.ParameterString); }
		}

		/// <summary>
		/// Gets the current setting for the lexical project associated with this
		/// Scripture text.
		/// </summary>
		public AssociatedLexicalProject AssociatedLexicalProject
		{
			get
			{
				return new AssociatedLexicalProject(
					GetParameterValue(ParamName.AssociatedLexicalProject));
			}
			set
			{
				if (lexicalApplication != null)
					lexicalApplication.Dispose();
				lexicalApplication = null;
				SetParameterValue(ParamName.AssociatedLexicalProject,
					value == null ? "" : value.ToString());
			}
		}

		public TranslationInformation TranslationInfo
		{
			get
			{
				if (translationInfo == null)
					translationInfo = new TranslationInformation(this);

				return translationInfo;
			}
			set
			{
				SetParameterValue(ParamName.TranslationInfo,
					value != null ? value.ToString() : string.Empty);
				translationInfo = null;
			}
		}

		/// <summary>
		/// Is this project a Study Bible?
		/// A study bible IS NOT resource text.
		/// </summary>
		/// <returns></returns>
		public bool IsStudyBible
		{
			get { return TranslationInfo.Type == ProjectType.StudyBible; }
		}

		public bool IsProjectShared
		{
			get
			{
				return ProjectUsers.Get(Name).Data != null;
			}
		}

		/// <summary>
		/// Deletes a project by removing the .SSF file, its folder, and the references to it in
		/// the registry.
		/// </summary>
		/// <returns>true for success, false for failure</returns>
		public bool DeleteProject()
		{
			Trace.TraceInformation("DeleteProject {0}", Name);

			if (IsResourceText)
				return DeleteResourceText();

			// Deletes the settings file before the folder, then drops the project from the
			// collection.
			FileUtilities.SHDeleteFile(SSFPath);
			DeleteDirectory();
			ScrTextCollection.Remove(this);
			return true;
		}

		private void DeleteDirectory()
		{
			try
			{
				if (Platform.IsWindows)
				{
					FileSystem.DeleteDirectory(Directory, UIOption.OnlyErrorDialogs,
						RecycleOption.SendToRecycleBin, UICancelOption.DoNothing);
				}
				else
				{
					System.IO.Directory.Delete(Directory, true);
				}
			}
			catch (DirectoryNotFoundException)
			{
				/* doesn't exist */
			}
		}

		/// <summary>
		/// Deletes a resource by removing the zip file as well as the SSF file and references to
		/// it.
		/// </summary>
		/// <returns></returns>
		private bool DeleteResourceText()
		{
			// clean up our zipFile if available at all
			if (zipFile != null)
				zipFile.Dispose();

			string ssfPath = SSFPath;
			if (File.Exists(ssfPath))
				File.Delete(ssfPath);

			ScrTextCollection.Remove(this);

			string zipPath = Path.Combine(Directory, Name + ".zip");
			if (File.Exists(zipPath))
			{
				// Now that zipped files are no longer read-only,
				// any zip file that exists might not be read-only, which
				// will cause DeleteDirectory() to fail.
				FileUtilities.MakeFileWritable(zipPath);
				File.Delete(zipPath);
			}
			DeleteDirectory();
			return true;
		}

		/// <summary>
		/// Deletes files associated with books, updates BooksPresent
		/// </summary>
		public bool DeleteBooks(BookSet books)
		{
			Trace.TraceInformation("DeleteBooks {0} {1}", Name, books);

			// lock all the books
			WriteLock writeLock = null;
			ProgressUtils.InvokeOnUIThread(() =>
				writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(Name)));
			if (writeLock == null)
				throw new InvalidOperationException("Unable to lock project");

			bool success = true;
			BookSet newBooks = BooksPresentSet;
			foreach (int num in books.SelectedBookNumbers)
			{
				// Stops at the first book that cannot be deleted. Books already deleted stay
				// deleted, but BooksPresent is not updated and not saved in that case.
				if (!DeleteOneBook(num))
				{
					success = false;
					break;
				}
				newBooks.Remove(num);
			}
			if (success)
			{
				BooksPresent = newBooks.Books;
				Save();
				ProgressUtils.InvokeOnUIThread(() => writeLock.NotifyChange());
			}
			writeLock.Release();

			return success;
		}

		/// <summary>
		/// Deletes all the files associated with a book (without
		/// updating the project's BooksPresent)
		/// </summary>
		private bool DeleteOneBook(int bookNum)
		{
			VerseRef startingVerseRef = new VerseRef(Canon.BookNumberToId(bookNum) + " 1:1");
			startingVerseRef.Versification = Versification;

			// Lock the book
			ITextLock lck = ObtainLock(startingVerseRef.Book, null);
			if (lck == null)
				return false;

			// Both a lock on the book and administrator rights are required. Either failure stops
			// the whole DeleteBooks loop.
			try
			{
				if (!ProjectUser.AmAdministrator(this, true))
					return false;

				string pathname = FileName(startingVerseRef.BookNum);
				return FileUtilities.SHDeleteFile(pathname);
			}
			finally
			{
				lck.Release();
			}
		}

		/// <summary>
		/// Loads the language engine once. An empty Language becomes "English". A language that
		/// fails to load is replaced by English after a message box, and the setting is changed to
		/// English as well.
		/// </summary>
		private void LoadLanguage()
		{
			if (languageEngine != null)
				return;

			//Ensure the .Language parameter is set to some non-empty value
			//to avoid an cascade of exceptions when LoadLanguage is called.
			if (Language == string.Empty)
				SetParameterValue(ParamName.Language, "English");

			try
			{
				languageEngine = ScrTextCollection.GetLanguage(Language);
			}
			catch (Exception)
			{
				MessageBox.Show(
					string.Format(Localizer.Str("{0}: Could not load language {1}. Switching to English."), Name,
						Language), Localizer.Str("Synozo"));
				// Since something bad happened, just pull one out of our... well.. hat
				languageEngine = ScrTextCollection.GetLanguage("English");
				SetParameterValue(ParamName.Language, "English");
			}
		}

		/// <summary>
		/// Returns a CharacterCategorizer for this project.  The CharacterCategorizer
		/// is owned by this project which and may be changed if the project
		/// changes and may not be persisted.
		/// </summary>
		public CharacterCategorizer CharacterCategorizer
		{
			get
			{
				LoadLanguage();
				return languageEngine.CharacterCategorizer;
			}
		}

		public ScrTag GetScrTag(string marker, int bookNum)
		{
			return ScrStylesheet(bookNum).GetTag(marker);
		}

		/// <summary>
		/// Skips leading whitespace, then returns the run of characters up to the next whitespace
		/// or backslash. At the end of the text it returns "".
		/// </summary>
		private string GetCVNumber(string text, int offset)
		{
			while (offset < text.Length && char.IsWhiteSpace(text[offset]))
				++offset;

			int start = offset;
			while (offset < text.Length && !char.IsWhiteSpace(text[offset]) && text[offset] != '\\')
				++offset;
			return text.Substring(start, offset-start);
		}

		public string GetVerseText(VerseRef vref)
		{
			if (!BooksPresentSet.IsSelected(vref.BookNum))
				return "";
			return parser.GetVerseText(vref);
		}

		public bool PersistChanges()
		{
			// Succeeds only when a lock on the project data can be obtained. The lock is released
			// right away, so this tests availability and holds nothing.
			WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectData(Name), "ScrText");
			if (writeLock == null)
				return false;
			writeLock.Release();
			return true;
		}


		/// <summary>
		/// Gets whether this Scripture text is filed one chapter per file.
		/// An FileNameChapterNumberForm setting of "1" means that there is one chapter per
		/// file; "" means that the text is filed one book per file.
		/// </summary>
		public bool FiledByChapter
		{
			get { return FileNameChapterNumberForm != ""; }
		}

		/// <summary>
		/// Gets the language engine for this Scripture text.
		/// </summary>
		public ScrLanguage LanguageEngine
		{
			get
			{
				LoadLanguage();
				return languageEngine;
			}
		}

		/// <summary>
		/// Autocorrect for this project
		/// </summary>
		public AutoCorrectAdapter AutoCorrect
		{
			get { return autoCorrect ?? (autoCorrect = new AutoCorrectAdapter(this)); }
		}

		public ScrParser Parser
		{
			get { return parser; }
		}

		/// <summary>
		/// Returns a checksum that changes whenever book text changes (not PTF or SSF).
		/// </summary>
		public string GetBookCheckSum(int bookNum)
		{
			return StringUtils.FindHashHex(GetText(bookNum), 0);
		}

		/// <summary>
		/// Returns true if the book has the given checksum, false otherwise
		/// </summary>
		public bool IsCheckSumCurrent(int bookNum, string checkSum)
		{
			return GetBookCheckSum(bookNum) == checkSum;
		}

		public string GetText(int bookNum)
		{
			return GetText(new VerseRef(bookNum, 1, 0, Versification), false, true);
		}

		/// <summary>
		/// Reads one book, or one chapter of it, as a string. Returns "" when vref is null, the
		/// book is not in BooksPresent, the file is gone, or the chapter is out of range. The byte
		/// reading and conversion run under syncHandle because the zip file, the book cache and the
		/// converters are shared with PutText and with figure extraction.
		/// </summary>
		public virtual string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			string rawText;
			lock (syncHandle)
			{
				if (vref == null)
					return "";

				if (!BooksPresentSet.IsSelected(vref.BookNum))
					return "";
				// Projects filed by chapter have no single book file. FileName would point at a
				// path that does not hold the book, so reading is refused outright.
				if (FiledByChapter)
					throw new SafetyCheckException("Project is filed by chapter");

				string filename = FileName(vref.BookNum);
				byte[] data;
				// Zipped texts are read through a one-entry MRU cache. Reading the same book again
				// does not extract it from the archive a second time.
				if (IsZipped)
				{
					EnsureZipFileLoaded();
					data = bookDataCache.Get(vref.BookNum);
				}
				else
				{
					if (!File.Exists(filename))
					{
						// FileName doesn't check for external deletion,
						// so make sure BooksPresent is up to date.
						BookSet present = BooksPresentSet;
						present.Remove(vref.BookNum);
						BooksPresentSet = present;
						return "";
					}
					data = File.ReadAllBytes(filename);
				}

				// The mapin table runs on the raw bytes before encoding conversion, which is the
				// reverse of the order PutText uses (convert, then mapout).
				if (doMapIn && mapin != null)
				{
					rawText = tecKitWrapper.Convert(mapin.Run(data));
				}
				else
				{
					rawText = tecKitWrapper.Convert(data);
				}
			}
			// A leading U+FEFF byte-order mark is dropped so that CorrectIdLineIfNecessary sees
			// the text start with \id rather than treat it as missing.
			if (rawText.Length > 0 && rawText[0] == (char)0xFEFF)
				rawText = rawText.Substring(1);

			rawText = CorrectIdLineIfNecessary(vref.Book, rawText);

			string result = rawText;
			try
			{
				// The whole book is split even when the full text is wanted, so that a
				// chapterization error is always reported through OnScrTextChapterizationError. In
				// that case the full text is still returned, but a single-chapter request gets "".
				List<string> chapters = SplitIntoChapters(rawText);
				if (singleChapter)
					result = vref.ChapterNum <= chapters.Count && vref.ChapterNum >= 1 ? chapters[vref.ChapterNum - 1] : "";
			}
			catch (ChapterizationException e)
			{
				ScrTextCollection.OnScrTextChapterizationError(Name, vref.Book, e.Message);
				if (singleChapter)
					return "";
			}
			if (result.Length > 0)
				result = StandardizeCrLfsIfNecessary(result);
			// Filter out unwanted control characters, replacing them by
			// spaces.  This prevents filtering later from turning one
			// word into two words by removing them.
			StringBuilder sb = new StringBuilder(result);
			// Control characters below U+0020, other than tab, LF and CR, become spaces rather
			// than being removed. Removing them would join the words on either side into one.
			for (int i = 0; i < sb.Length; i++)
			{
				if (sb[i] < ' ' && sb[i] != '\t' && sb[i] != '\n' && sb[i] != '\r')
					sb[i] = ' ';
			}
			result = sb.ToString();

			// Allow the use of a tilde (~) as a non-breaking space in editable texts only.
			// In non-editable texts, replace all no-break spaces with spaces.
			if (Editable)
				result = FixNBSP(result);
			else
				result = result.Replace('\u00A0', ' ');

			return result;
		}

		public void CloseZip()
		{
			if (zipFile == null)
				return;

			zipFile.Dispose();
			zipFile = null;
		}

		/// <summary>
		/// The archive "&lt;Directory&gt;\&lt;Name&gt;.zip" is opened on first use and stays open
		/// until CloseZip. The cache created with it holds one book, keyed by book number, and
		/// extracts under the book's file name.
		/// </summary>
		private void EnsureZipFileLoaded()
		{
			if (zipFile == null)
			{
				zipFile = new ZipFile(Path.Combine(Directory, Name + ".zip"));
				bookDataCache = new MRUCache<int, byte[]>(1, bookNum =>
				{
					string path = CreateTextFileName(bookNum, 0);
					return ExtractFileFromZip(path);
				});
			}
		}

		public string GetFigureFilePath(string fileName)
		{
			if (figureAccess == null)
				figureAccess = new FigureAccessHelper(this);

			return figureAccess.MakeSureFigureIsAccessible(fileName);
		}

		/// <summary>
		/// Makes figure files reachable by path. For unzipped texts, that is Directory\figures. For
		/// zipped texts, entries are extracted on demand into a private temp folder, which is
		/// deleted on dispose or finalization.
		/// </summary>
		private sealed class FigureAccessHelper : IDisposable
		{
			private const string figuresFolder = "figures";
			private readonly string tempDirectory;
			private readonly ScrText scrText;
			private readonly HashSet<string> extractedFiles;

			public FigureAccessHelper(ScrText scrText)
			{
				this.scrText = scrText;
				if (scrText.IsZipped)
				{
					extractedFiles = new HashSet<string>();
					tempDirectory = CreateTempDir();
				}
			}

			public string MakeSureFigureIsAccessible(string fileName)
			{
				string path = Path.Combine(figuresFolder, fileName);

				// tempDirectory is set only for zipped texts, so an empty value means the figure
				// is read in place.
				if (string.IsNullOrEmpty(tempDirectory))
					return Path.Combine(scrText.Directory, path);

				string zipFileName = figuresFolder + "/" + fileName;
				if (!extractedFiles.Contains(zipFileName))
				{
					lock (scrText.syncHandle)
					{
						scrText.EnsureZipFileLoaded();

						// An HTML page may link to files elsewhere in the archive, so every entry
						// is extracted. Other files are found by file name alone, in any folder of
						// the archive, and the first match wins.
						if (fileName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) ||
							fileName.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
						{
							// It's possible that in NET language an HTML file might include a
							// link to a file in a different folder.
							ProgressUtils.Execute(Localizer.Str("Extracting figures from resource..."), CancelModes.NotCancelable, ExtractAll);
						}
						else
						{
							ZipEntry entry = scrText.zipFile.Entries.FirstOrDefault(
								e => Path.GetFileName(e.FileName) == Path.GetFileName(zipFileName));

							if (entry != null)
								ExtractEntry(entry);
						}
					}
				}
				return Path.Combine(tempDirectory, path);
			}

			~FigureAccessHelper()
			{
				Dispose();
			}

			public void Dispose()
			{
				if (!string.IsNullOrEmpty(tempDirectory) && System.IO.Directory.Exists(tempDirectory))
					ErrorUtils.IgnoreErrors(() => System.IO.Directory.Delete(tempDirectory, true));
			}

			private void ExtractAll()
			{
				Progress.Mgr.Begin(0, scrText.zipFile.Entries.Count);

				foreach (ZipEntry entry in scrText.zipFile.Entries)
				{
					ExtractEntry(entry);
					Progress.Mgr.Incr(1);
				}
				Progress.Mgr.End();
			}

			private void ExtractEntry(ZipEntry entry)
			{
				if (extractedFiles.Contains(entry.FileName))
					return;

				// Entries under figures keep their archive path. Other .jpg and .htm(l) entries
				// are placed under temp\figures. Either way, the entry is extracted only when its
				// target stays inside that folder.
				if (entry.FileName.StartsWith(figuresFolder, StringComparison.OrdinalIgnoreCase))
				{
					if (!IsInsideFolder(tempDirectory, entry.FileName))
						return;
					entry.Extract(tempDirectory);
					extractedFiles.Add(entry.FileName);
				}
				else if (entry.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
					entry.FileName.EndsWith(".htm", StringComparison.OrdinalIgnoreCase) ||
					entry.FileName.EndsWith(".html", StringComparison.OrdinalIgnoreCase))
				{
					string targetFolder = Path.Combine(tempDirectory, figuresFolder);
					if (!IsInsideFolder(targetFolder, entry.FileName))
						return;
					entry.Extract(targetFolder);
					extractedFiles.Add(entry.FileName);
				}
			}

			/// <summary>
			/// Resolves the entry against the folder and requires the full path to start with the
			/// folder plus a separator. For example, "figures/a.jpg" under C:\T passes, while
			/// "../x" resolves outside C:\T and is refused.
			/// </summary>
			private static bool IsInsideFolder(string baseFolder, string entryName)
			{
				string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
					+ Path.DirectorySeparatorChar;
				string target = Path.GetFullPath(Path.Combine(baseFolder, entryName));
				return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}

			private static string CreateTempDir()
			{
				string path;
				do
				{
					// Random names are drawn until one is free as both a file and a folder name.
					path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				} while (File.Exists(path) || System.IO.Directory.Exists(path));

				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Every line ending becomes CRLF, and a final CRLF is added when missing. For example,
		/// "a\rb\n" becomes "ab\r\n": a lone CR is removed, not converted.
		/// </summary>
		public static string StandardizeCrLfsIfNecessary(string text)
		{
			text = text.Replace("\r", "").Replace("\n", "\r\n");
			if (!text.EndsWith("\r\n"))
				text += "\r\n";
			return text;
		}

		/// <summary>
		/// Lock a book or chapter for write-access.
		/// </summary>
		/// <returns>Returns a null reference if it cannot obtain the lock</returns>
		public ITextLock ObtainLock(string book, string chapter)
		{
			// The scope covers the book, or a single chapter when one is given. Returns null
			// rather than waiting when another writer holds an overlapping scope.
			WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(Name, book, chapter), "ScrText");
			if (writeLock == null)
				return null;
			return new ScrTextLock(writeLock, Name, book, chapter);
		}

		/// <summary>
		/// Writes the text of a book or of one chapter of it.
		/// </summary>
		/// <param name="book">Book identifier, e.g., "MAT", "GEN"</param>
		/// <param name="chapter">An integer string, "1", "2", ..., or null for the whole book</param>
		/// <param name="doMapOut">Whether mapping should be applied to this text.</param>
		/// <param name="usfm"></param>
		/// <param name="textLock">Lock for the text; obtained here if null.</param>
		public virtual void PutText(string book, string chapter, bool doMapOut, string usfm, ITextLock textLock)
		{
			Trace.TraceInformation("PutText {0} {1} {2}", Name, book, chapter ?? "");
			// When notifications are suspended, no lock is obtained here, so the caller must pass
			// one; otherwise the next check throws.
			// A lock obtained here, and one widened to the whole project text, are released when
			// the write is over, whether it succeeded or not.
			ITextLock ownLock = null;
			if (!suspendNotifications && textLock == null)
			{
				ProgressUtils.InvokeOnUIThread(delegate { textLock = ObtainLock(book, chapter); });
				ownLock = textLock;
			}
			List<WriteLock> widenedLocks = new List<WriteLock>();
			try
			{
				PutTextUnderLock(book, chapter, doMapOut, usfm, textLock, widenedLocks);
			}
			finally
			{
				widenedLocks.ForEach(l => l.Release());
				if (ownLock != null)
					ownLock.Release();
			}
		}

		private void PutTextUnderLock(string book, string chapter, bool doMapOut, string usfm, ITextLock textLock,
			List<WriteLock> widenedLocks)
		{
			if (textLock == null)
				throw new InvalidOperationException("Text lock not available");
			// Only a ScrTextLock carries the underlying WriteLock needed for the scope check and
			// the change notifications below.
			if (!(textLock is ScrTextLock))
				throw new ArgumentException("Wrong lock type");

			WriteLock writeLock = ((ScrTextLock)textLock).WriteLock;

			// autonotebooks add a book to an ssf file so we may be running in a different
			// WriteLock environment than the one that is actually going to be affected, so note
			// that fact here.
			bool extendingLock = false;
			lock (syncHandle)
			{
				VerseRef verseRef = new VerseRef(book, chapter ?? "1", "0", Versification);
				BookSet booksPresent = BooksPresentSet;
				// Adding a book that is not yet present changes BooksPresent in the settings file.
				// That needs a lock on the whole project text, not just the book or chapter, so
				// the lock is widened here.
				if (!booksPresent.IsSelected(verseRef.BookNum))
				{
					if (!writeLock.Scope.Contains(WriteScope.ProjectText(Name)))
					{
						writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(Name));
						if (writeLock != null)
							widenedLocks.Add(writeLock);
					}
					if (writeLock == null)
						throw new InvalidOperationException("Unable to lock all books");
					extendingLock = true;
				}

				if (FiledByChapter)
					throw new SafetyCheckException("Project is filed by chapter");

				string filename = Path.Combine(Directory, CreateTextFileName(verseRef.BookNum, 0));
				if (IsZipped || !IsEditableText)
					throw new SafetyCheckException("Read-only text");
				if (IsByChapter)
					throw new SafetyCheckException("Can't save by chapter");
				if (!ProjectUser.CanEdit(this, book, chapter))
					throw new SafetyCheckException("No permission to edit book or chapter (" + Name + " " + book + ":" + chapter + ")");
				// A single chapter other than 1 can only be merged into an existing book file.
				// Chapter 1, or a null chapter meaning the whole book, may create the file.
				if (chapter != null && !File.Exists(filename) && chapter != "1")
					throw new SafetyCheckException("Book must already exist to add chapter " + chapter);
				// Inserting a space between adjacent markers, for example "\wj\" becoming "\wj \",
				// happens before chaptering so that the stored text is already normalized.
				usfm = EnsureMarkersSeparatedBySpaces(usfm);
				string existingText;
				string text;
				try
				{
					if (chapter != null && File.Exists(filename))
					{
						// The existing file is read with mapin only when mapping out will be
						// applied. That way the merged text and the new chapter are in the same
						// character space before mapout runs on the whole book.
						existingText = ReadFile(filename, doMapOut && mapin != null) ;
						ValidateChapterNumber(verseRef, usfm);
						List<string> chapters = SplitIntoChapters(existingText);
						if (verseRef.ChapterNum == 0)
							throw new VerseRefException("ChapterNum can not be zero");

						// Missing chapters in between are padded with "". For example, writing
						// chapter 5 into a 3-chapter book leaves chapter 4 empty, and string.Join
						// then simply omits it.
						while (chapters.Count < verseRef.ChapterNum)
							chapters.Add("");
						// the chapter ends its last line, so that the next chapter's \c starts one
						chapters[verseRef.ChapterNum - 1] = usfm == "" || usfm.EndsWith("\n") ? usfm : usfm + "\r\n";
						text = string.Join("", chapters.ToArray());
					}
					else
					{
						text = usfm;
						// The result is discarded. The call is made only so that a malformed
						// whole-book text throws a ChapterizationException before anything is
						// written.
						SplitIntoChapters(text); // make sure the chapterization is OK
					}
				}
				catch (ChapterizationException ce)
				{
					ce.ScrTextName = Name;
					ce.Book = book;
					throw;
				}
				if (!global::System.IO.Directory.Exists(Directory))
					global::System.IO.Directory.CreateDirectory(Directory);

				text = StandardizeCrLfsIfNecessary(text);
				text = CorrectIdLineIfNecessary(book, text);

				string appliedConvName;
				// appliedConvName is non-null when the text cannot be encoded losslessly. In that
				// case the save is aborted with the round-tripped text, so that nothing lossy
				// reaches disk.
				byte[] bytes = tecKitWrapper.Convert(text, out appliedConvName);
				if (appliedConvName != null)
				{
					string data = Encoder.Convert(bytes);
					throw new EncodingException(appliedConvName + " (" + filename + ")", data);
				}

				if (doMapOut && mapout != null)
					bytes = mapout.Run(bytes);

				// The old file is moved to .BAK before writing. If the write fails, the partial
				// file is deleted and the backup is moved back, leaving the previous content in
				// place.
				string backupFilename = CreateBackupFile(filename);
				try
				{
					using (FlushingStream fs = new FlushingStream(filename))
						fs.Write(bytes, 0, bytes.Length);
				}
				catch (Exception ee)
				{
					// restore the file
					ErrorUtils.IgnoreErrors(() => File.Delete(filename));
					ErrorUtils.IgnoreErrors(() => File.Move(backupFilename, filename));
					throw new FileWriteException(filename, ee);
				}

				// The new book is recorded only after its file has been written successfully, so
				// BooksPresent never lists a book whose write failed.
				if (extendingLock)
				{
					booksPresent.Add(book);
					BooksPresentSet = booksPresent; // will add it to project data.
					Save();
				}
			}

			// While notifications are suspended, only the last lock is kept. ResumeNotifications
			// then raises a single project-wide TextChanged with that lock.
			if (!suspendNotifications)
			{
				NotifyScrTextChanged(new TextChangedEventArgs(Name, book, chapter, textLock));
				// A widened lock notifies for the whole project text, because BooksPresent changed
				// as well as the book.
				if (extendingLock)
					writeLock.NotifyChange(WriteScope.ProjectText(Name));
				else
					writeLock.NotifyChange(WriteScope.ProjectText(Name, book, chapter));
			}
			else
			{
				suspendedTextLock = textLock;
			}
		}

		/// <summary>
		/// Ensures the text begins with "\id BOOK". "" stays "". For example, "\id MAT" becomes
		/// "\id MAT\r\n", and "\id GEN x" in book MAT becomes "\id MAT x". Text with no \id, such
		/// as "\c 1", becomes "\id MAT\r\n\c 1".
		/// </summary>
		private string CorrectIdLineIfNecessary(string book, string text)
		{
			if (text == "")
				return text;

			string idStart = @"\id " + book;
			if (text.Equals(idStart, StringComparison.Ordinal))
				return text + "\r\n";

			// Indexing at idStart.Length is in range here, because the exact-length match was
			// handled just above.
			if (text.StartsWith(idStart, StringComparison.Ordinal) && char.IsWhiteSpace(text[idStart.Length]))
				return text;

			if (text.StartsWith(@"\id", StringComparison.Ordinal))
			{
				text = text.Substring(3).TrimStart();
			}

			// A line break is used when the remaining text starts with a marker, and a space when
			// it starts with the identification text.
			return idStart + (text[0] == '\\' ? "\r\n" : " ") + text;
		}

		public void NotifyScrTextChanged(TextChangedEventArgs textChangedEventArgs)
		{
			if (TextChanged != null)
				TextChanged(this, textChangedEventArgs);
		}

		public string ReadFile(string path, bool doMapIn)
		{
			byte[] data = File.ReadAllBytes(path);
			if (doMapIn && mapin != null)
			{
				return tecKitWrapper.Convert(mapin.Run(data));
			}
			else
			{
				return tecKitWrapper.Convert(data);
			}
		}

		/// <summary>
		/// The new chapter text must contain exactly one \c with the matching number and nothing
		/// before it. The exception is chapter 1, which may have no \c at all and may have the \id
		/// and headings before its \c.
		/// </summary>
		private void ValidateChapterNumber(VerseRef verseRef, string usfm)
		{
			string error = "";
			// Split on "\c" followed by whitespace. "\c 3 ..." gives ["", "3 ..."], so one marker
			// always yields two pieces.
			string[] pieces = chapterSplitRegex.Split(usfm);
			// if there are no chapter markers, then it must be the first chapter
			if (pieces.Length == 1 && verseRef.ChapterNum == 1)
			{
				return;
			}
			if (pieces.Length <= 1)
			{
				error = Localizer.Str("No chapter marker present.");
			}
			else if (pieces.Length > 2)
			{
				error = Localizer.Str("Multiple chapter markers present.");
			}
			else if (verseRef.ChapterNum != 1 && pieces[0] != "")
			{
				error = Localizer.Str("Text present before chapter marker.");
			}
			else if (GetChapterNum(pieces[1]) != verseRef.ChapterNum)
			{
				error = Localizer.Str("Wrong chapter number");
			}
			if (error != "")
				throw new ChapterizationException(Name + " " + verseRef + ": " + error);
		}

		/// <summary>
		/// We always insert the marker and then a space, regardless of whether there was
		/// already a space present. Specifically, we insert a space at the end of any marker
		/// that's followed by behind a "\". i.e. "\wj\" and not "\wj" The former is necessary
		/// for BackTranslation because each CellTableCell should end with a space.
		/// </summary>
		/// <param name="usfm"></param>
		/// <returns></returns>
		private string EnsureMarkersSeparatedBySpaces(string usfm)
		{
			// Inserts a space after a marker that is immediately followed by another backslash.
			// For example, "\nb\p" becomes "\nb \p". Markers already followed by a space are left
			// alone.
			return Regex.Replace(usfm, @"(\\\w+)(?=\\)", "$1 ");
		}

		/// <summary>
		/// If we treated this as a minor error then we wouldn't really
		/// know whether the backup had been made.
		/// </summary>
		private static string CreateBackupFile(string filename)
		{
			string backupFilename = Path.ChangeExtension(filename, ".BAK");
			if (File.Exists(filename))
			{
				if (File.Exists(backupFilename))
				{
					try
					{
						FileUtilities.MakeFileWritable(backupFilename);
						File.Delete(backupFilename);
					}
					catch (Exception e)
					{
						throw new FileWriteException(backupFilename, e);
					}
				}
				try
				{
					File.Move(filename, backupFilename);
				}
				catch (Exception e)
				{
					// re-route the exception
					throw new FileWriteException(backupFilename, e);
				}

				// The backup is made writable so that the next backup can delete it and so that a
				// failed write can move it back.
				FileUtilities.MakeFileWritable(backupFilename);
			}

			return backupFilename;
		}

		/// <summary>
		/// Builds the file name relative to Directory from the naming settings. The number part is:
		/// 1–9 become "01"–"09"; 10–39 are unchanged; 40–99 are shifted by one (40 becomes "41", 66
		/// becomes "67"); 100–109 become "A0"–"A9"; 110–119 become "B0"–"B9"; 120 and up become
		/// "C0" and up. With the default form, PrePart "", PostPart "XYZ.SFM" and book 40, the
		/// result is "41MATXYZ.SFM".
		/// </summary>
		private string CreateTextFileName(int iBook, int iChapter)
		{
			string num;
			if (iBook < 10)
				num = "0" + iBook;
			else if (iBook < 40)
				num = iBook.ToString();
			else if (iBook < 100)
				num = (iBook + 1).ToString();
			else if (iBook < 110)
				num = "A" + (iBook - 100);
			else if (iBook < 120)
				num = "B" + (iBook - 110);
			else
				num = "C" + (iBook - 120);

			string FileName = "";
			// Files of a project filed by chapter live in a subfolder named by the book id, with
			// the chapter number appended after the book part.
			if (IsByChapter)
				FileName = Canon.BookNumberToId(iBook) + @"\";
			FileName = FileName + FileNamePrePart;
			// "MAT" means the id only, "40" or "41" means the number only, and anything else means
			// the number followed by the id.
			if (FileNameForm == "MAT")
			{
				FileName += Canon.BookNumberToId(iBook);
			}
			else if (FileNameForm == "40" || FileNameForm == "41")
			{
				FileName += num;
			}
			else
			{
				FileName += num;
				FileName += Canon.BookNumberToId(iBook);
			}
			if (IsByChapter && FileNameChapterNumberForm == "01")
				FileName += string.Format("{0:00}", iChapter);
			else if (IsByChapter && FileNameChapterNumberForm == "1")
				FileName += string.Format("{0}", iChapter);
			FileName = FileName + FileNamePostPart;
			return FileName;
		}

		public override string ToString()
		{
			return Name + " - " + FullName;
		}

		/// <summary>
		/// Format of the text:
		/// "\id GEN Copyright and stuff.\c 1 verse ovvverse.\c 2 bla bla..."
		///  At this point, we know GetText has given us exactly one book
		///  and that book has passed the validation test, i.e. all the markers
		///  are chapter 1, 2, 3, ..., or there are none (i.e. the entire book is contained
		///  in chapter 1, maybe all it contains is headings and titles.)
		///  Our job is to divide the text into a group of chapters, adding
		///  a \c marker to any chapter that doesn't already contain one,
		///  by surrounding it with \c i at the start and beginning of the next
		///  (i+1).  Note that the first chapter doesn't need a \c marker at all.
		/// </summary>
		/// <param name="bookText"></param>
		/// <returns></returns>
		public static List<string> SplitIntoChapters(string bookText)
		{
			// Splits a book into chapters indexed by chapter number, so that result[n-1] holds
			// chapter n starting with its "\c n". Text before the first \c is prefixed to chapter
			// 1 when a \c 1 exists. Otherwise it stands alone as the first entry. Chapters missing
			// in between become "". A repeated number throws.
			List<string> result = new List<string>();
			string[] pieces = chapterSplitRegex.Split(bookText);

			// if there is no chapter beginning, there was only one chapter.
			// return the book text without modification.
			if (pieces.Length == 1)
			{
				result.Add(bookText);
				return result;
			}

			// Add the beginning of the first chapter; that is, material that occurs
			// before the first \c is assumed to pertain to chapter 1, so long as
			// the match with a chapter marker is to chapter 1.
			for (int i = 1; i < pieces.Length; i++)
			{
				string chapter = pieces[i];
				int chapterNum = GetChapterNum(chapter);
				// When the first marker is not \c 1, the text in front of it takes slot 0 as
				// chapter 1. For "\id X \c 2 a", the result is ["\id X ", "\c 2 a"].
				if (i == 1 && chapterNum != 1)
				{
					result.Add(pieces[0]);
				}
				string text;
				if (chapterNum == 1)
				{
					// The split removed "\c" and its whitespace, so they are put back as "\c " in
					// a normalized form. For example, "\c\t1" is stored back as "\c 1".
					text = pieces[0] + @"\c " + chapter;
				}
				else
				{
					text = @"\c " + chapter;
				}
				while (result.Count < chapterNum)
					result.Add("");
				// A slot already filled means the same chapter number appeared twice. Padding
				// slots are "", so an empty chapter 1 from the branch above does not count as
				// filled.
				if (result[chapterNum - 1] != "")
					throw new ChapterizationException(Localizer.Str("Duplicate chapter number: ") + chapterNum);
				result[chapterNum - 1] = text;
			}
			return result;
		}

		/// <summary>
		/// True if there is a USFM marker directly followed by a backslash
		/// without a space in between, e.g. \nb\p
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static bool HasMarkersMissingSpace(string text)
		{
			if (string.IsNullOrEmpty(text))
				return false;

			return Regex.Match(text, @"\\\w+\\").Success;

		}

		/// <summary>
		/// Reads the leading digits after a \c. They must be followed by whitespace, a backslash or
		/// the end of the text. For example, "12 ..." gives 12, while "1a" and "0" throw. A value
		/// too large for an int also fails TryParse and throws.
		/// </summary>
		private static int GetChapterNum(string text)
		{
			Match m = chapterNumberRegex.Match(text);
			if (!m.Success)
			{
				// At most 5 characters of the offending text go into the message.
				string snip = text.Length <= 5 ? text : text.Substring(0, 5);
				throw new ChapterizationException(Localizer.Str("Chapter number missing/invalid after \\c:") + snip);
			}

			string numStr = m.Value.Trim();
			int chapterNum = 0;

			if (!int.TryParse(numStr, out chapterNum))
				throw new ChapterizationException(Localizer.Str("Invalid chapter number: ") + numStr);
			if (chapterNum == 0)
				throw new ChapterizationException(Localizer.Str("Invalid chapter number: ") + numStr);

			return chapterNum;
		}

		/// <summary>
		/// Returns the full file name (including path) for a given book in a Scripture text.
		/// Returns a zero-length string if bookNum is past the last book.
		/// </summary>
		public string FileName(int bookNum)
		{
			if (bookNum > Canon.LastBook)
				return "";
			return Path.Combine(Directory, CreateTextFileName(bookNum, 0));
		}

		/// <summary>
		/// BooksPresent becomes one "1" or "0" per book number from 1 to Canon.LastBook, depending
		/// on whether that book's file exists. Zipped and resource texts are skipped, since their
		/// files are not stored as separate book files. Returns true only when the string changed.
		/// </summary>
		public bool SetBooksPresent()
		{
			if (IsZipped || IsResourceText)
				return false;
			string originalBooksPresent = BooksPresent;
			string booksPresent = "";
			for (int iBook = 1; iBook <= Canon.LastBook; iBook++)
			{
				string fileName = FileName(iBook);
				if (File.Exists(fileName))
				{
					booksPresent += "1";
				}
				else
				{
					booksPresent += "0";
				}
			}
			BooksPresent = booksPresent;
			return booksPresent != originalBooksPresent;
		}

		/// <summary>
		/// Generates a message if the ScrText object is is filed by chapter. In general,
		/// various things are no longer supported if filed that way. Returns true if it
		/// generated the message, and you should subsequently abort what you were doing
		/// (e.g., if it's not OK to fail silently).
		/// </summary>

		public bool GenerateMessageIfFiledByChapter()
		{
			if (FiledByChapter)
			{
				string message =
					Localizer.Str("You must use Synozo 6.x to manipulate projects filed one chapter per file.");
				MessageBox.Show(message, Localizer.Str("Synozo"));
				return true;
			}
			return false; // i.e., no message generated.
		}

		/// <summary>
		/// Same as GenerateMessageIfFiledByChapter, but throws an exception if it needs to
		/// instead. This is useful in a situation where the caller is prepared to handle
		/// such an exception.
		/// </summary>
		public void GenerateExceptionIfFiledByChapter()
		{
			if (FiledByChapter)
			{
				string message =
					Localizer.Str("You must use Synozo 6.x to manipulate projects stored one chapter per file.");
				throw new Exception(message);
			}
		}

		/// <summary>
		/// Gets or sets a list of the prefixes to ignore when the Unknown Word Report
		/// is generated.
		/// </summary>
		public string WordPrefixes
		{
			get { return GetParameterValue(ParamName.WordPrefixes); }
			set { SetParameterValue(ParamName.WordPrefixes, value); prefixes = null; }
		}

		/// <summary>
		/// Gets a list of the prefixed to ignore when the Unknown Word Report is generated.
		/// </summary>
		public List<string> WordPrefixesList
		{
			get
			{
				if (prefixes == null)
				{
					prefixes = new List<string>();
					if (WordPrefixes != "")
						prefixes = new List<string>(WordPrefixes.Split(' '));
				}
				return prefixes;
			}
		}

		/// <summary>
		/// Gets or sets a list of the suffixed to which are to be ignored when the
		/// Unknown Word Report is generated.
		/// </summary>
		public string WordSuffixes
		{
			get { return GetParameterValue(ParamName.WordSuffixes); }
			set { SetParameterValue(ParamName.WordSuffixes, value); suffixes = null; }
		}

		/// <summary>
		/// Gets a list of the suffixed to which are to be ignored when the
		/// Unknown Word Report is generated.
		/// </summary>
		public List<string> WordSuffixesList
		{
			get
			{
				if (suffixes == null)
				{
					suffixes = new List<string>();
					if (WordSuffixes != "")
						suffixes = new List<string>(WordSuffixes.Split(' '));
				}
				return suffixes;
			}
		}


		#region Gets the derived texts that this project has

		/// <summary>
		/// Gets the derived texts that this project has.
		/// </summary>
		public IEnumerable<string> DerivedTexts
		{
			get { return ScrTextCollection.ScrTexts(false, false)
				.Where(scrText => scrText.TranslationInfo.IsDerivedFrom(Name, Guid))
				.Select(scrText => scrText.Name); }
		}

		#endregion

		/// <summary>
		/// Joins the chapter files of each present book into one text, copies the whole folder to
		/// the first free "_BY_CHAPTER_BACKUP&lt;n&gt;" folder, and switches the naming to whole
		/// books. It then writes each book and deletes the per-book folders. Reloading between the
		/// steps makes FileName and IsByChapter reflect the new naming.
		/// </summary>
		internal static ScrText ConvertFromByChapter(string scrTextName)
		{
			ScrText scrText = new ScrText(scrTextName);
			if (scrText.FileNameChapterNumberForm == "")
				throw new ArgumentException("Not filed by chapter");

			StringBuilder failedChapters = new StringBuilder();
			Dictionary<int, string> data = new Dictionary<int, string>();
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				StringBuilder text = new StringBuilder();
				VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Versification);
				for (int chap = 1; chap <= vref.LastChapter; chap++)
				{
					vref.ChapterNum = chap;
					try
					{
						string path = Path.Combine(scrText.Directory, scrText.CreateTextFileName(bookNum, chap));
						if (!File.Exists(path))
							continue;
						byte[] bytes = File.ReadAllBytes(path);
						string chText = scrText.tecKitWrapper.Convert(bytes).TrimStart(new char[0]);
						// Chapter files after the first may repeat the \id line. Everything before
						// the next marker is dropped, and a chapter with \id and no other marker
						// is skipped.
						if (chap > 1 && chText.StartsWith(@"\id"))
						{
							int idx = chText.IndexOf('\\', 3);
							// must have a word or the title here, really.
							if (idx == -1)
								continue;
							chText = chText.Substring(idx);
						}
						if (chText != "")
							text.Append(chText);
					}
					catch (COMException)
					{
						/* chapter couldn't be read; note it and go on */
						failedChapters.AppendFormat("{0} {1}  ", vref.LocalizedBook, vref.Chapter);
					}
				}
				data[bookNum] = text.ToString();
			}
			int i = 0;
			string newDir;
			do
			{
				newDir = scrText.Directory + "_BY_CHAPTER_BACKUP" + i;
				i++;
			} while (System.IO.Directory.Exists(newDir));
			FileUtilities.CopyFolder(scrText.Directory, newDir);
			BookSet booksToConvert = scrText.BooksPresentSet;
			scrText.FileNameChapterNumberForm = "";
			scrText.Save();
			// PutText refuses projects filed by chapter, so the project must be reloaded with the
			// new naming before the books are written.
			scrText = new ScrText(scrTextName); // reload
			if (scrText.FileNameChapterNumberForm != "")
				throw new InvalidOperationException("Failed to switch to by book");
			scrText.BooksPresentSet = booksToConvert;

			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Versification);
				// Mapping is off, because the text was read without mapin.
				scrText.PutText(vref.Book, null, false, data[bookNum], null);
			}
			scrText.Save();

			scrText = new ScrText(scrTextName); // reload
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				string bookDir = Path.Combine(scrText.Directory, Canon.BookNumberToId(bookNum));
				if (System.IO.Directory.Exists(bookDir))
					FileUtilities.DeleteFolder(new DirectoryInfo(bookDir));
			}
			if (failedChapters.Length > 0)
				MessageBox.Show(
					string.Format(Localizer.Str("Warning: The following chapters could not be found: {0}"), failedChapters),
					Localizer.Str("Synozo"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			return scrText;
		}

		public bool BookPresent(int bookNum)
		{
			string text = GetText(bookNum).Trim();
			return text != "";
		}

		/// <summary>
		/// Returns a set of books that excludes those that are under this
		/// project's versification scheme identical to chapter 1 in ENG.
		/// The books excluded are usually the intro material. This set
		/// of "scripture books" is used for word lists, verse lists, and
		/// so on, where it does not make sense to include the books that
		/// are not normally recognized by teams as being part of Scripture.
		/// </summary>
		public BookSet ScriptureBooks()
		{
			BookSet scriptureBooks = new BookSet();
			foreach (int i in Canon.ScriptureBooks().SelectedBookNumbers)
			{
				// A book counts as Scripture unless its versification has exactly one chapter with
				// one verse. For example, a book with 1 chapter of 3 verses is included.
				if (Versification.LastChapter(i) != 1 || Versification.LastVerse(i, 1) != 1)
					scriptureBooks.Add(i);
			}

			return scriptureBooks;
		}

		/// <summary>
		/// Replaces non-breaking space characters with ASCII tildes if tilde is not word-forming
		/// (determined in Synozo according to the language's general.chars file, where tilde is not a
		/// word-forming character). Otherwise returns the unchanged string.
		/// </summary>
		/// <param name="str">string to be compared/replaced</param>
		/// <returns>converted or unchanged supplied string</returns>
		public string FixNBSP(string str)
		{
			if (str == null)
				throw new ArgumentNullException("str");
			// When "~" is a word-forming letter in this language, no-break spaces are left as they
			// are. The warning is shown at most once per object and never for resource texts.
			if (CharacterCategorizer.IsWordFormingCharacter('~'))
			{
				if (!nbspWarned && !IsResourceText)
				{
					MessageBox.Show(string.Format(
						Localizer.Str("In 7.1 tilde is used exclusively as a no-break space. " +
						"It must not be included in the language properties as a letter, word-medial " +
						"punctuation, or a diacritic.\r\nPlease contact your Synozo support person to " +
						"solve this as soon as possible!"), Name), Localizer.Str("Warning"),
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
					nbspWarned = true;
				}
				return str;
			}
			return str.Replace('\u00A0', '~');
		}

		/// <summary>
		/// Gets a LexicalApp object for the Scripture text's current associated lexical application.
		/// If there is not yet one associated, displays a dialog box that prompts the user to
		/// make a choice.
		/// </summary>
		/// <returns>a LexicalApp object or null if the user doesn't make a choice</returns>
		public LexicalApp GetLexicalApplication()
		{
			// The association is made only once. When none exists, the user is asked to choose and
			// the choice is saved. An association to an application that is not installed returns
			// null without replacing it.
			if (lexicalApplication == null)
			{
				LexicalApp app = LexicalApp.MakeApp(AssociatedLexicalProject);
				if (app == null)
				{
					if (!LexicalApp.AreAnyInstalled)
					{
						MessageBox.Show(NetLoc.Localizer.Str("No supported lexical application is correctly installed.\nPlease install a supported lexical application to use this feature."), NetLoc.Localizer.Str("Synozo"),
							MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return null;
					}

					// If there is no association, ask for one: the dialog lets the user choose the
					// application, which then chooses the project.
					using (ChooseLexicalProviderForm chooser = new ChooseLexicalProviderForm(this))
					{
						AssociatedLexicalProject assoc = chooser.ShowDialog() == DialogResult.OK ? chooser.ChosenProject : null;
						if (assoc != null)
						{
							AssociatedLexicalProject = assoc;
							app = LexicalApp.MakeApp(assoc);
							Save();
						}
					}
				}
				else if (!app.IsInstalled) // AssociatedLexicalProject persists even if reinstalled or uninstalled.
				{
					MessageBox.Show(string.Format(NetLoc.Localizer.Str("{0} is not correctly installed.\nPlease either reinstall or repair it, or associate this project with another lexical application."), app.UiName), NetLoc.Localizer.Str("Synozo"),
						MessageBoxButtons.OK, MessageBoxIcon.Stop);
					app.Dispose();
					return null;
				}
				lexicalApplication = app;
			}
			return lexicalApplication;
		}

		#region IDispose

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Releases the converters, the lexical application and the extracted figure folder. The
		/// fields are cleared in every case, so the map and encoder objects are rebuilt on next
		/// use.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (mapin != null)
					mapin.Dispose();
				if (mapout != null)
					mapout.Dispose();
				if (tecKitWrapper != null)
					tecKitWrapper.Dispose();
				if (lexicalApplication != null)
					lexicalApplication.Dispose();
				if (figureAccess != null)
					figureAccess.Dispose();
			}
			mapin = null;
			mapout = null;
			tecKitWrapper = null;
			lexicalApplication = null;
			figureAccess = null;
		}
		#endregion

		public void RemoveGuid()
		{
			parametersDictionary.Remove(ParamName.Guid.ToString());
		}

		public void SuspendNotifications()
		{
			suspendNotifications = true;
		}

		/// <summary>
		/// Raises one project-wide TextChanged with no book or chapter, even when nothing was
		/// written while notifications were suspended.
		/// </summary>
		public void ResumeNotifications()
		{
			suspendNotifications = false;
			NotifyScrTextChanged(new TextChangedEventArgs(Name, null, null, suspendedTextLock));
			suspendedTextLock = null;
		}
	}
}
