using System.Xml.Serialization;

namespace Synozo.DerivedTranslation
{
	/// <summary>
	/// Class represents a single verse in a derived translation
	/// </summary>
	public sealed class DerivedTranslationVerse
	{
		private DerivedTranslationVerse() { }

		internal DerivedTranslationVerse(VerseRef reference,
			string derivedTextHashCode, string baseText)
		{
			Reference = reference;
			DerivedHash = derivedTextHashCode;
			BaseText = baseText;
		}

		/// <summary>
		/// Getter/setter for the verse reference
		/// </summary>
		[XmlAttribute("ref")]
		public string VerseRef
		{
			get { return Reference.ToString(); }
			set
			{
				try
				{
					// Stored references always use unknown versification, matching
					// EnsureUnknownVersification.
					Reference = new VerseRef(value, ScrVers.Unknown);
				}
				catch (VerseRefException)
				{
					// An unparseable reference becomes a default VerseRef rather than failing the
					// whole file load.
					Reference = new VerseRef();
				}
			}
		}

		/// <summary>
		/// The hash of the derived text of that reference
		/// </summary>
		[XmlAttribute("derived")]
		public string DerivedHash { get; set; }

		/// <summary>
		/// Base translation text of that reference
		/// </summary>
		[XmlText]
		public string BaseText { get; set; }

		/// <summary>
		/// The verse reference in an unknown versification.
		/// </summary>
		[XmlIgnore]
		public VerseRef Reference { get; private set; }
	}
}
