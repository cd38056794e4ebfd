using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using Utilities;

namespace Synozo
{
	/// <summary>
	/// This class encapsulates named and custom versifications (and knows about their associated file names).
	/// The equals operator and Equals method are implemented, and certain common
	/// named versifications are predefined here: for example, <c>ScrVers.English</c>.
	/// A versification is serialized and deserialized by its name (as XML text), and the
	/// versification information is looked up by that name when it is first needed.
	/// </summary>
	[Serializable]
	public sealed class ScrVers
	{
		/// <summary>
		/// Kept as a field so the VersInfo getter can compare names by reference: only a name that
		/// is this exact string instance skips the table lookup.
		/// </summary>
		private static readonly string unknownName = Versification.ScrVersType.Unknown.ToString();
		/// <summary>The Unknown versification</summary>
		public static readonly ScrVers Unknown = new ScrVers(unknownName);
		/// <summary>The Original versification</summary>
		public static readonly ScrVers Original = new ScrVers(Versification.ScrVersType.Original.ToString());
		/// <summary>The Septuagint versification</summary>
		public static readonly ScrVers Septuagint = new ScrVers(Versification.ScrVersType.Septuagint.ToString());
		/// <summary>The Vulgate versification</summary>
		public static readonly ScrVers Vulgate = new ScrVers(Versification.ScrVersType.Vulgate.ToString());
		/// <summary>The English versification</summary>
		public static readonly ScrVers English = new ScrVers(Versification.ScrVersType.English.ToString());
		/// <summary>The Russian Protestant versification</summary>
		public static readonly ScrVers RussianProtestant = new ScrVers(Versification.ScrVersType.RussianProtestant.ToString());
		/// <summary>The Russian Orthodox versification</summary>
		public static readonly ScrVers RussianOrthodox = new ScrVers(Versification.ScrVersType.RussianOrthodox.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other = new ScrVers(Versification.ScrVersType.Other.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other2 = new ScrVers(Versification.ScrVersType.Other2.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other3 = new ScrVers(Versification.ScrVersType.Other3.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other4 = new ScrVers(Versification.ScrVersType.Other4.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other5 = new ScrVers(Versification.ScrVersType.Other5.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other6 = new ScrVers(Versification.ScrVersType.Other6.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other7 = new ScrVers(Versification.ScrVersType.Other7.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other8 = new ScrVers(Versification.ScrVersType.Other8.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other9 = new ScrVers(Versification.ScrVersType.Other9.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other10 = new ScrVers(Versification.ScrVersType.Other10.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other11 = new ScrVers(Versification.ScrVersType.Other11.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other12 = new ScrVers(Versification.ScrVersType.Other12.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other13 = new ScrVers(Versification.ScrVersType.Other13.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other14 = new ScrVers(Versification.ScrVersType.Other14.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other15 = new ScrVers(Versification.ScrVersType.Other15.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other16 = new ScrVers(Versification.ScrVersType.Other16.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other17 = new ScrVers(Versification.ScrVersType.Other17.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other18 = new ScrVers(Versification.ScrVersType.Other18.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other19 = new ScrVers(Versification.ScrVersType.Other19.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other20 = new ScrVers(Versification.ScrVersType.Other20.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other21 = new ScrVers(Versification.ScrVersType.Other21.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other22 = new ScrVers(Versification.ScrVersType.Other22.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other23 = new ScrVers(Versification.ScrVersType.Other23.ToString());
		/// <summary>The specified Other versification</summary>
		public static readonly ScrVers Other24 = new ScrVers(Versification.ScrVersType.Other24.ToString());

		/// <summary>
		/// Holds the name until VersInfo resolves it. It is null for instances built straight from
		/// a Versification object.
		/// </summary>
		string name;
		/// <summary>
		/// Filled lazily by VersInfo on first use, and cleared again whenever Name is set.
		/// </summary>
		Versification versInfo;

		/// <summary>
		/// Default constructor
		/// </summary>
		public ScrVers()
		{
		}

		/// <summary>
		/// Constructor, specifying the name or versification to use.
		/// </summary>
		/// <param name="name">Versification name</param>
		public ScrVers(string name)
		{
			// A null or empty name becomes the shared unknownName instance, so the versification
			// is Unknown. This does not affect the static Unknown field itself, because
			// unknownName is never empty.
			this.name = (!string.IsNullOrEmpty(name)) ? name : unknownName;
		}

		/// <summary>
		/// Constructor, creating of custom versification.
		/// </summary>
		internal ScrVers(int baseScrVersCode, string scrTextName)
			: this(Versification.Table.GetVersificationStr(baseScrVersCode) + "-" + scrTextName)
		{ }

		/// <summary>
		/// Constructor, corresponding to one of the names built-in versifications
		/// </summary>
		internal ScrVers(int code)
			: this(Versification.Table.GetVersificationStr(code))
		{ }

        /// <summary>
        /// Provide access to the internal Versification object (may be null).
        /// </summary>
        internal Versification VersInfo
        {
            // Resolves by name only once. Later calls return the cached object, so the lookup does
            // not run again until Name is set.
            get
            {
                // ReSharper disable once ConvertIfStatementToReturnStatement
                if (versInfo != null)
                    return versInfo;
                // Otherwise, lazily get Versification object from Versification.Table.
                if (ReferenceEquals(name, unknownName))
                    return null;
                // Any name other than the shared unknownName instance goes to the table, including
                // custom names in "Base-TextName" form.
                versInfo = Versification.Table.Get(name);
                return versInfo;
            }
        }

		/// <summary>
		/// Constructor, corresponding to one of the names built-in versifications or for a custom versification.
		/// </summary>
		internal ScrVers(Versification versInfo)
		{
			// Name is left null here. The Name getter then reads the name from versInfo, which is
			// non-null from the start.
			this.name = null;
			this.versInfo = versInfo;
		}

		/// <summary></summary>
		public int LastBook()
		{
			// VersInfo is null for the Unknown instance, so this and the other plain pass-through
			// members throw on an unknown versification.
			return VersInfo.LastBook();
		}

		/// <summary></summary>
		public int LastChapter(int bookNum)
		{
            return VersInfo.LastChapter(bookNum);
		}

		/// <summary></summary>
		public int LastVerse(int bookNum, int chapterNum)
		{
			return VersInfo.LastVerse(bookNum, chapterNum);
		}


		/// <summary>
		/// Return the first verse, if any, in the given chapter which is not excluded,
		/// or, failing that, any verse in one of the following chapters in the same book.
		/// </summary>
		/// <param name="bookNum">book number</param>
		/// <param name="chapterNum">chapter number</param>
		/// <returns></returns>
		public VerseRef FirstIncludedVerse(int bookNum, int chapterNum) {
			// Walks forward chapter by chapter until an included verse turns up. It gives up only
			// after checking the book's last chapter.
			for (; ; chapterNum++)
			{
				// A chapter with no verses, where LastVerse is below 1, skips the inner loop and
				// moves on to the next chapter.
				int lastVerse = LastVerse(bookNum, chapterNum);
				for (int verseNum = 1; verseNum <= lastVerse; verseNum++)
				{
					// IsExcluded treats every verse as included when there is no versification
					// information.
					if (!IsExcluded(VerseRef.GetBBBCCCVVV(bookNum, chapterNum, verseNum)))
						return new VerseRef(bookNum, chapterNum, verseNum, this);
				}
				// The check comes after the scan, so the last chapter itself is still searched.
				// For example, with LastChapter 3 and a start at chapter 3, verses 3:1 onward are
				// tried before null is returned.
				if (chapterNum >= LastChapter(bookNum))
					return null;
			}
		}

		/// <summary></summary>
		public bool IsExcluded(int bbbcccvvv)
		{
			// Unlike the other pass-throughs, this one tolerates a null VersInfo and reports
			// nothing as excluded.
			return VersInfo != null && VersInfo.IsExcluded(bbbcccvvv);
		}

		/// <summary></summary>
		public string[] VerseSegments(VerseRef verseRef) {
			return VersInfo.VerseSegments(verseRef);
		}

		/// <summary></summary>
		public void ChangeVersificationWithRanges(VerseRef vref)
		{
			VersInfo.ChangeVersificationWithRanges(vref);
		}

		/// <summary></summary>
		public void ChangeVersification(VerseRef vref)
		{
			VersInfo.ChangeVersification(vref);
		}

		/// <summary>
		/// Save out the versification information to the XML format
		/// </summary>
		/// <param name="fileName">Filesystem path to which to save the versification</param>
		public void Save(string fileName)
		{
			// Build a string and write
			StringBuilder sb = new StringBuilder();
			// The writer is disposed before the file is written, so the full text is in the
			// builder by then.
			using (StringWriter writer = new StringWriter(sb))
				VersInfo.WriteToStream(writer);
			// The whole file is replaced in one call; an existing file at fileName is overwritten.
			File.WriteAllText(fileName, sb.ToString());
		}

		/// <summary>
		/// Return the string associated with this versification,
		/// which is "Undefined" for an unknown versification and otherwise
		/// the string of the underlying versification information.
		/// </summary>
		public override string ToString()
		{
			// The Unknown case is checked first because VersInfo is null for it and calling
			// ToString() on it would throw.
			return IsUnknown ? "Undefined" : VersInfo.ToString();
		}

		/// <summary>
		/// Provide some string (for serialization and deserialization purposes,
		/// for uniquely identifying versifications, and for displaying it in the user interface).
		/// </summary>
		[XmlText]
		public string Name { get { Versification info = VersInfo; return info != null ? info.Name : name; }
			// Setting a name drops the cached object, so the next VersInfo access looks the new
			// name up. This is what lets XML deserialization restore a versification from its
			// text.
			set { name = value; versInfo = null; } }

		/// <summary>
		/// Path of the versification file.  Not serializable.
		/// </summary>
		[XmlIgnore]
		public string PathName { get { return VersInfo.PathName; } }

		/// <summary>
		/// Used to get the name of the versification file for named versifications.  Not serializable.
		/// </summary>
		[XmlIgnore]
		public string FileName { get { return VersInfo.FileName; } }

		/// <summary>
		/// Whether the versification is present.  Not serializable.
		/// </summary>
		[XmlIgnore]
		public bool IsPresent { get { return VersInfo.IsPresent; } }

		/// <summary>
		/// Determine if the versification is unknown.
		/// </summary>
		[XmlIgnore]
		public bool IsUnknown
		{
			// This compares the stored name by value, so an instance built from a Versification
			// object, whose name is null, never reports itself as unknown.
			get
			{
				return name == Versification.ScrVersType.Unknown.ToString();
			}
		}

		/// <summary>
		/// Get the associated versification code.
		/// </summary>
		[XmlIgnore]
		public int Code { get { return VersInfo.Code; } }

		/// <summary>
		/// Return true if the versification has defined verse segments for any verses.
		/// </summary>
		[XmlIgnore]
		public bool HasVerseSegments { get { return VersInfo.HasVerseSegments; } }

		/// <summary>
		/// Return true if the versification defines any excluded verses.
		/// </summary>
		[XmlIgnore]
		public bool HasExcludedVerses { get { return VersInfo.HasExcludedVerses; } }

		/// <summary>
		/// Return true if the versification is a custom versification.
		/// </summary>
		[XmlIgnore]
		public bool IsCustomized { get { return VersInfo.IsCustomized; } }

		/// <summary></summary>
		[XmlIgnore]
		public ScrVers BaseVersification
		{
			// Each call wraps the base in a new ScrVers. The result still compares equal to
			// others, because equality compares VersInfo by reference.
			get
			{
				var baseVersInfo = VersInfo.BaseVersification;
				return baseVersInfo != null ? new ScrVers(baseVersInfo) : null;
			}
		}

		/// <summary></summary>
		public static bool operator ==(ScrVers scrVers1, ScrVers scrVers2)
		{
			// Equality is identity of the underlying Versification objects. Two instances whose
			// VersInfo is null, such as two Unknown instances, compare equal.
			return ReferenceEquals(scrVers1, scrVers2) || ReferenceEquals(scrVers1?.VersInfo, scrVers2?.VersInfo);
		}

		/// <summary></summary>
		public static bool operator !=(ScrVers scrVers1, ScrVers scrVers2)
		{
			return !(scrVers1 == scrVers2);
		}

		/// <summary></summary>
		public override bool Equals(object obj)
		{
			// This matches operator ==, except that a null obj is never equal here.
			return obj is ScrVers && ReferenceEquals(((ScrVers)obj).VersInfo, VersInfo);
		}

		/// <summary></summary>
		public override int GetHashCode()
		{
			// The hash comes from the same VersInfo that equality compares, so equal instances
			// hash alike. A null VersInfo hashes to 0.
			return VersInfo?.GetHashCode() ?? 0;
		}
	}

	/// <summary></summary>
	public class TextFragment
	{
		/// <summary>
		/// A piece of text together with where it starts and an arbitrary caller-owned tag.
		/// </summary>
		private string text;
		private int offset;
		private object tag;

		/// <summary></summary>
		public TextFragment(string text, int offset, object tag)
		{
			this.text = text;
			this.offset = offset;
			this.tag = tag;
		}

		/// <summary></summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary></summary>
		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		/// <summary></summary>
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary></summary>
		public StringRange TextRange { get { return new StringRange(offset, text.Length); } }

		/// <summary></summary>
		public override string ToString()
		{
			// Slashes around each part make leading and trailing spaces in the text visible, for
			// example "/5/ ab /".
			return "/" + Offset + "/" + Text + "/";
		}
	}
}
