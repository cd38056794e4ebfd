using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// VerseText object containing a VerseRef and plain text Verse string.
	/// </summary>
	public sealed class VerseText
	{
		/// <summary>
		/// VerseRef object for this verse.
		/// </summary>
		public readonly VerseRef VerseRef;

		/// <summary>
		/// Plain Verse text string (with no additional punctuation markup).
		/// </summary>
		public readonly string Text;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal VerseText(VerseRef verseRef, string text)
		{
			VerseRef = verseRef;
			Text = text;
		}

		/// <summary>
		/// Returns String representation of this VerseText.
		/// </summary>
		public override string ToString()
		{
			return VerseRef + " - " + Text;
		}
	}


	/// <summary>
	/// TextVerseUsfm object containing a VerseRef and Usfm Verse string.
	/// </summary>
	public sealed class VerseUsfm
	{
		/// <summary>
		/// VerseRef object for this verse.
		/// </summary>
		public readonly VerseRef VerseRef;

		/// <summary>
		/// Usfm Verse string (containing punctuation markup).
		/// </summary>
		public readonly string Usfm;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal VerseUsfm(VerseRef verseRef, string usfm)
		{
			VerseRef = verseRef;
			Usfm = usfm;
		}

		/// <summary>
		/// Returns String representation of this VerseUsfm.
		/// </summary>
		public override string ToString()
		{
			return VerseRef + " - " + Usfm;
		}

		// Override standard hash code based only on VerseRef.
		// This allows to search QText.VerseUsfm collection.

		public override int GetHashCode()
		{
			return (VerseRef.GetHashCode());
		}

		public override bool Equals(Object obj)
		{
			// Equal requires both the same VerseRef and identical Usfm text. The hash uses only
			// VerseRef, so it stays consistent with this.
			if (obj is VerseUsfm && ((VerseUsfm)obj).VerseRef.Equals(VerseRef))
				return (((VerseUsfm)obj).Usfm == Usfm);
			return (false);
		}
	}


	/// <summary>
	/// VerseTokens object containing a VerseRef and a list of UsfmTokens.
	/// </summary>
	public sealed class VerseTokens
	{
		/// <summary>
		/// VerseRef object for this collection of tokens.
		/// </summary>
		public readonly VerseRef VerseRef;

		/// <summary>
		/// List of UsfmTokens.
		/// </summary>
		public List<UsfmToken> Tokens;

		/// <summary>
		/// internal Constructor.
		/// </summary>
		internal VerseTokens(VerseRef verseRef)
		{
			VerseRef = verseRef;
			Tokens = new List<UsfmToken>();
		}

		/// <summary>
		/// public Constructor.
		/// </summary>
		public VerseTokens(VerseRef verseRef, IEnumerable<UsfmToken> tokens)
		{
			VerseRef = verseRef;
			Tokens = new List<UsfmToken>(tokens);
		}

		public String Usfm
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (UsfmToken token in Tokens)
					sb.Append(token.ToUsfm());
				return sb.ToString();
			}
		}

		public VerseUsfm ToVerseUsfm()
		{
			return new VerseUsfm(VerseRef.Clone(), Usfm);
		}

		public void TrimLength(int maxLength)
		{
			int len = 0;
			int i;
			for (i = 0; i < Tokens.Count; i++)
			{
				// The token that pushes the total past maxLength is dropped together with
				// everything after it. If the total never exceeds maxLength, all tokens are kept,
				// and a negative maxLength keeps none.
				len += Tokens[i].ToUsfm().Length;
				if (len > maxLength)
					break;
			}
			Tokens = Tokens.GetRange(0, i);
		}

		/// <summary>
		/// Returns String representation of this VerseTokens.
		/// </summary>
		public override string ToString()
		{
			return VerseRef + " - Tokens";
		}

		public override int GetHashCode()
		{
			return (VerseRef.GetHashCode());
		}

		public override bool Equals(Object obj)
		{
			if (obj is VerseTokens && (obj as VerseTokens).VerseRef.Equals(VerseRef))
				return (new List<UsfmToken>((obj as VerseTokens).Tokens).SequenceEqual(Tokens));
			return (false);
		}
	}


	/// <summary>
	/// StylesheetEntry object containing a Marker and a Text string.
	/// Used to initialize a ScrTag.
	/// </summary>
	public class StylesheetEntry
	{
		public string Marker;
		public string Text;

		/// <summary>
		/// Returns String representation of this StylesheetEntry.
		/// </summary>
		public override string ToString()
		{
			return @"\" + Marker;
		}
	}


	/// <summary>
	/// ScrTag object contains all data for Scripture tag (aka USFM Marker).
	/// NOTE: This object is based on the ParaTE class ScrScriptureTag.
	/// </summary>
	public sealed class ScrTag
	{
		public bool Bold;
		public int Color; // RGB
		public string Description;
		public string Encoding;
		public string Endmarker;
		public int FirstLineIndent;
		public string Fontname;
		public int FontSize;
		public bool Italic;
		public ScrJustificationType JustificationType;
		public int LeftMargin;
		public int LineSpacing;
		public string Marker;
		public string Name;
		public bool NotRepeatable;
		public string OccursUnder;
		public int Rank;
		public int RightMargin;
		public bool SmallCaps;
		public int SpaceAfter;
		public int SpaceBefore;
		public ScrStyleType StyleType;
		public bool Subscript;
		public bool Superscript;
		public TextProperties TextProperties;
		public ScrTextType TextType;
		public bool Underline;
		public string XMLTag;

		public System.Drawing.Color ColorValue
		{
			get
			{
				// Color keeps red in the low byte and blue in bits 16 to 23, the reverse of the
				// usual RGB order. For example, R=0x12, G=0x34, B=0x56 is stored as 0x563412, and
				// the getter reads it back the same way.
				return (System.Drawing.Color.FromArgb(
					(Color & 0x000000FF) >> 0,      // Red
					(Color & 0x0000FF00) >> 8,      // Green
					(Color & 0x00FF0000) >> 16));   // Blue
			}
			set
			{
				// Inverted version for TE compatiblity
				Color = (value.B << 16) + (value.G << 8) + (value.R);
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ScrTag()
		{
			// Strings start empty so that IsBasic and OccursUnderList never call a member on null.
			Description = "";
			Encoding = "";
			Endmarker = "";
			Fontname = "";
			Marker = "";
			Name = "";
			OccursUnder = "";
			XMLTag = "";
			// Ensure value is set run-time if not stored.
			JustificationType = ScrJustificationType.scLeft;
		}

		/// <summary>
		/// Check if this ScrTag has a TextProperty.
		/// </summary>
		public bool HasTextProperty(TextProperties property)
		{
			// Returns true if any bit of property is set, so a combined flag matches when just one
			// of its parts is present.
			int keyInt = (int)TextProperties;
			return ((keyInt & (int)property) != 0);
		}

		/// <summary>
		/// Add a TextProperty to this ScrTag.
		/// </summary>
		public void AddTextProperty(TextProperties property)
		{
			int keyInt = (int)TextProperties;
			keyInt |= (int)property;
			TextProperties = (TextProperties)keyInt;
		}

		/// <summary>
		/// Remove a TextProperty from this ScrTag.
		/// </summary>
		public void RemoveTextProperty(TextProperties property)
		{
			int keyInt = (int)TextProperties;
			keyInt &= ~(int)property;
			TextProperties = (TextProperties)keyInt;
		}

		/// <summary>
		/// Get OccursUnder as a List.
		/// </summary>
		public List<string> OccursUnderList
		{
			// OccursUnder is stored as single-space-separated markers. An empty value gives an
			// empty list.
			get { return new List<string>(OccursUnder.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)); }
		}

		/// <summary>
		/// Determine if this ScrTag has been assigned using a basic marker definition (instead of custom).
		/// </summary>
		public bool IsBasic
		{
			// This is a case-sensitive substring test on the description text.
			get { return (Description.Contains("(basic)")); }
		}

		/// <summary>
		/// Returns string respresentation of this ScrTag.
		/// </summary>
		public override string ToString()
		{
			String str = Marker;
			str += " " + StyleType;
			str += " " + TextType;
			if (HasTextProperty(TextProperties.scBook))
				str += " book";
			if (HasTextProperty(TextProperties.scChapter))
				str += " chapter";
			if (HasTextProperty(TextProperties.scVerse))
				str += " verse";
			if (HasTextProperty(TextProperties.scPublishable))
				str += " publishable";
			if (HasTextProperty(TextProperties.scNonpublishable))
				str += " nonpublishable";
			return str;
		}


		/// <summary>
		/// Initialize this ScrTag based on this entry of ScrTags loaded from a .sty file.
		/// Needs to be called to initialize a ScrTag.
		/// </summary>
		/// <returns>Returns end-tag ScrTag if style is a character marker, or null otherwise.</returns>
		public static ScrTag ParseSTYMarkerEntry(ScrTag qTag, List<StylesheetEntry> stylesheetEntries,
		  int entryIndex)
		{
			ScrTag endTag = null;

			// Set before the loop, so "id" carries scBook even if its own textproperties never
			// list book.
			if (qTag.Marker == "id")
				qTag.AddTextProperty(TextProperties.scBook);

			// For each StylesheetEntry
			//   set ScrTag from scTag StylesheetEntry
			while (entryIndex < stylesheetEntries.Count)
			{
				StylesheetEntry entry = stylesheetEntries[entryIndex++];
				if (entry.Marker == "marker")
					break;

				if (entry.Marker == "name")
					qTag.Name = entry.Text;
				else if (entry.Marker == "description")
					qTag.Description = entry.Text;
				else if (entry.Marker == "fontname")
					qTag.Fontname = entry.Text;
				else if (entry.Marker == "occursunder")
					qTag.OccursUnder = String.Join(" ", entry.Text.Split(new char[] { ' ' },
						StringSplitOptions.RemoveEmptyEntries));
				else if (entry.Marker == "xmltag")
					qTag.XMLTag = entry.Text;
				else if (entry.Marker == "encoding")
					qTag.Encoding = entry.Text;
				else if (entry.Marker == "fontsize")
				{
					// "-" means no value and is stored as 0. Any other text must be a plain
					// invariant-culture integer or the entry throws.
					if (entry.Text == "-")
						qTag.FontSize = 0;
					else
						qTag.FontSize = atoi(qTag.Marker, "FontSize", entry.Text);
				}
				else if (entry.Marker == "linespacing")
					qTag.LineSpacing = atoi(qTag.Marker, "LineSpacing", entry.Text);
				else if (entry.Marker == "spacebefore")
					qTag.SpaceBefore = atoi(qTag.Marker, "SpaceBefore", entry.Text);
				else if (entry.Marker == "spaceafter")
					qTag.SpaceAfter = atoi(qTag.Marker, "SpaceAfter", entry.Text);
				else if (entry.Marker == "leftmargin")
					qTag.LeftMargin = (int)(1000 * atof(qTag.Marker, "LeftMargin", entry.Text));
				else if (entry.Marker == "firstlineindent")
					qTag.FirstLineIndent = (int)(1000 * atof(qTag.Marker, "FirstLineIndent", entry.Text));
				else if (entry.Marker == "rightmargin")
					qTag.RightMargin = (int)(1000 * atof(qTag.Marker, "RightMargin", entry.Text));
				else if (entry.Marker == "color")
				{
					if (entry.Text == "-")
						qTag.Color = 0;
					else
						qTag.Color = atoi(qTag.Marker, "Color", entry.Text);
				}
				else if (entry.Marker == "rank")
				{
					if (entry.Text == "-")
						qTag.Rank = 0;
					else
						qTag.Rank = atoi(qTag.Marker, "Rank", entry.Text);
				}
				else if (entry.Marker == "justification")
				{
					// The two arrays are matched by position, so they must keep the same length
					// and order. Matching ignores case.
					string[] strs = { "left", "center", "right", "both" };
					ScrJustificationType[] enums = { ScrJustificationType.scLeft,
						ScrJustificationType.scCenter, ScrJustificationType.scRight,
						ScrJustificationType.scBoth };
					int index = new List<string>(strs).IndexOf(entry.Text.ToLowerInvariant());
					if (index == -1)
						throw new Exception(qTag.Marker + ": " + Localizer.Str("Invalid \\Justification") +
							" [" + entry.Text + "]");
					qTag.JustificationType = enums[index];
				}
				else if (entry.Marker == "bold")
					qTag.Bold = (entry.Text != "-");
				else if (entry.Marker == "smallcaps")
					qTag.SmallCaps = (entry.Text != "-");
				else if (entry.Marker == "subscript")
					qTag.Subscript = (entry.Text != "-");
				else if (entry.Marker == "italic")
					qTag.Italic = (entry.Text != "-");
				else if (entry.Marker == "regular")
				{
					qTag.Italic = false;
					qTag.Bold = false;
					qTag.Superscript = false;
				}
				else if (entry.Marker == "underline")
					qTag.Underline = (entry.Text != "-");
				else if (entry.Marker == "superscript")
					qTag.Superscript = (entry.Text != "-");
				else if (entry.Marker == "testylename")
				{
					// ignore
				}
				else if (entry.Marker == "notrepeatable")
					qTag.NotRepeatable = (entry.Text != "-");
				else if (entry.Marker == "textproperties")
					ParseTextProperties(qTag, entry.Text);
				else if (entry.Marker == "texttype")
					ParseTextType(qTag, entry.Text);
				else if (entry.Marker == "endmarker")
				{
					// Only one endmarker entry is allowed per marker.
					if (endTag != null)
						throw new Exception(qTag.Marker + ": " + Localizer.Str("Multiple \\EndMarker's"));
					endTag = MakeEndMarker(entry.Text);
					qTag.Endmarker = entry.Text;
				}
				else if (entry.Marker == "styletype")
				{
					string[] strs = { "character", "paragraph", "note" };
					ScrStyleType[] enums = { ScrStyleType.scCharacterStyle, ScrStyleType.scParagraphStyle,
						ScrStyleType.scNoteStyle };
					int index = new List<string>(strs).IndexOf(entry.Text.ToLowerInvariant());
					if (index == -1)
						throw new Exception(qTag.Marker + ": " + Localizer.Str("Invalid \\Styletype") +
							" [" + entry.Text + "]");
					qTag.StyleType = enums[index];
				}
				else
					throw new Exception(qTag.Marker + ": " + Localizer.Str("Invalid marker"));
			}

			// If character style but no EndMarker, then create one
			if (qTag.StyleType == ScrStyleType.scCharacterStyle && endTag == null)
			{
				string endMarker = qTag.Marker + "*";
				endTag = MakeEndMarker(endMarker);
				qTag.Endmarker = endMarker;
			}

			// If no text type specified, assume verse text only if didn't find something else that matches
			// (a tag new to the stylesheets has no TextType until one is read)
			bool noTextType = qTag.TextType == 0;
			if (noTextType)
				qTag.TextType = ScrTextType.scOther;
			if (qTag.TextType == ScrTextType.scOther && !qTag.HasTextProperty(TextProperties.scNonpublishable) &&
			    !qTag.HasTextProperty(TextProperties.scChapter) && !qTag.HasTextProperty(TextProperties.scVerse))
			{
				if (qTag.StyleType == ScrStyleType.scCharacterStyle ||
				    qTag.StyleType == ScrStyleType.scParagraphStyle)
				{
					if (noTextType)
						qTag.TextType = ScrTextType.scVerseText;
					qTag.AddTextProperty(TextProperties.scPublishable);
				}
			}

			return endTag;
		}

		private static int atoi(String marker, String tag, String text)
		{
			int result;
			if (!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				throw new Exception(marker + ": " + Localizer.Str("Invalid") + " " + tag + " = " + text);
			return result;
		}

		private static float atof(String marker, String tag, String text)
		{
			float result;
			if (!Single.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
				throw new Exception(marker + ": " + Localizer.Str("Invalid") + " " + tag + " = " + text);
			return result;
		}

		private static ScrTag MakeEndMarker(String marker)
		{
			ScrTag endTag = new ScrTag();
			endTag.Marker = marker;
			endTag.StyleType = ScrStyleType.scEndStyle;
			return endTag;
		}

		private static void ParseTextType(ScrTag qTag, String text)
		{
			text = text.ToLowerInvariant();
			string[] strs = { "title", "section", "versetext", "notetext", "other",
				"backtranslation", "translationnote", "versenumber", "chapternumber" };
			// This array is parallel to strs. "versenumber" maps to scVerseText and
			// "chapternumber" to scOther. Each of them also gets its own property flag, set before
			// the lookup.
			ScrTextType[] enums = { ScrTextType.scTitle, ScrTextType.scSection, ScrTextType.scVerseText,
				ScrTextType.scNoteText, ScrTextType.scOther, ScrTextType.scBackTranslation,
				ScrTextType.scTranslationNote, ScrTextType.scVerseText, ScrTextType.scOther };
			if (text == "chapternumber")
				qTag.AddTextProperty(TextProperties.scChapter);
			if (text == "versenumber")
				qTag.AddTextProperty(TextProperties.scVerse);
			int index = new List<string>(strs).IndexOf(text);
			if (index == -1)
				throw new Exception(qTag.Marker + ": " + Localizer.Str("Invalid \\TextType") +
					" [" + text + "]");
			qTag.TextType = enums[index];
		}

		private static void ParseTextProperties(ScrTag qTag, String textProperties)
		{
			string[] strs = { "verse", "chapter", "paragraph", "publishable", "vernacular", "poetic",
				"level_1", "level_2", "level_3", "level_4", "level_5", "crossreference", "nonpublishable",
				"nonvernacular", "book", "note"};
			TextProperties[] enums = { TextProperties.scVerse, TextProperties.scChapter, TextProperties.scParagraph,
				TextProperties.scPublishable, TextProperties.scVernacular, TextProperties.scPoetic,
				TextProperties.scLevel_1, TextProperties.scLevel_2, TextProperties.scLevel_3, TextProperties.scLevel_4,
				TextProperties.scLevel_5, TextProperties.scCrossReference, TextProperties.scNonpublishable,
				TextProperties.scNonvernacular, TextProperties.scBook, TextProperties.scNote };
			textProperties = textProperties.ToLowerInvariant();
			// An empty separator array splits on any whitespace. The empty pieces this leaves
			// behind are skipped below.
			string[] array = textProperties.Split(new char[] { });
			foreach (string prop in array)
			{
				if (prop.Trim() == "")
					continue;
				int index = new List<string>(strs).IndexOf(prop);
				if (index == -1)
					throw new Exception(qTag.Marker + ": " + Localizer.Str("Invalid \\TextProperties") +
						" [" + prop + "]");
				// Properties are ORed into the existing flags, so repeated textproperties entries
				// add up instead of replacing each other.
				qTag.AddTextProperty(enums[index]);
			}
			// Make it non-publishable if it's non-publishable
			if (qTag.HasTextProperty(TextProperties.scNonpublishable))
				qTag.RemoveTextProperty(TextProperties.scPublishable);
		}
	}
}
