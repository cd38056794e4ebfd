using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Synozo.ScriptureEditor;
using Utilities;

namespace Synozo.DerivedTranslation
{
	/// <summary>
	/// Contains all the logic for tracking which verses in a derived translation
	/// should be considered translated.
	/// </summary>
	public sealed class DerivedTranslationManager : IGetText
	{
		private readonly UsfmPane usfmPane;
		private readonly ScrText derivedScrText;
		private readonly ScrText baseScrText;
		private readonly DerivedTranslationVerseFile derivedStatusFile;

		/// <summary>
		/// Event fired when the Derived Translation Status logic detects a significant change.
		/// This event informs the ScriptureEditor that it should refresh it's
		/// sidebar.
		/// </summary>
		public event Action<string> StatusUpdated;

		/// <summary>
		/// Event fired when the text in the pane changes, or when the Derived 
		/// Translations status changes. The args are null in the latter case.
		/// </summary>
		public event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>
		/// Allocate and initialize a new instance of the derived translation 
		/// manager. This constructor requires a <see cref="ScrText"/> with a
		/// TranslationType of DerivedProject.
		/// </summary>
		public DerivedTranslationManager(
			ScrText derivedScrText, UsfmPane usfmPane)
		{
			// Fails fast when the base is missing, so every later method can use baseScrText
			// without a null check.
			this.baseScrText = derivedScrText.TranslationInfo.BaseScrText;
			if (this.baseScrText == null)
				throw new ArgumentException("Derived Scripture text must have a valid base translation");

			this.derivedScrText = derivedScrText;
			this.usfmPane = usfmPane;
			this.derivedStatusFile =
				DerivedTranslationVerseFile.Get(derivedScrText.Name);
		}

		/// <summary />
		public ScrText DerivedScrText
		{
			get { return derivedScrText; }
		}

		/// <summary />
		public ScrText BaseScrText
		{
			get { return baseScrText; }
		}

		/// <summary />
		public VerseRef GetPrevUnfinishedVerse(VerseRef reference)
		{
			IEnumerable<VerseUsfm> derived = derivedScrText.Parser.VerseUsfmBefore(reference);
			IEnumerable<VerseUsfm> baseUsfm = baseScrText.Parser.VerseUsfmBefore(reference);

			// Going backwards, the larger of two mismatched references is the nearer one to
			// return.
			return GetNextUnfinishedReference(derived, baseUsfm, (dv, bv) => dv > bv);
		}

		/// <summary />
		public VerseRef GetNextUnfinishedVerse(VerseRef reference)
		{
			// Starts after the last verse of a range such as 3-5, so the current range itself is
			// not returned again.
			reference = reference.AllVerses().Last();

			IEnumerable<VerseUsfm> derived = derivedScrText.Parser.VerseUsfmAfter(reference);
			IEnumerable<VerseUsfm> baseUsfm = baseScrText.Parser.VerseUsfmAfter(reference);

			// Going forwards, the smaller of two mismatched references is the nearer one.
			return GetNextUnfinishedReference(derived, baseUsfm, (dv, bv) => dv < bv);
		}

