using System;

namespace Utilities
{
	/// <summary>
	/// Re-finds a selection in text that has been edited since the selection was made, from the
	/// selected text and the text that stood before and after it. StringUtils.MatchContexts and
	/// MatchAndReviseContexts rest on it.
	/// Where the selected text still occurs, the occurrence whose surroundings agree best with the
	/// saved contexts wins (ties go to the one nearest the old position). Where the selected text
	/// itself was edited, the selection becomes what now stands between the two contexts.
	/// </summary>
	internal class ContextMatcher
	{
		/// <summary>The furthest (in characters) the contexts may stand apart when the selection is re-derived from them.</summary>
		private const int maxRederivedLength = 1000;

		private readonly string text;
		private readonly string contextBefore;
		private readonly string selection;
		private readonly string contextAfter;
		private readonly bool[] okay;
		private readonly bool maintainWordBoundaries;
		private readonly int positionBefore;

		/// <param name="okay">null, or for each position of the text (0 to its length) whether a
		/// selection may start or end there</param>
		/// <param name="positionBefore">where the selection started before the edit</param>
		public ContextMatcher(string text, string contextBefore, string selection, string contextAfter,
			bool[] okay, bool maintainWordBoundaries, int positionBefore)
		{
			this.text = text ?? "";
			this.contextBefore = contextBefore ?? "";
			this.selection = selection ?? "";
			this.contextAfter = contextAfter ?? "";
			this.okay = okay;
			this.maintainWordBoundaries = maintainWordBoundaries;
			this.positionBefore = positionBefore;
		}

		/// <summary>
		/// Finds the selection. When it can't be found, both positions are the old position
		/// (kept inside the text), and false is returned.
		/// </summary>
		public bool Match(out int start, out int end)
		{
			if (Find(contextBefore, selection, contextAfter, positionBefore, out start, out end))
				return true;
			start = end = Math.Max(0, Math.Min(positionBefore, text.Length));
			return false;
		}

		/// <summary>
		/// Finds the selection, first from the revised contexts and selection (a previous
		/// recalculation) and then from the original ones. When found, the revised strings and
		/// positions describe the selection in the text and true is returned; otherwise the
		/// start position is set to 0 and false is returned.
		/// </summary>
		public bool MatchAndRevise(string currentText, ref string contextBeforeRevised, ref string selectionRevised,
			ref string contextAfterRevised, bool[] okayRevised, ref int positionBeforeRevised, out int positionAfterRevised)
		{
			int start, end;
			bool found = Find(contextBeforeRevised ?? "", selectionRevised ?? "", contextAfterRevised ?? "",
				positionBeforeRevised, out start, out end);
			if (!found)
				found = Find(contextBefore, selection, contextAfter, positionBefore, out start, out end);
			if (!found)
			{
				positionBeforeRevised = 0;
				positionAfterRevised = 0;
				return false;
			}

			if (maintainWordBoundaries)
			{
				// Widen the selection so that it neither starts nor ends inside a word.
				while (start > 0 && IsWordChar(text[start - 1]) && start < text.Length && IsWordChar(text[start]) && Allowed(start - 1))
					start--;
				while (end < text.Length && end > 0 && IsWordChar(text[end - 1]) && IsWordChar(text[end]) && Allowed(end + 1))
					end++;
			}

			int beforeStart = Math.Max(0, start - contextBefore.Length);
			contextBeforeRevised = text.Substring(beforeStart, start - beforeStart);
			selectionRevised = text.Substring(start, end - start);
			contextAfterRevised = text.Substring(end, Math.Min(contextAfter.Length, text.Length - end));
			positionBeforeRevised = start;
			positionAfterRevised = end;
			return true;
		}

		private bool Find(string before, string sel, string after, int hint, out int start, out int end)
		{
			start = end = -1;
			int bestScore = -1;
			int bestDistance = int.MaxValue;

			// 1. The selected text still occurs: rate each occurrence by its surroundings. An
			// empty selection is an insertion point; every position is a candidate then.
			if (sel.Length > 0 || before.Length > 0 || after.Length > 0)
			{
				for (int p = 0; p + sel.Length <= text.Length; p++)
				{
					if (sel.Length > 0)
					{
						p = text.IndexOf(sel, p, StringComparison.Ordinal);
						if (p < 0)
							break;
					}
					if (!Allowed(p) || !Allowed(p + sel.Length))
						continue;
					int score = CommonSuffix(before, p) + CommonPrefix(after, p + sel.Length);
					// An insertion point must agree with at least one of its contexts.
					if (sel.Length == 0 && score == 0)
						continue;
					Consider(p, p + sel.Length, score, hint, ref start, ref end, ref bestScore, ref bestDistance);
				}
			}
			if (start >= 0)
				return true;

			// 2. The selected text was edited: take what stands between the two contexts.
			if (before.Length == 0 || after.Length == 0)
				return false;
			for (int b = text.IndexOf(before, StringComparison.Ordinal); b >= 0;
				b = text.IndexOf(before, b + 1, StringComparison.Ordinal))
			{
				int selStart = b + before.Length;
				int a = text.IndexOf(after, selStart, StringComparison.Ordinal);
				if (a < 0)
					break;
				if (a - selStart > maxRederivedLength || !Allowed(selStart) || !Allowed(a))
					continue;
				Consider(selStart, a, 0, hint, ref start, ref end, ref bestScore, ref bestDistance);
			}
			return start >= 0;
		}

		private static void Consider(int candStart, int candEnd, int score, int hint,
			ref int start, ref int end, ref int bestScore, ref int bestDistance)
		{
			int distance = Math.Abs(candStart - hint);
			if (score > bestScore || (score == bestScore && distance < bestDistance))
			{
				start = candStart;
				end = candEnd;
				bestScore = score;
				bestDistance = distance;
			}
		}

		/// <summary>How many characters at the end of context stand just before position p of the text.</summary>
		private int CommonSuffix(string context, int p)
		{
			int n = 0;
			while (n < context.Length && n < p && context[context.Length - 1 - n] == text[p - 1 - n])
				n++;
			return n;
		}

		/// <summary>How many characters at the start of context stand from position p of the text.</summary>
		private int CommonPrefix(string context, int p)
		{
			int n = 0;
			while (n < context.Length && p + n < text.Length && context[n] == text[p + n])
				n++;
			return n;
		}

		private bool Allowed(int position)
		{
			return okay == null || (position >= 0 && position < okay.Length && okay[position]);
		}

		private static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.NonSpacingMark;
		}
	}
}
