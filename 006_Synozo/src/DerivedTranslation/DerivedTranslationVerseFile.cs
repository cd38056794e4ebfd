using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities;

namespace Synozo.DerivedTranslation
{
	/// <summary>
	/// Class which wraps a file on disk which holds all the verses marked as
	/// translated in a derived translation
	/// </summary>
	public class DerivedTranslationVerseFile : PersistedProjectFile
	{
		/// <summary>
		/// How many chars of hash to store
		/// </summary>
		public const int hashMaxCharCount = 8;
		/// <summary/>
		public const string kFileName = "DerivedTranslationStatus.xml";

		#region XML serialization classes

		/// <summary>
		/// Class that serializes to and from XML to represent the 
		/// DerivedTranslationVerseList
		/// </summary>
		[XmlRoot("DerivedTranslationVerseList")]
		public sealed class DerivedTranslationVerseList
		{
			/// <summary>
			/// The XML array of verses
			/// </summary>
			[XmlElement("Verse")]
			public DerivedTranslationVerse[] Verses
			{
				// Written in SortedList order, so the file lists verses in reference order.
				get { return VerseList.Values.ToArray(); }
				set
				{
					VerseList.Clear();
					if (value != null)
					{
						// Duplicate references in the file keep only the last entry instead of
						// throwing.
						foreach (DerivedTranslationVerse verse in value)
							VerseList[verse.Reference] = verse;
					}
				}
			}

			/// <summary>
			/// The dictionary in memory that backs the serializer
			/// </summary>
			[XmlIgnore]
			internal readonly SortedList<VerseRef, DerivedTranslationVerse> VerseList =
				new SortedList<VerseRef, DerivedTranslationVerse>();

			/// <summary>
			/// Find a given reference in the verse list. May return null
			/// </summary>
			/// <param name="reference">A <see cref="VerseRef"/></param>
			/// <returns>A <see cref="DerivedTranslationVerse"/> for the verse in
			/// question or <c>null</c> if not found</returns>
			public DerivedTranslationVerse Find(VerseRef reference)
			{
				DerivedTranslationVerse retval;
				VerseList.TryGetValue(reference, out retval);
				return retval;
			}
		}
		#endregion


		private DerivedTranslationVerseList data;

		/// <summary>
		/// Protected constructor because we cache these files on disk
		/// </summary>
		/// <param name="scrTextName"></param>
		protected DerivedTranslationVerseFile(string scrTextName) :
			base(scrTextName, kFileName)
		{
			Reload();
		}

		/// <summary>
		/// Get the file for a given derived text. If it doesn't exist, it will be created.
		/// </summary>
		/// <param name="scrTextName"></param>
		/// <returns></returns>
		public static DerivedTranslationVerseFile Get(string scrTextName)
		{
			return FromCache<DerivedTranslationVerseFile>(scrTextName,
				kFileName, relPath => new DerivedTranslationVerseFile(scrTextName));
		}

		/// <summary>
		/// Read the DerviedTranslationVerseList from the XML file on disk
		/// </summary>
		protected override void ReadFromDisk()
		{
			// A missing or unreadable file starts as an empty list, so every verse reads as not
			// finished.
			data = ReadXmlFile<DerivedTranslationVerseList>(fileFullPath)
				?? new DerivedTranslationVerseList();
		}

		/// <summary>
		/// Write the DerviedTranslationVerseList to the XML file on disk
		/// </summary>
		protected override void WriteToDisk()
		{
			Memento.SetXml(data, fileFullPath);
		}

