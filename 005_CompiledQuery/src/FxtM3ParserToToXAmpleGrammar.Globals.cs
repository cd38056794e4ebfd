/*
 * Builds and caches global values for an XmlQueryRuntime. Each accessor checks IsGlobalComputed
 * for its own slot (10 through 25), builds the value on the first call, stores it with
 * SetGlobalValue, and returns the stored value on every later call. Some values are text fragments
 * built from fixed strings. Others are node sequences gathered by walking child elements down from
 * the default data source's root. The rest are fragments written through an output opened by
 * StartRtfConstruction and closed by EndRtfConstruction. Accessors call one another, for example
 * the stem-name walk reads sPhrase and sDiscontiguousPhrase, so dependencies are computed on
 * demand, and each slot number must stay unique to one accessor.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Implements the logic of the templates.
/// </summary>
public static partial class FxtM3ParserToToXAmpleGrammar {
  // Global variables and parameters
  private static XPathNavigator sAllStemNamesUsedInLexicalEntries(XmlQueryRuntime runtime) {
    // Slot 10 is filled once. Every later call, including the one from
    // sUniqueStemNamesUsedInLexicalEntries, returns the stored fragment without walking the
    // entries again.
    if (!runtime.IsGlobalComputed(10)) {
      XmlQueryOutput output;
      XmlQueryNodeSequence stemNameList = null;
      XmlQueryNodeSequence sortedAllomorphs = null;
      XmlQueryNodeSequence allomorphs = null;
      // One key accumulator and one set of iterators are reused for every entry. Create at the top
      // of each entry's pass starts them over, so nothing carries from one entry to the next.
      XmlSortKeyAccumulator sortKeys = new XmlSortKeyAccumulator();
      UnionIterator union = new UnionIterator();
      ElementContentIterator stemAllomorphs = new ElementContentIterator();
      ElementContentIterator affixAllomorphs = new ElementContentIterator();
      XPathNavigator unionNode = null;
      XPathNavigator attribute = null;
      XPathNavigator stemNameAttribute = null;
      // This outermost fragment collects the text appended for all entries. Each entry then opens
      // two nested fragments that are closed in reverse order at 119 and 121, so every Start call
      // must stay paired with an End call at the matching depth.
      runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/CalculateStemNamesUsedInLexicalEntries.xsl", out output);
      // Each loop begins its index at -1 and increments it before the bound check. With no
      // entries, nothing is written and slot 10 holds an empty fragment.
      IList<XPathNavigator> entries = LexEntries(runtime);
      int entryIndex = -1;
      while (true) {
        entryIndex = entryIndex + 1;
        if (entryIndex >= entries.Count) break;
        XPathNavigator entry = entries[entryIndex];
        // This fragment receives whatever ProcessStemNameList writes. The one opened next receives
        // the "StemName...;" list that is passed to it.
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/CalculateStemNamesUsedInLexicalEntries.xsl", out output);
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/CalculateStemNamesUsedInLexicalEntries.xsl", out output);
        sortedAllomorphs = XmlQueryNodeSequence.CreateOrReuse(sortedAllomorphs);
        sortKeys.Create();
        allomorphs = XmlQueryNodeSequence.CreateOrReuse(allomorphs);
        union.Create(runtime);
        // Two child-element iterators over the entry, using atomized names 13 and 14, feed a
        // UnionIterator as its left and right inputs. The union yields their combined nodes in
        // document order with duplicates removed.
        stemAllomorphs.Create(entry, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1));
        XPathNavigator nextNode = stemAllomorphs.MoveNext() ? stemAllomorphs.Current : null;
        bool moreNodes = true;
        while (moreNodes) {
          // The union drives the loop. It asks to initialise or advance the left or right input,
          // and the default case handles a node it has produced, until it reports NoMoreNodes.
          switch (union.MoveNext(nextNode)) {
            case SetIteratorResult.NoMoreNodes:
              moreNodes = false;
              break;
            case SetIteratorResult.InitRightIterator:
              affixAllomorphs.Create(entry, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
              nextNode = affixAllomorphs.MoveNext() ? affixAllomorphs.Current : null;
              break;
            case SetIteratorResult.NeedLeftNode:
              nextNode = stemAllomorphs.MoveNext() ? stemAllomorphs.Current : null;
              break;
            case SetIteratorResult.NeedRightNode:
              nextNode = affixAllomorphs.MoveNext() ? affixAllomorphs.Current : null;
              break;
            default:
              unionNode = SyncToNavigator(unionNode, union.Current);
              // Only union nodes that carry attribute 15 contribute. Its value is passed with the
              // entry to LookupAllomorphs, and every node that lookup returns is cloned into
              // allomorphs.
              if (unionNode.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) {
                IList<XPathNavigator> found = LookupAllomorphs(runtime, entry, unionNode.Value);
                int foundIndex = -1;
                while (true) {
                  foundIndex = foundIndex + 1;
                  if (foundIndex >= found.Count) break;
                  allomorphs.AddClone(found[foundIndex]);
                }
              }
              nextNode = null;
              break;
          }
        }
        // The same allomorph can be found through more than one union node. DocOrderDistinct
        // removes those repeats and puts the rest in document order before filtering.
        IList<XPathNavigator> distinctAllomorphs = runtime.DocOrderDistinct(allomorphs);
        int allomorphIndex = -1;
        while (true) {
          allomorphIndex = allomorphIndex + 1;
          if (allomorphIndex >= distinctAllomorphs.Count) break;
          XPathNavigator allomorph = distinctAllomorphs[allomorphIndex];
          attribute = SyncToNavigator(attribute, allomorph);
          // An allomorph is kept only if all of these hold: attribute 16 equals "0"; attribute 17
          // matches neither sPhrase nor sDiscontiguousPhrase; attribute 18 exists and is not "0".
          // For example, an allomorph with 16="0" and 18="0" is dropped, and so is one that lacks
          // attribute 17.
          if (attribute.MoveToAttribute(runtime.GetAtomizedName(16), runtime.GetAtomizedName(1))) {
            if (string.Equals(attribute.Value, "0")) {
              // The previous MoveToAttribute left the navigator on an attribute. It is synced back
              // to the allomorph before each new attribute is looked up.
              attribute = SyncToNavigator(attribute, allomorph);
              if (attribute.MoveToAttribute(runtime.GetAtomizedName(17), runtime.GetAtomizedName(1))) {
                if (!string.Equals(attribute.Value, sPhrase(runtime).Value)) {
                  attribute = SyncToNavigator(attribute, allomorph);
                  if (attribute.MoveToAttribute(runtime.GetAtomizedName(17), runtime.GetAtomizedName(1))) {
                    if (!string.Equals(attribute.Value, sDiscontiguousPhrase(runtime).Value)) {
                      attribute = SyncToNavigator(attribute, allomorph);
                      if (attribute.MoveToAttribute(runtime.GetAtomizedName(18), runtime.GetAtomizedName(1))) {
                        if (!string.Equals(attribute.Value, "0")) {
                          // Each kept node gets exactly one string key, the value of attribute 18
                          // under collation 0. FinishSortKeys closes that node's key set, so keys
                          // stay aligned with the nodes in sortedAllomorphs.
                          sortedAllomorphs.AddClone(allomorph);
                          XmlCollation collation = runtime.GetCollation(0);
                          attribute = SyncToNavigator(attribute, allomorph);
                          sortKeys.AddStringSortKey(collation, !attribute.MoveToAttribute(runtime.GetAtomizedName(18), runtime.GetAtomizedName(1)) ? "" : attribute.Value);
                          sortKeys.FinishSortKeys();
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Keys are strings, so order follows the collation's string comparison rather than any
        // numeric reading of the values.
        sortedAllomorphs.SortByKeys(sortKeys.Keys);
        int sortedIndex = -1;
        while (true) {
          sortedIndex = sortedIndex + 1;
          if (sortedIndex >= sortedAllomorphs.Count) break;
          XPathNavigator sortedAllomorph = sortedAllomorphs[sortedIndex];
          // Each sorted allomorph writes "StemName", its attribute 18 value and ";". Allomorphs
          // with values 3 and 5 produce "StemName3;StemName5;".
          output.WriteStringUnchecked("StemName");
          XmlQueryOutput stemNameOutput = output;
          stemNameAttribute = SyncToNavigator(stemNameAttribute, sortedAllomorph);
          stemNameOutput.WriteStringUnchecked(!stemNameAttribute.MoveToAttribute(runtime.GetAtomizedName(18), runtime.GetAtomizedName(1)) ? "" : stemNameAttribute.Value);
          output.WriteStringUnchecked(";");
        }
        // This closes the inner fragment. Its one node is wrapped as a sequence and handed to
        // ProcessStemNameList, whose output lands in the fragment opened at 36.
        stemNameList = XmlQueryNodeSequence.CreateOrReuse(stemNameList, runtime.EndRtfConstruction(out output));
        ProcessStemNameList(runtime, stemNameList);
        // After this close, output refers again to the outermost fragment, so the writes below
        // append to the all-entries result.
        XPathNavigator stemNames = runtime.EndRtfConstruction(out output);
        // An entry appends text only when ProcessStemNameList produced some. A result "abc"
        // appends "Notabc ". An empty result appends nothing, so entries that contribute no text
        // leave no separator behind.
        if (stemNames.Value.Length > 0) {
          output.WriteStringUnchecked("Not");
          output.WriteStringUnchecked(stemNames.Value);
          output.WriteStringUnchecked(" ");
        }
      }
      // Closing the outermost fragment yields the concatenation of every entry's segment in entry
      // order. That fragment is what slot 10 caches.
      runtime.SetGlobalValue(10, runtime.EndRtfConstruction(out output));
    }
    return (XPathNavigator) runtime.GetGlobalValue(10);
  }
  private static XPathNavigator sUniqueStemNamesUsedInLexicalEntries(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(11)) {
      XmlQueryOutput output;
      runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/CalculateStemNamesUsedInLexicalEntries.xsl", out output);
      // The cached all-entries fragment is wrapped as a one-node sequence. OutputUniqueNames
      // writes into the fragment opened just above, with "" as its last argument, and that
      // fragment is cached in slot 11.
      XmlQueryNodeSequence allStemNames = XmlQueryNodeSequence.CreateOrReuse(null, sAllStemNamesUsedInLexicalEntries(runtime));
      OutputUniqueNames(runtime, allStemNames, "");
      runtime.SetGlobalValue(11, runtime.EndRtfConstruction(out output));
    }
    return (XPathNavigator) runtime.GetGlobalValue(11);
  }
  /// <summary>
  /// Each of these accessors turns one fixed string into a text fragment, built once per runtime.
  /// The stem-name filter compares attribute 17 with the string values of sPhrase and
  /// sDiscontiguousPhrase.
  /// </summary>
  private static XPathNavigator sDiscontiguousPhrase(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(12)) {
      runtime.SetGlobalValue(12, runtime.TextRtfConstruction("0cc8c35a-cee9-434d-be58-5d29130fba5b", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(12);
  }
  private static XPathNavigator sInfixingInterfix(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(13)) {
      runtime.SetGlobalValue(13, runtime.TextRtfConstruction("18d9b1c3-b5b6-4c07-b92c-2fe1d2281bd4", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(13);
  }
  private static XPathNavigator sPhrase(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(14)) {
      runtime.SetGlobalValue(14, runtime.TextRtfConstruction("a23b6faa-1052-4f4d-984b-4b338bdaf95f", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(14);
  }
  private static XPathNavigator sPrefixingInterfix(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(15)) {
      runtime.SetGlobalValue(15, runtime.TextRtfConstruction("af6537b0-7175-4387-ba6a-36547d37fb13", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(15);
  }
  private static XPathNavigator sSuffixingInterfix(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(16)) {
      runtime.SetGlobalValue(16, runtime.TextRtfConstruction("3433683d-08a9-4bae-ae53-2a7798f64068", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/MorphTypeGuids.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(16);
  }
  /// <summary>
  /// This walk goes from the root through children named 4, then 19, then 20, and clones every node
  /// it reaches at the last level. The cached list keeps the order the nested loops visit them in.
  /// </summary>
  private static IList<XPathNavigator> PartsOfSpeech(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(17)) {
      XmlQueryNodeSequence partsOfSpeech = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      // MoveToRoot makes the walk start at the document root, wherever the default data source is
      // positioned.
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator lists = new ElementContentIterator();
      ElementContentIterator possibilities = new ElementContentIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        lists.Create(topElements.Current, runtime.GetAtomizedName(19), runtime.GetAtomizedName(1));
        while (lists.MoveNext()) {
          possibilities.Create(lists.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
          while (possibilities.MoveNext()) {
            partsOfSpeech.AddClone(possibilities.Current);
          }
        }
      }
      runtime.SetGlobalValue(17, partsOfSpeech);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(17);
  }
  /// <summary>
  /// The walk here goes from the root through children named 4, then 21. It then collects every
  /// descendant that matches name filter 2, and the false argument leaves each starting node out of
  /// its own descendants.
  /// </summary>
  private static IList<XPathNavigator> XAmple(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(18)) {
      XmlQueryNodeSequence xample = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator children = new ElementContentIterator();
      DescendantIterator descendants = new DescendantIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        children.Create(topElements.Current, runtime.GetAtomizedName(21), runtime.GetAtomizedName(1));
        while (children.MoveNext()) {
          descendants.Create(children.Current, runtime.GetNameFilter(2), false);
          while (descendants.MoveNext()) {
            xample.AddClone(descendants.Current);
          }
        }
      }
      runtime.SetGlobalValue(18, xample);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(18);
  }
  /// <summary>
  /// This uses the same three-level walk as PartsOfSpeech, with names 4, 23 and 24, and its result
  /// is cached in slot 19.
  /// </summary>
  private static IList<XPathNavigator> MoMorphTypes(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(19)) {
      XmlQueryNodeSequence morphTypes = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator lists = new ElementContentIterator();
      ElementContentIterator possibilities = new ElementContentIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        lists.Create(topElements.Current, runtime.GetAtomizedName(23), runtime.GetAtomizedName(1));
        while (lists.MoveNext()) {
          possibilities.Create(lists.Current, runtime.GetAtomizedName(24), runtime.GetAtomizedName(1));
          while (possibilities.MoveNext()) {
            morphTypes.AddClone(possibilities.Current);
          }
        }
      }
      runtime.SetGlobalValue(19, morphTypes);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(19);
  }
  /// <summary>
  /// MoEndoCompounds and MoExoCompounds share the path through names 4 and 5. They differ only in
  /// the last child name, 25 here and 26 in MoExoCompounds.
  /// </summary>
  private static IList<XPathNavigator> MoEndoCompounds(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(20)) {
      XmlQueryNodeSequence endoCompounds = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator owners = new ElementContentIterator();
      ElementContentIterator compounds = new ElementContentIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        owners.Create(topElements.Current, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (owners.MoveNext()) {
          compounds.Create(owners.Current, runtime.GetAtomizedName(25), runtime.GetAtomizedName(1));
          while (compounds.MoveNext()) {
            endoCompounds.AddClone(compounds.Current);
          }
        }
      }
      runtime.SetGlobalValue(20, endoCompounds);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(20);
  }
  private static IList<XPathNavigator> MoExoCompounds(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(21)) {
      XmlQueryNodeSequence exoCompounds = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator owners = new ElementContentIterator();
      ElementContentIterator compounds = new ElementContentIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        owners.Create(topElements.Current, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
        while (owners.MoveNext()) {
          compounds.Create(owners.Current, runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
          while (compounds.MoveNext()) {
            exoCompounds.AddClone(compounds.Current);
          }
        }
      }
      runtime.SetGlobalValue(21, exoCompounds);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(21);
  }
  /// <summary>
  /// This walk goes four levels deep, through names 4, 6, 7 and 27, so it gathers the matching
  /// children of every node at level 7 under every database node.
  /// </summary>
  private static IList<XPathNavigator> MoAffixAllomorphs(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(22)) {
      XmlQueryNodeSequence affixAllomorphs = XmlQueryNodeSequence.CreateOrReuse(null);
      XPathNavigator documentRoot = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
      documentRoot.MoveToRoot();
      ElementContentIterator topElements = new ElementContentIterator();
      ElementContentIterator databases = new ElementContentIterator();
      ElementContentIterator entries = new ElementContentIterator();
      ElementContentIterator allomorphs = new ElementContentIterator();
      topElements.Create(documentRoot, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
      while (topElements.MoveNext()) {
        databases.Create(topElements.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
        while (databases.MoveNext()) {
          entries.Create(databases.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
          while (entries.MoveNext()) {
            allomorphs.Create(entries.Current, runtime.GetAtomizedName(27), runtime.GetAtomizedName(1));
            while (allomorphs.MoveNext()) {
              affixAllomorphs.AddClone(allomorphs.Current);
            }
          }
        }
      }
      runtime.SetGlobalValue(22, affixAllomorphs);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(22);
  }
  /// <summary>
  /// The result is "Y" only when prmMaxPrefixes and prmMaxInfixes both compare equal to 0 under the
  /// XSLT equality operator. Anything else gives "N", so a maximum of 0 prefixes and 2 infixes
  /// gives "N".
  /// </summary>
  private static XPathNavigator bSuffixingOnly(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(23)) {
      string suffixingOnly;
      // Zero is wrapped as a one-item atomic sequence because EqualityOperator compares two
      // sequences, not raw numbers.
      XmlQueryItemSequence zeroPrefixes = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.DoubleToAtomicValue(0d, 1, runtime));
      if (runtime.XsltFunctions.EqualityOperator(0d, prmMaxPrefixes(runtime), zeroPrefixes)) {
        XmlQueryItemSequence zeroInfixes = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.DoubleToAtomicValue(0d, 1, runtime));
        if (runtime.XsltFunctions.EqualityOperator(0d, prmMaxInfixes(runtime), zeroInfixes)) {
          suffixingOnly = "Y";
        } else {
          suffixingOnly = "N";
        }
      } else {
        suffixingOnly = "N";
      }
      runtime.SetGlobalValue(23, runtime.TextRtfConstruction(suffixingOnly, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserCommon.xsl"));
    }
    return (XPathNavigator) runtime.GetGlobalValue(23);
  }
  /// <summary>
  /// The fragment holds whatever OutputAffixAlloFeaturesConstraint writes while it is open. It is
  /// built once and cached in slot 24.
  /// </summary>
  private static XPathNavigator sAffixAlloWithFeaturesLogicalConstraint(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(24)) {
      XmlQueryOutput output;
      runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
      OutputAffixAlloFeaturesConstraint(runtime);
      runtime.SetGlobalValue(24, runtime.EndRtfConstruction(out output));
    }
    return (XPathNavigator) runtime.GetGlobalValue(24);
  }
  /// <summary>
  /// For each node from allos, this walks children named 27, then 28, then 29. It keeps the
  /// level-29 node, not the allomorph, whenever that node has a descendant matching name filter 3.
  /// </summary>
  private static IList<XPathNavigator> affixAllosWithFeatures(XmlQueryRuntime runtime) {
    if (!runtime.IsGlobalComputed(25)) {
      XmlQueryNodeSequence allosWithFeatures = XmlQueryNodeSequence.CreateOrReuse(null);
      ElementContentIterator stemFeatures = new ElementContentIterator();
      ElementContentIterator featureStructures = new ElementContentIterator();
      ElementContentIterator features = new ElementContentIterator();
      DescendantIterator featureValues = new DescendantIterator();
      IList<XPathNavigator> allomorphs = allos(runtime);
      int allomorphIndex = -1;
      while (true) {
        allomorphIndex = allomorphIndex + 1;
        if (allomorphIndex >= allomorphs.Count) break;
        XPathNavigator allomorph = allomorphs[allomorphIndex];
        stemFeatures.Create(allomorph, runtime.GetAtomizedName(27), runtime.GetAtomizedName(1));
        while (stemFeatures.MoveNext()) {
          featureStructures.Create(stemFeatures.Current, runtime.GetAtomizedName(28), runtime.GetAtomizedName(1));
          while (featureStructures.MoveNext()) {
            features.Create(featureStructures.Current, runtime.GetAtomizedName(29), runtime.GetAtomizedName(1));
            while (features.MoveNext()) {
              featureValues.Create(features.Current, runtime.GetNameFilter(3), false);
              // A single MoveNext only tests whether a match exists. A level-29 node with several
              // matching descendants is therefore added once, and one with none is skipped.
              if (featureValues.MoveNext()) {
                allosWithFeatures.AddClone(features.Current);
              }
            }
          }
        }
      }
      runtime.SetGlobalValue(25, allosWithFeatures);
    }
    return (IList<XPathNavigator>) runtime.GetGlobalValue(25);
  }
}
