/*
 * Builds node lists and small text fragments out of the runtime's default input document,
 * computing each one on first use and caching it in a numbered global slot of the XmlQueryRuntime.
 * Every method follows the same pattern: it checks IsGlobalComputed for its slot, computes and
 * stores the value if needed, then returns the stored value cast to its expected type. The
 * node-list methods walk fixed chains of child elements from the document root, appending every
 * match to a sequence. CompoundRules merges two of those chains through a union iterator fed by
 * NextInPath, a resumable three-level walk. The fragment methods wrap constant strings, or a
 * "Y"/"N" decision in bSuffixingOnly, as text result-tree fragments.
 */
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
public static partial class FxtM3ParserToXAmpleLex {
    /// <summary>
    /// Yields the union of two three-step child paths from the document root: entry, then type,
    /// then one of two rule element names. The left branch uses name index 19 and the right uses
    /// 20, the same paths MoEndoCompounds and MoExoCompounds walk separately. The result is cached
    /// in global slot 8.
    /// </summary>
    private static IList<XPathNavigator> CompoundRules(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      UnionIterator union = default(UnionIterator);
      ElementContentIterator leftEntries = default(ElementContentIterator);
      XPathNavigator leftRoot = null;
      XPathNavigator leftDocument = null;
      ElementContentIterator leftTypes = default(ElementContentIterator);
      ElementContentIterator leftRules = default(ElementContentIterator);
      ElementContentIterator rightEntries = default(ElementContentIterator);
      XPathNavigator rightRoot = null;
      XPathNavigator rightDocument = null;
      ElementContentIterator rightTypes = default(ElementContentIterator);
      ElementContentIterator rightRules = default(ElementContentIterator);
      // Slot 8 is filled only once per runtime, so the walk below runs at most once and later
      // calls just read the stored list.
      if (!runtime.IsGlobalComputed(8)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        // The union iterator pulls nodes from the two branches on demand; each MoveNext result
        // says which branch must supply its next node.
        union.Create(runtime);
        // Both branches start from the root of the default data source, each with its own
        // navigators and iterators, so advancing one never moves the other.
        leftDocument = SyncToNavigator(leftDocument, runtime.ExternalContext.DefaultDataSource);
        leftDocument.MoveToRoot();
        leftRoot = SyncToNavigator(leftRoot, leftDocument);
        leftRoot.MoveToRoot();
        leftEntries.Create(leftRoot, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        // The levels record where each branch's walk stopped, so that NextInPath can resume it on
        // the next request; both start at 1, the entry level.
        int leftLevel = 1;
        int rightLevel = 1;
        // The left branch is primed before the loop so the first MoveNext already has a candidate
        // node.
        XPathNavigator node = NextInPath(runtime, ref leftEntries, ref leftTypes, ref leftRules, ref leftLevel, 19);
        bool done = false;
        // Runs until the union reports NoMoreNodes, which follows once NextInPath has returned
        // null for the branches it was asked to advance.
        while (!done) {
          switch (union.MoveNext(node)) {
            case SetIteratorResult.NoMoreNodes:
              done = true;
              break;
            // The right branch is set up only when the union first asks for it; its level is reset
            // to 1 so the walk starts again at the entry level.
            case SetIteratorResult.InitRightIterator:
              rightDocument = SyncToNavigator(rightDocument, runtime.ExternalContext.DefaultDataSource);
              rightDocument.MoveToRoot();
              rightRoot = SyncToNavigator(rightRoot, rightDocument);
              rightRoot.MoveToRoot();
              rightEntries.Create(rightRoot, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
              rightLevel = 1;
              node = NextInPath(runtime, ref rightEntries, ref rightTypes, ref rightRules, ref rightLevel, 20);
              break;
            case SetIteratorResult.NeedLeftNode:
              node = NextInPath(runtime, ref leftEntries, ref leftTypes, ref leftRules, ref leftLevel, 19);
              break;
            case SetIteratorResult.NeedRightNode:
              node = NextInPath(runtime, ref rightEntries, ref rightTypes, ref rightRules, ref rightLevel, 20);
              break;
            default:
              // Any other result means the union has a node ready; a clone is stored so that later
              // moves of the iterator's navigator cannot change the saved node.
              output.AddClone(union.Current);
              output = seq;
              // The consumed candidate is dropped; the union's next answer decides which branch
              // supplies the next node.
              node = null;
              break;
          }
        }
        // Storing the finished sequence marks slot 8 as computed, so the cast on return depends on
        // this being a node sequence.
        runtime.SetGlobalValue(8, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(8);
    }
    /// <summary>
    /// Returns the next element on the path entries, then children named by index 18, then children
    /// named by ruleName, or null when the path is exhausted. All iterators and the level are
    /// passed by ref so the caller's state carries over between calls. Trace with one entry holding
    /// two types, the first with rules a and b and the second with none: the first call climbs
    /// 1→2→3 and returns a; the second returns b; the third finds no rule, goes to the second type,
    /// finds no rule, no type, no further entry, and returns null.
    /// </summary>
    private static XPathNavigator NextInPath(XmlQueryRuntime runtime, ref ElementContentIterator entries, ref ElementContentIterator types, ref ElementContentIterator rules, ref int level, int ruleName) {
      while (true) {
        // Level 3 hands out rules from the current type, one per call.
        if (level == 3) {
          if (rules.MoveNext()) {
            return rules.Current;
          }
          // With this type's rules used up, control drops to level 2 to try the next type of the
          // same entry.
          level = 2;
        } else if (level == 2) {
          if (types.MoveNext()) {
            // A fresh rule iterator is created under each type before descending, so rules are
            // always read from the current type only.
            rules.Create(types.Current, runtime.GetAtomizedName(ruleName), runtime.GetAtomizedName(1));
            level = 3;
          } else {
            // Once all types of this entry are used up, the walk goes back to the entry level.
            level = 1;
          }
        } else {
          // Any level other than 2 or 3 is treated as the entry level; running out of entries ends
          // the path and yields null.
          if (!entries.MoveNext()) {
            return null;
          }
          // A new type iterator is created for each entry, which restarts the level 2 scan under
          // that entry.
          types.Create(entries.Current, runtime.GetAtomizedName(18), runtime.GetAtomizedName(1));
          level = 2;
        }
      }
    }
    /// <summary>
    /// Returns a text fragment holding a constant string, built once and cached in slot 9. The
    /// sibling methods below repeat this pattern, each with its own constant and its own slot from
    /// 10 to 25.
    /// </summary>
    private static XPathNavigator sBoundRoot(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(9)) {
        // TextRtfConstruction wraps the string as a text result-tree fragment; the second argument
        // is the base URI given to that fragment.
        runtime.SetGlobalValue(9, runtime.TextRtfConstruction("d7f713e4-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(9);
    }
    private static XPathNavigator sBoundStem(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(10)) {
        runtime.SetGlobalValue(10, runtime.TextRtfConstruction("d7f713e7-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(10);
    }
    private static XPathNavigator sCircumfix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(11)) {
        runtime.SetGlobalValue(11, runtime.TextRtfConstruction("d7f713df-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(11);
    }
    private static XPathNavigator sClitic(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(12)) {
        runtime.SetGlobalValue(12, runtime.TextRtfConstruction("c2d140e5-7ca9-41f4-a69a-22fc7049dd2c", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(12);
    }
    private static XPathNavigator sDiscontiguousPhrase(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(13)) {
        runtime.SetGlobalValue(13, runtime.TextRtfConstruction("0cc8c35a-cee9-434d-be58-5d29130fba5b", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(13);
    }
    private static XPathNavigator sEnclitic(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(14)) {
        runtime.SetGlobalValue(14, runtime.TextRtfConstruction("d7f713e1-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(14);
    }
    private static XPathNavigator sInfix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(15)) {
        runtime.SetGlobalValue(15, runtime.TextRtfConstruction("d7f713da-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(15);
    }
    private static XPathNavigator sInfixingInterfix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(16)) {
        runtime.SetGlobalValue(16, runtime.TextRtfConstruction("18d9b1c3-b5b6-4c07-b92c-2fe1d2281bd4", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(16);
    }
    private static XPathNavigator sParticle(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(17)) {
        runtime.SetGlobalValue(17, runtime.TextRtfConstruction("56db04bf-3d58-44cc-b292-4c8aa68538f4", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(17);
    }
    private static XPathNavigator sPhrase(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(18)) {
        runtime.SetGlobalValue(18, runtime.TextRtfConstruction("a23b6faa-1052-4f4d-984b-4b338bdaf95f", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(18);
    }
    private static XPathNavigator sPrefix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(19)) {
        runtime.SetGlobalValue(19, runtime.TextRtfConstruction("d7f713db-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(19);
    }
    private static XPathNavigator sPrefixingInterfix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(20)) {
        runtime.SetGlobalValue(20, runtime.TextRtfConstruction("af6537b0-7175-4387-ba6a-36547d37fb13", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(20);
    }
    private static XPathNavigator sProclitic(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(21)) {
        runtime.SetGlobalValue(21, runtime.TextRtfConstruction("d7f713e2-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(21);
    }
    private static XPathNavigator sRoot(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(22)) {
        runtime.SetGlobalValue(22, runtime.TextRtfConstruction("d7f713e5-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(22);
    }
    private static XPathNavigator sStem(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(23)) {
        runtime.SetGlobalValue(23, runtime.TextRtfConstruction("d7f713e8-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(23);
    }
    private static XPathNavigator sSuffix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(24)) {
        runtime.SetGlobalValue(24, runtime.TextRtfConstruction("d7f713dd-e8cf-11d3-9764-00c04f186933", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(24);
    }
    private static XPathNavigator sSuffixingInterfix(XmlQueryRuntime runtime) {
      if (!runtime.IsGlobalComputed(25)) {
        runtime.SetGlobalValue(25, runtime.TextRtfConstruction("3433683d-08a9-4bae-ae53-2a7798f64068", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(25);
    }
    /// <summary>
    /// Collects, in document order, every element reached by the child path entry, then indices 21,
    /// 22 and 23 from the root, caching the list in slot 26.
    /// </summary>
    private static IList<XPathNavigator> LexEntryInflTypeSlots(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator slotLists = default(ElementContentIterator);
      ElementContentIterator slots = default(ElementContentIterator);
      ElementContentIterator names = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(26)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        // The entry level uses name index 5 and namespace index 1, the same starting step as every
        // other node-list method here.
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          slotLists.Create(entries.Current, runtime.GetAtomizedName(21), runtime.GetAtomizedName(1));
          while (slotLists.MoveNext()) {
            slots.Create(slotLists.Current, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
            while (slots.MoveNext()) {
              names.Create(slots.Current, runtime.GetAtomizedName(23), runtime.GetAtomizedName(1));
              while (names.MoveNext()) {
                // Each match is cloned before being stored because the inner iterator moves its
                // navigator on the next MoveNext.
                output.AddClone(names.Current);
                output = seq;
              }
            }
          }
        }
        runtime.SetGlobalValue(26, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(26);
    }
    /// <summary>
    /// Collects elements along the child path entry, then indices 6 and 7, caching them in slot 27;
    /// an input with no matches yields an empty list, which is still cached.
    /// </summary>
    private static IList<XPathNavigator> PartsOfSpeech(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator parts = default(ElementContentIterator);
      ElementContentIterator names = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(27)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          parts.Create(entries.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
          while (parts.MoveNext()) {
            names.Create(parts.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
            while (names.MoveNext()) {
              output.AddClone(names.Current);
              output = seq;
            }
          }
        }
        runtime.SetGlobalValue(27, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(27);
    }
    /// <summary>
    /// Collects descendants matching a name filter under each element reached by the child path
    /// entry, then index 24; the result is cached in slot 28.
    /// </summary>
    private static IList<XPathNavigator> XAmple(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator bundles = default(ElementContentIterator);
      DescendantIterator categories = default(DescendantIterator);
      if (!runtime.IsGlobalComputed(28)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          bundles.Create(entries.Current, runtime.GetAtomizedName(24), runtime.GetAtomizedName(1));
          while (bundles.MoveNext()) {
            // The false argument leaves the bundle element itself out, so only its descendants are
            // tested against filter 2.
            categories.Create(bundles.Current, runtime.GetNameFilter(2), false);
            while (categories.MoveNext()) {
              output.AddClone(categories.Current);
              output = seq;
            }
          }
        }
        runtime.SetGlobalValue(28, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(28);
    }
    /// <summary>
    /// Collects elements along the child path entry, then indices 26 and 27, caching them in slot
    /// 29.
    /// </summary>
    private static IList<XPathNavigator> MoMorphTypes(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator morphTypes = default(ElementContentIterator);
      ElementContentIterator guids = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(29)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          morphTypes.Create(entries.Current, runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
          while (morphTypes.MoveNext()) {
            guids.Create(morphTypes.Current, runtime.GetAtomizedName(27), runtime.GetAtomizedName(1));
            while (guids.MoveNext()) {
              output.AddClone(guids.Current);
              output = seq;
            }
          }
        }
        runtime.SetGlobalValue(29, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(29);
    }
    /// <summary>
    /// Collects elements along the child path entry, then indices 18 and 19; this is the left
    /// branch of CompoundRules on its own, cached in slot 30.
    /// </summary>
    private static IList<XPathNavigator> MoEndoCompounds(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator types = default(ElementContentIterator);
      ElementContentIterator compounds = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(30)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          types.Create(entries.Current, runtime.GetAtomizedName(18), runtime.GetAtomizedName(1));
          while (types.MoveNext()) {
            compounds.Create(types.Current, runtime.GetAtomizedName(19), runtime.GetAtomizedName(1));
            while (compounds.MoveNext()) {
              output.AddClone(compounds.Current);
              output = seq;
            }
          }
        }
        runtime.SetGlobalValue(30, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(30);
    }
    /// <summary>
    /// Collects elements along the child path entry, then indices 18 and 20, matching the right
    /// branch of CompoundRules, cached in slot 31.
    /// </summary>
    private static IList<XPathNavigator> MoExoCompounds(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator types = default(ElementContentIterator);
      ElementContentIterator compounds = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(31)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          types.Create(entries.Current, runtime.GetAtomizedName(18), runtime.GetAtomizedName(1));
          while (types.MoveNext()) {
            compounds.Create(types.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
            while (compounds.MoveNext()) {
              output.AddClone(compounds.Current);
              output = seq;
            }
          }
        }
        runtime.SetGlobalValue(31, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(31);
    }
    /// <summary>
    /// Collects elements along the four-step child path entry, then indices 13, 28 and 29, caching
    /// them in slot 32.
    /// </summary>
    private static IList<XPathNavigator> MoAffixAllomorphs(XmlQueryRuntime runtime) {
      XmlQueryNodeSequence seq = null;
      ElementContentIterator entries = default(ElementContentIterator);
      XPathNavigator root = null;
      XPathNavigator document = null;
      ElementContentIterator forms = default(ElementContentIterator);
      ElementContentIterator allomorphs = default(ElementContentIterator);
      ElementContentIterator guids = default(ElementContentIterator);
      if (!runtime.IsGlobalComputed(32)) {
        seq = XmlQueryNodeSequence.CreateOrReuse(seq);
        XmlQueryNodeSequence output = seq;
        document = SyncToNavigator(document, runtime.ExternalContext.DefaultDataSource);
        document.MoveToRoot();
        root = SyncToNavigator(root, document);
        root.MoveToRoot();
        entries.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          forms.Create(entries.Current, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1));
          while (forms.MoveNext()) {
            allomorphs.Create(forms.Current, runtime.GetAtomizedName(28), runtime.GetAtomizedName(1));
            while (allomorphs.MoveNext()) {
              guids.Create(allomorphs.Current, runtime.GetAtomizedName(29), runtime.GetAtomizedName(1));
              while (guids.MoveNext()) {
                output.AddClone(guids.Current);
                output = seq;
              }
            }
          }
        }
        runtime.SetGlobalValue(32, seq);
      }
      return (IList<XPathNavigator>) runtime.GetGlobalValue(32);
    }
    /// <summary>
    /// Returns a text fragment holding "Y" only when both parameter values compare equal to the
    /// number 0; otherwise it holds "N". The fragment is cached in slot 33.
    /// </summary>
    private static XPathNavigator bSuffixingOnly(XmlQueryRuntime runtime) {
      XmlQueryItemSequence seq = null;
      XmlQueryItemSequence seq0 = null;
      if (!runtime.IsGlobalComputed(33)) {
        // The same comparison value is passed unchanged to both equality checks.
        double comparison = 0d;
        string suffixingOnly = "N";
        // prmMaxPrefixes is read first; the infix parameter is consulted only if this one matches.
        IList<XPathItem> maxPrefixes = prmMaxPrefixes(runtime);
        // The literal 0 is turned into a one-item atomic sequence because EqualityOperator
        // compares two item lists.
        seq = XmlQueryItemSequence.CreateOrReuse(seq, XmlILStorageConverter.DoubleToAtomicValue(0d, 1, runtime));
        if (runtime.XsltFunctions.EqualityOperator(comparison, maxPrefixes, seq)) {
          // Reached only after the prefix test passes, so with a prefix value of 2 the result
          // stays "N" and prmMaxInfixes is never called.
          IList<XPathItem> maxInfixes = prmMaxInfixes(runtime);
          seq0 = XmlQueryItemSequence.CreateOrReuse(seq0, XmlILStorageConverter.DoubleToAtomicValue(0d, 1, runtime));
          if (runtime.XsltFunctions.EqualityOperator(comparison, maxInfixes, seq0)) {
            // For example, a prefix value of 0 and an infix value of 0 both pass, giving "Y"; any
            // other outcome leaves the initial "N".
            suffixingOnly = "Y";
          }
        }
        // The decision is stored as a text fragment rather than a string, matching the
        // XPathNavigator cast used when it is read back.
        runtime.SetGlobalValue(33, runtime.TextRtfConstruction(suffixingOnly, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserCommon.xsl"));
      }
      return (XPathNavigator) runtime.GetGlobalValue(33);
    }
}