		/// <summary>
		/// Given a given verse/derived text, what is the status?
		/// </summary>
		/// <param name="reference">The verse ref</param>
		/// <param name="derivedText">The text of the verse in the derived translation</param>
		/// <param name="baseText">The text of the verse in the base translation</param>
		/// <param name="exactReferenceInBaseText">Is there exactly one reference to this index in the base text</param>
		/// <param name="foundAllReferencesInBase">Do all verses in the derived reference appear in the base text</param>
		/// <returns>Status value for this reference</returns>
		internal TranslationStatus GetStatus(VerseRef reference,
			string derivedText, string baseText, bool exactReferenceInBaseText, bool foundAllReferencesInBase)
		{
			if (string.IsNullOrEmpty(baseText))
			{
				// Empty base with no derived text, or matching empty texts, is NotPresent;
				// otherwise null base means the verse is missing and empty base means it has no
				// text.
				if ((derivedText == null) || (baseText == derivedText))
					return TranslationStatus.NotPresent;
				return (baseText == null) ? TranslationStatus.MissingBaseVerse
					: TranslationStatus.MissingBaseText;
			}
			if (derivedText != null)
			{
				reference = EnsureUnknownVersification(reference);
				DerivedTranslationVerse verse = data.Find(reference);
				if (verse != null)
				{
					// Only the first 8 characters of the hash are compared, the same length
					// MarkFinished stores.
					string myHash = StringUtils.FindHashBase64(derivedText, hashMaxCharCount);
					if (verse.DerivedHash == myHash)
					{
						// A matching hash with different stored base text means the base changed
						// after marking.
						return (verse.BaseText != baseText)
							? TranslationStatus.Outdated
							: TranslationStatus.Finished;
					}
				}
			}
			// With no matching entry, missing base verses take precedence over mismatched ranges.
			if (!foundAllReferencesInBase)
				return TranslationStatus.MissingBaseVerse;
			if (!exactReferenceInBaseText)
				return TranslationStatus.MismatchedVerses;
			return TranslationStatus.Unfinished;
		}

		/// <summary>
		/// Enumerate base verses
		/// </summary>
		/// <param name="reference">Reference range of desired verses</param>
		/// <param name="singleChapter">If true, limits verses to chapter of reference; false to book.</param>
		/// <param name="targetVersification">Versification that we want to map to</param>
		/// <returns></returns>
		public IEnumerable<VerseUsfm> GetStoredBaseUsfm(VerseRef reference,
			bool singleChapter, ScrVers targetVersification)
		{
			foreach (DerivedTranslationVerse verse in data.VerseList.Values)
			{
				if (verse.Reference.Book != reference.Book)
					continue;
				if (singleChapter && verse.Reference.Chapter != reference.Chapter)
					continue;
				// Clones before changing versification so the stored key in unknown versification
				// is left untouched.
				VerseRef mappedRef = verse.Reference.Clone();
				mappedRef.Versification = targetVersification;
				yield return new VerseUsfm(mappedRef, verse.BaseText);
			}
		}

		/// <summary>
		/// Gets the stored base text verses (USFM text and reference).
		/// </summary>
		/// <returns>Enumeration of verses</returns>
		public IEnumerable<KeyValuePair<VerseRef, string>> GetStoredBaseUsfmByVerse()
		{
			return data.VerseList.Select(pair => new KeyValuePair<VerseRef, string>(pair.Key, pair.Value.BaseText));
		}

		/// <summary>
		/// Removes the stored status for a given verse.
		/// </summary>
		/// <param name="reference"></param>
		public void ClearStatus(VerseRef reference)
		{
			// The lock is taken before changes to data; Save in the manager persists them.
			ObtainWriteLock();
			data.VerseList.Remove(EnsureUnknownVersification(reference));
		}

		/// <summary>
		/// Set the status for a given verse to finished
		/// </summary>
		/// <param name="reference">The verse refrence of the text to mark as finished</param>
		/// <param name="derivedText">Text of the verse in the derived translation</param>
		/// <param name="baseText">Text of the verse in the base translation</param>
		public void MarkFinished(VerseRef reference, string derivedText, string baseText)
		{
			ObtainWriteLock();
			if (derivedText == null)
				return;
			// Trimmed so trailing whitespace edits do not change the hash; GetStatus trims the
			// same way.
			derivedText = derivedText.TrimEnd();
			string hashText = StringUtils.FindHashBase64(derivedText, hashMaxCharCount);
			reference = EnsureUnknownVersification(reference);
			DerivedTranslationVerse verse = data.Find(reference);
			if (verse != null)
			{
				verse.BaseText = baseText;
				verse.DerivedHash = hashText;
			}
			else
			{
				// Cloned so later changes to the caller's reference cannot alter the sorted key.
				VerseRef verseRef = reference.Clone();
				data.VerseList.Add(verseRef, new DerivedTranslationVerse(
				 	verseRef, hashText, baseText));
			}
		}

		/// <summary>
		/// Ensures that the reference given is in unknown versification, which is the
		/// way we write to file.
		/// </summary>
		/// <param name="reference"></param>
		/// <returns></returns>
		private static VerseRef EnsureUnknownVersification(VerseRef reference)
		{
			if (reference.Versification != ScrVers.Unknown)
			{
				// Cloned so the caller's reference keeps its versification.
				reference = reference.Clone();
				reference.Versification = ScrVers.Unknown;
			}
			return reference;
		}
	}
}
