/*
 * Produces a word-level diff between two USFM texts as a single merged token list. DiffUsfm
 * tokenizes both texts, splits text tokens into words and separator characters, diffs the two
 * arrays and tidies the change list. It then walks version 1, emitting unchanged tokens as None
 * and each change as its removed tokens followed by its added tokens from version 2. Adjacent text
 * tokens with the same op are then joined, and VerifyTokens checks that both original texts can be
 * rebuilt from the result. Every DiffToken carries a fresh GUID Id, which DiffToXml writes as
 * diffid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Synozo.UsfmDiff
{
    public class DiffToken
    {
        public UsfmToken Token;
        public DiffTokenOps Op;
        public string Id;
        public DiffToken(UsfmToken token, DiffTokenOps op)
        {
            Token = token;
            Op = op;
            // A new Id is generated per instance, so tokens rebuilt by CombineDiffTokens get ids
            // distinct from the word tokens they replace.
            Id = Guid.NewGuid().ToString();
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Op, Token);
        }

        public static List<DiffToken> DiffUsfm(ScrStylesheet scrStylesheet, CharacterCategorizer charCat, string usfm1, string usfm2)
        {
            // Tokenize both versions of the text
            List<UsfmToken> usfmTokens1 = UsfmToken.Tokenize(scrStylesheet, usfm1, false);
            List<UsfmToken> usfmTokens2 = UsfmToken.Tokenize(scrStylesheet, usfm2, false);
            // Now split the text tokens into words
            usfmTokens1 = SplitUsfmTokens(charCat, usfmTokens1);
            usfmTokens2 = SplitUsfmTokens(charCat, usfmTokens2);
            // Each diff item describes one change: a run of deletedA tokens from StartA in version
            // 1 is replaced by insertedB tokens from StartB in version 2.
            var diff = Utilities.DiffEngine.Diff<UsfmToken>(usfmTokens1.ToArray(), usfmTokens2.ToArray());
            //Fix problem with there being an extra space at the end
            for (int i = 0; i < diff.Length; ++i)
            {
                // When exactly one token separates this change from the next in version 1, and
                // that token is whitespace-only text, it is absorbed into this change as one
                // removal plus one insertion. The inserted token is the matching one in version 2,
                // since tokens between changes are equal in both versions. Example: StartA 4,
                // deletedA 2, next StartA 7, and token 6 is a space, so deletedA becomes 3 and the
                // two changes now touch, letting the merge step below join them.
                if (i < diff.Length - 1
                    && diff[i].StartA + diff[i].deletedA == diff[i + 1].StartA - 1
                    && usfmTokens1[diff[i + 1].StartA - 1].Text != null
                    && usfmTokens1[diff[i + 1].StartA - 1].Text.Trim() == "")
                {
                    diff[i].deletedA++;
                    diff[i].insertedB++;
                }
            }
            // Now merge multiple changes into a single change
            List<Utilities.DiffEngine.Item> newDiff = new List<Utilities.DiffEngine.Item>(diff.Length);
            for (int i = 0; i < diff.Length; ++i)
            {
                // A change that starts exactly where the previous one ended, in both versions, is
                // folded into the last merged item by summing deletions and insertions. For
                // example (StartA 3, del 3, StartB 3, ins 2) followed by (6, 1, 5, 1) becomes (3,
                // 4, 3, 3).
                if (i > 0
                    && diff[i].StartA == (diff[i - 1].StartA + diff[i - 1].deletedA)
                    && diff[i].StartB == (diff[i - 1].StartB + diff[i - 1].insertedB))
                {
                    Utilities.DiffEngine.Item change = new Utilities.DiffEngine.Item();
                    change.StartA = newDiff[newDiff.Count - 1].StartA;
                    change.StartB = newDiff[newDiff.Count - 1].StartB;
                    change.deletedA = newDiff[newDiff.Count - 1].deletedA + diff[i].deletedA;
                    change.insertedB = newDiff[newDiff.Count - 1].insertedB + diff[i].insertedB;
                    newDiff[newDiff.Count - 1] = change;
                }
                else
                {
                    newDiff.Add(diff[i]);
                }
            }
            diff = newDiff.ToArray();

            // Transform the diff to diffTokens
            List<DiffToken> diffTokens = new List<DiffToken>();
            // Position in version 1. Version 2 tokens are taken only from inserted runs, so every
            // unchanged token comes from version 1.
            int curUsfm1Index = 0;
            for (int i = 0; i < diff.Length; ++i)
            {
                Utilities.DiffEngine.Item change = diff[i];
                // Add all the tokens in usfm1 that are before the beginning of the change
                for (; curUsfm1Index < change.StartA; ++curUsfm1Index)
                {
                    diffTokens.Add(new DiffToken(usfmTokens1[curUsfm1Index], DiffTokenOps.None));
                }
                // Add all the deleted items
                for (int j = 0; j < change.deletedA; ++j)
                {
                    diffTokens.Add(new DiffToken(usfmTokens1[change.StartA + j], DiffTokenOps.Remove));
                }
                // Add all the inserted items
                for (int j = 0; j < change.insertedB; ++j)
                {
                    diffTokens.Add(new DiffToken(usfmTokens2[change.StartB + j], DiffTokenOps.Add));
                }
                // Skip over the deleted items
                curUsfm1Index += change.deletedA;
            }
            // Add all the tokens after the last change
            for (; curUsfm1Index < usfmTokens1.Count; ++curUsfm1Index)
            {
                diffTokens.Add(new DiffToken(usfmTokens1[curUsfm1Index], DiffTokenOps.None));
            }
            // Now combine adjacent text tokens into a single token
            List<DiffToken> combinedDiffTokens = CombineDiffTokens(diffTokens);
            // Verification runs on the combined list, so it checks exactly what is returned.
            VerifyTokens(scrStylesheet, usfm1, usfm2, combinedDiffTokens);

            return combinedDiffTokens;
        }

        /// <summary>
        /// Rebuilds the old text from every token not marked Add and the new text from every token
        /// not marked Remove, then normalizes all four strings with the same stylesheet. If either
        /// rebuilt text differs from its normalized original, both inputs are traced and a failure
        /// is reported through Trace. The token list itself is neither changed nor rejected.
        /// </summary>
        private static void VerifyTokens(ScrStylesheet scrStylesheet, string usfm1, string usfm2, List<DiffToken> tokens)
        {
            StringBuilder oldUsfm = new StringBuilder();
            StringBuilder newUsfm = new StringBuilder();
            foreach (DiffToken token in tokens)
            {
                if (token.Op != DiffTokenOps.Remove)
                    newUsfm.Append(token.Token.ToUsfm());
                if (token.Op != DiffTokenOps.Add)
                    oldUsfm.Append(token.Token.ToUsfm());
            }
            string testUsfm1 = UsfmToken.NormalizeUsfm(scrStylesheet, oldUsfm.ToString(), false);
            string testUsfm2 = UsfmToken.NormalizeUsfm(scrStylesheet, newUsfm.ToString(), false);
            string normalizedUsfm1 = UsfmToken.NormalizeUsfm(scrStylesheet, usfm1, false);
            string normalizedUsfm2 = UsfmToken.NormalizeUsfm(scrStylesheet, usfm2, false);
            if (testUsfm1 != normalizedUsfm1 || testUsfm2 != normalizedUsfm2)
            {
                Trace.TraceInformation("Usfm1:\r\n{0}", usfm1);
                Trace.TraceInformation("Usfm2:\r\n{0}", usfm2);
                Trace.Fail("Diff engine failure");
            }
        }

        /// <summary>
        /// Split the text tokens into single words
        /// </summary>
        /// <param name="charCat"></param>
        /// <param name="usfmTokens"></param>
        /// <returns></returns>
        private static List<UsfmToken> SplitUsfmTokens(CharacterCategorizer charCat, List<UsfmToken> usfmTokens)
        {
            List<UsfmToken> newTokens = new List<UsfmToken>();
            foreach (UsfmToken tok in usfmTokens)
            {
                if (tok.Type == UsfmTokenType.Text)
                {
                    StringBuilder word = new StringBuilder();
                    for (int i = 0; i < tok.Text.Length; ++i)
                    {
                        // Letters, word-medial punctuation and digits accumulate into the current
                        // word unless the categorizer treats the character as a word on its own.
                        // Any other character flushes the pending word and becomes a one-character
                        // token. For example, if letters are word-forming and comma and space are
                        // not, "Hi, you" splits into "Hi", ",", " ", "you".
                        if ((charCat.IsWordFormingCharacter(tok.Text[i])
                            || charCat.IsWordMedialPunctuation(tok.Text[i])
                            || char.IsDigit(tok.Text[i]))
                            && !charCat.IsSingleCharacterWord(tok.Text[i]))
                        {
                            word.Append(tok.Text[i]);
                        }
                        else
                        {
                            if (word.Length > 0)
                            {
                                newTokens.Add(new UsfmToken(UsfmTokenType.Text, null, word.ToString(), null, new string[0]));
                                word = new StringBuilder();
                            }
                            newTokens.Add(new UsfmToken(UsfmTokenType.Text, null, tok.Text.Substring(i, 1), null, new string[0]));
                        }
                    }
                    // Flush the word left at the end of the text.
                    if (word.Length > 0)
                        newTokens.Add(new UsfmToken(UsfmTokenType.Text, null, word.ToString(), null, new string[0]));
                }
                else
                {
                    // Non-text tokens pass through unchanged.
                    newTokens.Add(tok);
                }
            }
            return newTokens;
        }

        /// <summary>
        /// Combine adjacent text tokens into a single token
        /// </summary>
        /// <param name="diffTokens"></param>
        /// <returns></returns>
        private static List<DiffToken> CombineDiffTokens(List<DiffToken> diffTokens)
        {
            List<DiffToken> newTokens = new List<DiffToken>();
            int curIndex = 0;
            while (curIndex < diffTokens.Count)
            {
                // A text run ends at the first non-text token or change of op, so removed and
                // added text stay separate. For example None "a", None " ", Remove "b" gives None
                // "a " and Remove "b".
                if (diffTokens[curIndex].Token.Type == UsfmTokenType.Text)
                {
                    DiffTokenOps curOp = diffTokens[curIndex].Op;
                    StringBuilder text = new StringBuilder();
                    for (; curIndex < diffTokens.Count; ++curIndex)
                    {
                        if (diffTokens[curIndex].Token.Type != UsfmTokenType.Text
                            || diffTokens[curIndex].Op != curOp)
                        {
                            break;
                        }
                        text.Append(diffTokens[curIndex].Token.Text);
                    }
                    newTokens.Add(new DiffToken(new UsfmToken(UsfmTokenType.Text, null, text.ToString(), null, new string[0]), curOp));
                }
                else
                {
                    newTokens.Add(diffTokens[curIndex]);
                    ++curIndex;
                }
            }
            return newTokens;
        }
    }
}