		/// <summary>
		/// Mark whole book as done.
		/// </summary>
		/// <param name="bookReference"></param>
		public void MarkBookAsFinished(VerseRef bookReference)
		{
			VerseRef vr = bookReference.Clone();
			vr.ChapterNum = 1;
			// Verse 0 of chapter 1 covers the book introduction before any chapter marker.
			vr.VerseNum = 0;

			// Book marking passes false, so only verses with an exact single base match are
			// marked; the file is saved once at the end.
			MarkAsFinishedInternal(vr, derivedScrText.Parser.GetVerseTokens(vr, true, true), false);

			foreach (UsfmToken tok in derivedScrText.Parser.GetUsfmTokens(vr, false, true))
			{
				if (tok.Type == UsfmTokenType.Chapter)
				{
					// Verse 0 of each chapter covers chapter heading material before the first
					// verse.
					vr.Chapter = tok.Data[0];
					vr.VerseNum = 0;
					MarkAsFinishedInternal(vr, derivedScrText.Parser.GetVerseTokens(vr, true, true), false);
				}
				else if (tok.Type == UsfmTokenType.Verse)
				{
					vr.Verse = tok.Data[0];
					MarkAsFinishedInternal(vr, derivedScrText.Parser.GetVerseTokens(vr, true, true), false);
				}
			}
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		/// <summary>
		/// Mark whole chapter as done.
		/// </summary>
		/// <param name="chapReference"></param>
		public void MarkChapterAsFinished(VerseRef chapReference)
		{
			// Only mark it if we can edit it
			if (!ProjectUser.CanEdit(derivedScrText, chapReference.Book, chapReference.Chapter))
				return;

			// Verse int.MaxValue used as the end bound takes in every verse of the chapter.
			MarkRangeAsFinished(
				new VerseRef(chapReference.BookNum, chapReference.ChapterNum, 0,
					chapReference.Versification),
				new VerseRef(chapReference.BookNum, chapReference.ChapterNum,
					int.MaxValue, chapReference.Versification));
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		/// <summary>
		/// Mark verse as done.
		/// </summary>
		/// <param name="reference"></param>
		public void MarkAsFinished(VerseRef reference)
		{
			// Prefers the unsaved pane text so the hash matches what the user sees; null falls
			// back to the stored text.
			string usfm = (usfmPane == null) ? null : usfmPane.Usfm;
			MarkAsFinishedInternal(reference,
				GetDerivedVerseTokens(reference, usfm, false), true);
			derivedStatusFile.Save();            
			OnStatusUpdated();
		}

		/// <summary />
		public void MarkRangeAsFinished(VerseRef startRef, VerseRef endRef)
		{
			// A range always needs whole-book text for tokenizing, so without a pane the stored
			// book is loaded.
			string usfm = (usfmPane == null)
				? derivedScrText.GetText(startRef.BookNum) : usfmPane.Usfm;

			foreach (VerseTokens vt in
				derivedScrText.Parser.GetVerseTokensList(
				UsfmToken.Tokenize(derivedScrText, startRef.BookNum, usfm),
					startRef, endRef, true))
			{
				MarkAsFinishedInternal(vt.VerseRef, vt, false);
			}

			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		/// <summary />
		public void ClearStatus(VerseRef reference)
		{
			derivedStatusFile.ClearStatus(reference);
			derivedStatusFile.Save();
			OnStatusUpdated();
		}
        
		/// <summary />
		[SuppressMessage("Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope", Justification = "VerseTokens does not implement IDispose")]
		public TranslationStatus GetStatus(VerseRef reference, string derivedUsfm)
		{
            // Verses with no text tokens are reduced to empty tokens, matching how
            // MarkAsFinishedInternal hashes them.
            VerseTokens derivedTokens = GetVerseTokensForNonEmptyVerse(
                GetDerivedVerseTokens(reference, derivedUsfm, true));
		    string derived = derivedTokens == null ? null : derivedTokens.Usfm;

            bool exactReferenceInBase;
            bool foundAllReferencesInBase;
            string baseText = GetBaseUsfm(reference, out exactReferenceInBase, out foundAllReferencesInBase);

            // This doesn't match exactly what's stored, but it's close
            // and eventually the old value will be removed anyway. It's just
            // more efficient to trim the derived text earlier.
            derived = derived == null ? null : derived.TrimEnd();

            TranslationStatus result = derivedStatusFile.GetStatus(reference,
                derived, baseText, exactReferenceInBase, foundAllReferencesInBase);

            // Temporary check for old hashing algorithm, if new hash not found
            if (result != TranslationStatus.Finished && result != TranslationStatus.Outdated)
            {
                // Retries with the untrimmed text so verses hashed before trimming was added still
                // report their stored status.
                TranslationStatus test = derivedStatusFile.GetStatus(reference,
                    derivedTokens == null ? null : derivedTokens.Usfm, baseText,
                    exactReferenceInBase, foundAllReferencesInBase);
                if (test == TranslationStatus.Finished || test == TranslationStatus.Outdated)
                    return test;
            }

            return result;
		}

	    /// <summary>
		/// Get the text of derived verses out of the derived text verses
		/// </summary>
		[SuppressMessage("Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope", Justification =
			"No IDisposable objects are used in whole function")]
		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			StringBuilder sb = new StringBuilder();
			// Get VerseUsfm lists in parallel
			IEnumerator<VerseUsfm> derivedVerses
				= derivedStatusFile.GetStoredBaseUsfm(vref, singleChapter,
					derivedScrText.Versification).GetEnumerator();
			IEnumerator<VerseUsfm> baseVerses =
				baseScrText.Parser.VerseUsfm(vref, singleChapter, doMapIn).GetEnumerator();
			// Merges two reference-ordered streams: stored base text for finished verses wins over
			// current base text.
			bool baseContinues = baseVerses.MoveNext();
			bool derivedContinues = derivedVerses.MoveNext();
			VerseRef lastVerseAdded = null;
			while (baseContinues || derivedContinues)
			{
				if (!baseContinues)
				{
					// Done with base (we might be past end or vref prematurely)
					sb.Append(derivedVerses.Current.Usfm);
					derivedContinues = derivedVerses.MoveNext();
				}
				else if (!derivedContinues)
				{
					// Done with derived
					VerseRef baseVerse = baseVerses.Current.VerseRef;
					// Skips base verses already covered by a derived range, e.g. base 5 after a
					// derived 4-6.
					if (!baseVerse.OverlapsAny(lastVerseAdded))
						sb.Append(baseVerses.Current.Usfm);
					baseContinues = baseVerses.MoveNext();
				}
				else
				{
					// Compare verse refs
					VerseRef baseVerse = baseVerses.Current.VerseRef;
					VerseRef derivedVerse = derivedVerses.Current.VerseRef;
					int comparisonResult = baseVerse.CompareTo(derivedVerse);
					if (comparisonResult == 0)
					{
						// Equal! Use derived USFM and continue.
						sb.Append(derivedVerses.Current.Usfm);
						lastVerseAdded = derivedVerse;
						derivedContinues = derivedVerses.MoveNext();
						baseContinues = baseVerses.MoveNext();
					}
					else if (comparisonResult < 0)
					{
						// Base reference is smaller
						// If not overlapped by editible derived text, use base USFM.
						// In any case, advance the base.
						VerseRef baseRef = baseVerses.Current.VerseRef;
						// Also checks the upcoming derived verse so base text is not emitted for a
						// verse a later derived range will cover.
						if (!baseRef.OverlapsAny(lastVerseAdded, derivedVerse))
							sb.Append(baseVerses.Current.Usfm);
						baseContinues = baseVerses.MoveNext();
					}
					else
					{
						// Derived reference is smaller. Use derived USFM
						// and advance derived.
						sb.Append(derivedVerses.Current.Usfm);
						lastVerseAdded = derivedVerse;
						derivedContinues = derivedVerses.MoveNext();
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Get the past edit translation USFM for the given reference.
		/// </summary>
		/// <param name="reference">The verse reference in question</param>
		/// <param name="usfm">The USFM to check against. If null, use the pane</param>
		/// <param name="usfmIsSingleVerse"><see langword="true"/> if <paramref
		/// name="usfm"/> is expected to contain only a single verse, <see
		/// langword="false"/> if it could contain more.</param>
		/// <returns>USFM or null if there's nothing there</returns>
		private VerseTokens GetDerivedVerseTokens(VerseRef reference, string usfm, bool usfmIsSingleVerse)
		{
			if (usfm == null)
				return derivedScrText.Parser.GetVerseTokens(reference, true, true);

			List<UsfmToken> tokens = UsfmToken.Tokenize(derivedScrText, reference.BookNum, usfm);
	        // A single-verse string is wrapped as is; otherwise the verse is picked out of the
	        // larger text.
	        return usfmIsSingleVerse
	                   ? new VerseTokens(reference, tokens)
	                   : derivedScrText.Parser.GetVerseTokens(tokens, reference, true);
		}

		private void OnStatusUpdated()
		{
			if (StatusUpdated != null)
				StatusUpdated(derivedScrText.Name);
		}

		/// <summary>
		/// Get the base text for a given reference.
		/// </summary>
		/// <param name="reference">The reference to fetch</param>
		/// <param name="exactReferenceInBase"><c>True</c> if this reference exactly indexes a
		/// single verse in base text, otherwise <c>False</c></param>
        /// <param name="foundAllReferencesInBase"><c>True</c> if all references are present
        /// in base text. That is, no verses in the requested reference are missing.</param>
		/// <returns>USFM or null</returns>
		[SuppressMessage("Microsoft.Reliability",
			"CA2000:Dispose objects before losing scope", Justification =
			"No IDisposable objects are used in the method")]
		private string GetBaseUsfm(VerseRef reference, out bool exactReferenceInBase,
            out bool foundAllReferencesInBase)
		{
		    List<UsfmToken> tokens = baseScrText.Parser.GetUsfmTokens(reference, true, true);
			IEnumerable<VerseTokens> baseVerses = baseScrText.Parser.GetVerseTokensList(
                tokens, reference, reference, false);

			StringBuilder usfm = new StringBuilder();
			int versesFound = 0;
			bool multrefPresent = false;
			// Each base verse covering a verse of the request removes it; anything left over is
			// missing from the base.
			HashSet<VerseRef> verseBits = new HashSet<VerseRef>(reference.AllVerses());
			foreach (VerseTokens tokens2 in baseVerses)
			{
				if (VerseRef.AreOverlappingVersesRanges(tokens2.VerseRef, reference))
				{
					versesFound++;
					foreach (VerseRef refy in tokens2.VerseRef.AllVerses())
					{
						// HashSet.Remove returns true if the verse was present to be removed
						if (!verseBits.Remove(refy))
							multrefPresent = true;
					}
					if (tokens2.Tokens.Any(t => t.Type == UsfmTokenType.Text))
						usfm.Append(tokens2.Usfm);  // No text -> empty verses -> hash problems
				}
            }

            foundAllReferencesInBase = verseBits.Count == 0;
            // Exact means one base unit covering exactly the requested verses, e.g. derived 4-5
            // against base 4-5 but not base 4 and 5.
            exactReferenceInBase = versesFound == 1 && foundAllReferencesInBase &&
                !multrefPresent;
			// Null means no base verse at all, while an empty string means the base verses hold no
			// text.
			return versesFound == 0 ? null : usfm.ToString();
		}


		/// <summary>
		/// Given verse tokens, if verse is not empty (contains no non-text verse content), returns the tokens
		/// Otherwise, returns empty verse tokens for the current reference
		/// </summary>
		/// <param name="tokens"></param>
		/// <returns></returns>
		private static VerseTokens GetVerseTokensForNonEmptyVerse(VerseTokens tokens)
		{
			if (tokens == null)
				return null;
			if (!tokens.Tokens.Any(t => t.Type == UsfmTokenType.Text))
				return new VerseTokens(tokens.VerseRef);
			return tokens;
		}

		/// <summary>
		/// Mark as the derived translation of this reference as finished
		/// </summary>
		/// <param name="reference"></param>
		/// <param name="derivedTokens"></param>
        /// <param name="allowInexactBaseReferences"></param>
        private void MarkAsFinishedInternal(VerseRef reference, VerseTokens derivedTokens,
            bool allowInexactBaseReferences)
		{
			if (!ProjectUser.CanEdit(derivedScrText, reference.Book, reference.Chapter))
				return;

			derivedTokens = GetVerseTokensForNonEmptyVerse(derivedTokens);
			// Returns when the derived tokens are null, so no status entry is ever
			// written for them.
			if (derivedTokens == null)
				return;
            bool exactReferenceInBase;
            bool foundAllReferencesInBase;
            string baseTokens = GetBaseUsfm(reference, out exactReferenceInBase, out foundAllReferencesInBase);
			// Never marks against empty base text or a base that lacks part of the range, since
			// the stored base text would not cover it.
			if (string.IsNullOrEmpty(baseTokens) || !foundAllReferencesInBase)
				return;
			
            // In USFM editor, we always allow an "inexact" reference
            // In ORC editor, only allow it when the reference we're marking finished is inexact too
            if (!allowInexactBaseReferences && !exactReferenceInBase)
                return;

			derivedStatusFile.MarkFinished(reference, derivedTokens.Usfm, baseTokens);
		}

		/// <summary>
		/// Get the next unfinished verse given two enumerations of VerseUsfm
		/// </summary>
		/// <param name="derivedEnumerable"></param>
		/// <param name="baseEnumerable"></param>
		/// <param name="notEqualDerivedChoice">This function should return true if the derived
		/// reference should be chosen if the derived and base references don't match, or <see langword="false"/> if the
		/// base reference should be chosen. Function takes two precondition references (derived, base).</param>
		/// <returns>The next unfinished verse or 
		/// <c>null</c> if all verses in derived are finished</returns>
		private VerseRef GetNextUnfinishedReference(IEnumerable<VerseUsfm> derivedEnumerable,
		                                            IEnumerable<VerseUsfm> baseEnumerable,
		                                            Func<VerseRef, VerseRef, bool> notEqualDerivedChoice)
		{
			var derivedIter = derivedEnumerable.GetEnumerator();
			var baseIter = baseEnumerable.GetEnumerator();

			// The derived and base streams are stepped together one verse at a time, so they must
			// start at the same point.
			while (derivedIter.MoveNext() && derivedIter.Current != null)
			{
				VerseRef candidateRef = derivedIter.Current.VerseRef;

				// Running out of base verses while derived continues makes the current derived
				// verse the answer.
				if (!baseIter.MoveNext() || baseIter.Current == null)
				{
					// base must end sooner than our last verse. This could happen if, for
					// example, the base is translated far more than the derived. In this case
					// all base verses have already been verified and we return the 
					// candidate reference.
					return candidateRef;
				}
				
				VerseRef baseRef = baseIter.Current.VerseRef;
				// Compare their names
				if (!candidateRef.Equals(baseRef))
				{
					// Skip the verse if the caller says to skip
					if (!notEqualDerivedChoice(candidateRef, baseRef))
						return baseRef;
					return candidateRef;
				}

				// Check if the references are unfinished
				if (GetStatus(candidateRef, null).IsUnfinished())
				{
					return candidateRef;
				}
			}

			// Derived translation texts end when or before the base text,
			// because untranslated verses are not retained. If the derived
			// enumeration is complete and there are more base verses,
			// return the next one.
			if (baseIter.MoveNext() && baseIter.Current != null)
			{
				return baseIter.Current.VerseRef;
			}
			return null;
		}
	}
}
