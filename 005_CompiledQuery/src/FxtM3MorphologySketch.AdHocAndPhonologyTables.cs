/*
 * Writes parts of a document as XML through the XmlQueryRuntime output writer: residue tables of
 * morpheme and allomorph co-occurrence prohibitions, one section per phonological rule, a table of
 * natural classes, and a paragraph on allomorph conditioning. Each method gets its nodes from
 * sibling methods of the partial class, such as MoMorphAdhocProhibs or PhonologicalRules. It walks
 * children by atomized name through ElementContentIterator objects that are rebuilt with Create on
 * every use. Elements are streamed in strict start, attribute, content, end order. The tables
 * share one pattern: collect matching nodes into an XmlQueryNodeSequence, record one collation
 * sort key per node, sort, then write one row per node, with other methods filling the cells.
 * State is local to each call apart from runtime.Output, and each element these methods open is
 * closed before they return.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;

public static partial class FxtM3MorphologySketch {

    /// <summary>
    /// Emits up to two section3 blocks, first for morpheme prohibitions and then for allomorph
    /// prohibitions, each only when its own scan finds a qualifying node. Both halves run the same
    /// steps with separate iterators and buffers: an existence scan, a fixed header, a filtered
    /// collection with sort keys, then the sorted rows.
    /// </summary>
    private static void WriteAdHocCoOccurrenceTables(XmlQueryRuntime runtime, XPathNavigator sLangName, XPathNavigator sGroupedAdHocs, XPathNavigator sMorphemeAdHocs, XPathNavigator sAllomorphAdHocs) {
        AncestorDocOrderIterator morphemeAncestorIter = new AncestorDocOrderIterator();
        XmlQueryNodeSequence morphemeProhibs = null;
        XmlSortKeyAccumulator morphemeSortKeys = new XmlSortKeyAccumulator();
        XPathNavigator morphemeAttrNav = null;
        ElementContentIterator morphemeKeyIter = new ElementContentIterator();
        XPathNavigator morphemeKeyNav = null;
        AncestorDocOrderIterator allomorphAncestorIter = new AncestorDocOrderIterator();
        XmlQueryNodeSequence allomorphProhibs = null;
        XmlSortKeyAccumulator allomorphSortKeys = new XmlSortKeyAccumulator();
        XPathNavigator allomorphAttrNav = null;
        ElementContentIterator allomorphKeyIter = new ElementContentIterator();
        XPathNavigator allomorphKeyNav = null;
        XmlQueryOutput output = runtime.Output;
        int position;
        // Set only by the scan below; it stays false when MoMorphAdhocProhibs returns an empty
        // list, and then no morpheme section is written at all.
        bool hasResidueMorphemes = false;
        IList<XPathNavigator> morphemeSeq = FxtM3MorphologySketch.MoMorphAdhocProhibs(runtime);
        for (position = 0; position < morphemeSeq.Count; position++) {
            XPathNavigator prohib = morphemeSeq[position];
            // The ancestor iterator is rebuilt for each prohibition, and MoveNext returning false
            // means this node has no ancestor passing name filter 9. One such node is enough, so
            // the loop breaks there. Example: with three prohibitions where only the second lacks
            // that ancestor, the flag is set at position 1 and the third is never checked.
            morphemeAncestorIter.Create(prohib, runtime.GetNameFilter(9), false);
            if (!morphemeAncestorIter.MoveNext()) {
                hasResidueMorphemes = true;
                break;
            }
        }
        if (hasResidueMorphemes) {
            // The id attribute is written before StartElementContentUnchecked because attributes
            // must precede any content of the element; the secTitle text comes from the
            // sMorphemeAdHocs parameter.
            output.WriteStartElementLocalName("section3");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sResidueMorphemes");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(sMorphemeAdHocs.Value);
            output.WriteEndElementUnchecked("secTitle");
            output.WriteStartElementUnchecked("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("The following table delineates the sets of morphemes which may not co-occur:");
            output.WriteEndElementUnchecked("p");
            output.WriteStartElementUnchecked("table");
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tLeftOffset");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("border");
            output.WriteStringUnchecked("1");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("tr");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Key morpheme");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Cannot occur");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Other morphemes");
            output.WriteEndElementUnchecked("th");
            output.WriteEndElementUnchecked("tr");
            // The row sequence and the key accumulator are reset here, so the table starts from an
            // empty row list.
            morphemeProhibs = XmlQueryNodeSequence.CreateOrReuse(morphemeProhibs);
            morphemeSortKeys.Create();
            // The list is fetched again and filtered by a different test than the scan above. A
            // candidate is skipped only when it carries the attribute for atomized name 11 and g
            // returns at least one node for that value; candidates without the attribute are
            // always kept.
            IList<XPathNavigator> morphemeCandidates = FxtM3MorphologySketch.MoMorphAdhocProhibs(runtime);
            for (int candidateIndex = 0; candidateIndex < morphemeCandidates.Count; candidateIndex++) {
                XPathNavigator candidate = morphemeCandidates[candidateIndex];
                morphemeAttrNav = FxtM3MorphologySketch.SyncToNavigator(morphemeAttrNav, candidate);
                if (morphemeAttrNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    IList<XPathNavigator> matches = FxtM3MorphologySketch.g(runtime, candidate, morphemeAttrNav.Value);
                    if (matches.Count > 0) {
                        continue;
                    }
                }
                // The clone and its sort key are added together, so each kept candidate
                // contributes exactly one key and Keys stays aligned with morphemeProhibs for
                // SortByKeys. Adding a node without a key, or a key without a node, would misalign
                // the sort.
                morphemeProhibs.AddClone(candidate);
                XmlCollation collation = runtime.GetCollation(0);
                // The key is attribute 10 of the first child named by atomized name 124 that has
                // that attribute; children without it are passed over. If no child has it, the
                // empty string is still added as this candidate's key.
                morphemeKeyIter.Create(candidate, runtime.GetAtomizedName(124), runtime.GetAtomizedName(1));
                string sortKey = "";
                while (morphemeKeyIter.MoveNext()) {
                    morphemeKeyNav = FxtM3MorphologySketch.SyncToNavigator(morphemeKeyNav, morphemeKeyIter.Current);
                    if (morphemeKeyNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1))) {
                        sortKey = morphemeKeyNav.Value;
                        break;
                    }
                }
                morphemeSortKeys.AddStringSortKey(collation, sortKey);
                morphemeSortKeys.FinishSortKeys();
            }
            // Reorders the kept prohibitions by their collected keys under collation 0 before any
            // row is written.
            morphemeProhibs.SortByKeys(morphemeSortKeys.Keys);
            for (int rowIndex = 0; rowIndex < morphemeProhibs.Count; rowIndex++) {
                XPathNavigator row = morphemeProhibs[rowIndex];
                output.WriteStartElementUnchecked("tr");
                // Each cell is opened with the checked writer. The middle cell adds valign before
                // any content, while the outer cells go straight to their writers.
                output.WriteStartElementLocalName("td");
                // The middle column uses WriteAdjacencyPhrase in both tables. Only the left and
                // right cells use table-specific writers: co/WriteMorphemeAdHocOthersCell for
                // morphemes, cn/WriteAllomorphAdHocOthersCell for allomorphs.
                FxtM3MorphologySketch.co(runtime, row);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                output.WriteStartAttributeUnchecked("valign");
                output.WriteStringUnchecked("middle");
                output.WriteEndAttributeUnchecked();
                FxtM3MorphologySketch.WriteAdjacencyPhrase(runtime, row);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                FxtM3MorphologySketch.WriteMorphemeAdHocOthersCell(runtime, row);
                output.WriteEndElement();
                output.WriteEndElementUnchecked("tr");
            }
            output.WriteEndElementUnchecked("table");
            // The unchecked call closes the table, and the checked WriteEndElement then closes the
            // section3 opened for this half.
            output.WriteEndElement();
        }
        // The allomorph half repeats the morpheme half step for step, drawing from
        // MoAlloAdhocProhibs. It runs whether or not a morpheme section was written.
        bool hasResidueAllomorphs = false;
        IList<XPathNavigator> allomorphSeq = FxtM3MorphologySketch.MoAlloAdhocProhibs(runtime);
        for (position = 0; position < allomorphSeq.Count; position++) {
            XPathNavigator prohib = allomorphSeq[position];
            allomorphAncestorIter.Create(prohib, runtime.GetNameFilter(9), false);
            if (!allomorphAncestorIter.MoveNext()) {
                hasResidueAllomorphs = true;
                break;
            }
        }
        if (hasResidueAllomorphs) {
            output.WriteStartElementLocalName("section3");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sResidueAllomorphs");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            // The title text comes from sAllomorphAdHocs, written the same way as the morpheme
            // title.
            output.WriteStringUnchecked(sAllomorphAdHocs.Value);
            output.WriteEndElementUnchecked("secTitle");
            output.WriteStartElementUnchecked("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("The following table delineates the sets of allomorph/morpheme pairs which may not co-occur:");
            output.WriteEndElementUnchecked("p");
            output.WriteStartElementUnchecked("table");
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tLeftOffset");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("border");
            output.WriteStringUnchecked("1");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("tr");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Key allomorph/morpheme");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Cannot occur");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Other allomorph/morphemes");
            output.WriteEndElementUnchecked("th");
            output.WriteEndElementUnchecked("tr");
            allomorphProhibs = XmlQueryNodeSequence.CreateOrReuse(allomorphProhibs);
            allomorphSortKeys.Create();
            IList<XPathNavigator> allomorphCandidates = FxtM3MorphologySketch.MoAlloAdhocProhibs(runtime);
            for (int candidateIndex = 0; candidateIndex < allomorphCandidates.Count; candidateIndex++) {
                XPathNavigator candidate = allomorphCandidates[candidateIndex];
                allomorphAttrNav = FxtM3MorphologySketch.SyncToNavigator(allomorphAttrNav, candidate);
                if (allomorphAttrNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    IList<XPathNavigator> matches = FxtM3MorphologySketch.g(runtime, candidate, allomorphAttrNav.Value);
                    if (matches.Count > 0) {
                        continue;
                    }
                }
                allomorphProhibs.AddClone(candidate);
                XmlCollation collation = runtime.GetCollation(0);
                // The allomorph key differs from the morpheme key only in the child name, atomized
                // name 123. It is still attribute 10 of the first child that has it, or the empty
                // string.
                allomorphKeyIter.Create(candidate, runtime.GetAtomizedName(123), runtime.GetAtomizedName(1));
                string sortKey = "";
                while (allomorphKeyIter.MoveNext()) {
                    allomorphKeyNav = FxtM3MorphologySketch.SyncToNavigator(allomorphKeyNav, allomorphKeyIter.Current);
                    if (allomorphKeyNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1))) {
                        sortKey = allomorphKeyNav.Value;
                        break;
                    }
                }
                allomorphSortKeys.AddStringSortKey(collation, sortKey);
                allomorphSortKeys.FinishSortKeys();
            }
            // Same sort as the morpheme table: one key per kept candidate, collation 0.
            allomorphProhibs.SortByKeys(allomorphSortKeys.Keys);
            for (int rowIndex = 0; rowIndex < allomorphProhibs.Count; rowIndex++) {
                XPathNavigator row = allomorphProhibs[rowIndex];
                output.WriteStartElementUnchecked("tr");
                output.WriteStartElementLocalName("td");
                FxtM3MorphologySketch.cn(runtime, row);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                output.WriteStartAttributeUnchecked("valign");
                output.WriteStringUnchecked("middle");
                output.WriteEndAttributeUnchecked();
                FxtM3MorphologySketch.WriteAdjacencyPhrase(runtime, row);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                FxtM3MorphologySketch.WriteAllomorphAdHocOthersCell(runtime, row);
                output.WriteEndElement();
                output.WriteEndElementUnchecked("tr");
            }
            output.WriteEndElementUnchecked("table");
            output.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes one section2 per phonological rule, numbered from 1 in list order. Each section holds
    /// the rule's title, its notation (at or WriteRuleNotationRow), a paragraph with the
    /// description and direction, and then fy output.
    /// </summary>
    private static void WritePhonologicalRuleSections(XmlQueryRuntime runtime, XPathNavigator sLangName) {
        // Each iterator below serves a single child lookup and is recreated with Create on every
        // use, so one set serves every rule in the loop.
        ElementContentIterator nameIter = new ElementContentIterator(), nameCheckIter = new ElementContentIterator(), nameValueIter = new ElementContentIterator();
        ElementContentIterator descIter = new ElementContentIterator(), descCheckIter = new ElementContentIterator(), descValueIter = new ElementContentIterator();
        XPathNavigator directionNav = null;
        XPathNavigator directionNav2 = null;
        XmlQueryNodeSequence firstPartSeq = null;
        ElementContentIterator firstIter1 = new ElementContentIterator(), firstIter2 = new ElementContentIterator(), firstIter3 = new ElementContentIterator(), firstIter4 = new ElementContentIterator();
        XmlQueryNodeSequence secondPartSeq = null;
        ElementContentIterator secondIter1 = new ElementContentIterator(), secondIter2 = new ElementContentIterator(), secondIter3 = new ElementContentIterator(), secondIter4 = new ElementContentIterator();
        XmlQueryNodeSequence thirdPartSeq = null;
        ElementContentIterator thirdIter1 = new ElementContentIterator(), thirdIter2 = new ElementContentIterator(), thirdIter3 = new ElementContentIterator(), thirdIter4 = new ElementContentIterator();
        XmlQueryOutput output = runtime.Output;
        // ruleNumber is incremented once per rule, so it always equals position + 1 and the ids
        // have no gaps.
        int ruleNumber = 0;
        IList<XPathNavigator> rules = FxtM3MorphologySketch.PhonologicalRules(runtime);
        for (int position = 0; position < rules.Count; position++) {
            XPathNavigator rule = rules[position];
            ruleNumber = ruleNumber + 1;
            output.WriteStartElementLocalName("section2");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sPhonologicalRules.");
            // The count goes through XPath number-to-string conversion, so the third rule gets the
            // id sPhonologicalRules.3 with no decimal part.
            output.WriteStringUnchecked(XsltConvert.ToString(XsltConvert.ToDouble(ruleNumber)));
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tH2");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            // This default stays in place unless the name test below replaces it.
            string title = "(This rule has not been given a name yet.)";
            nameIter.Create(rule, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
            // The title is replaced only when the first child with atomized name 38 is non-blank
            // after NormalizeSpace and at least one such child's raw value is not exactly ***. The
            // replacement is read from the first child through a fresh iterator. Example: a single
            // child "  Vowel   harmony " gives "Vowel harmony"; a single child *** keeps the
            // default.
            if (XsltFunctions.NormalizeSpace(nameIter.MoveNext() ? nameIter.Current.Value : "").Length > 0) {
                nameCheckIter.Create(rule, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                while (nameCheckIter.MoveNext()) {
                    if (string.Equals(nameCheckIter.Current.Value, "***")) {
                        continue;
                    }
                    nameValueIter.Create(rule, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    title = XsltFunctions.NormalizeSpace(nameValueIter.MoveNext() ? nameValueIter.Current.Value : "");
                    break;
                }
            }
            output.WriteStringUnchecked(title);
            output.WriteEndElementUnchecked("secTitle");
            string prefix = rule.Prefix;
            string localName = rule.LocalName;
            // The qualified name is rebuilt as prefix:local. So only an unprefixed element named
            // PhMetathesisRule is sent to at; every other rule goes to WriteRuleNotationRow.
            if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "PhMetathesisRule")) {
                FxtM3MorphologySketch.at(runtime, rule);
            } else {
                FxtM3MorphologySketch.WriteRuleNotationRow(runtime, rule);
            }
            // This p stays open through the description, the direction sentence and the fy call.
            // It closes only at the first WriteEndElement after fy, so fy's output lands inside
            // the paragraph.
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            string description = "(This rule has not been given a description yet.  Ideally, the description describes in words what the effect of the rule is.  The idea is that even if someone does not understand the notations of the rule, they will still be able to understand what the rule does.)";
            // The description follows the same replacement rule as the title, applied to children
            // with atomized name 100, with its own three iterators.
            descIter.Create(rule, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
            if (XsltFunctions.NormalizeSpace(descIter.MoveNext() ? descIter.Current.Value : "").Length > 0) {
                descCheckIter.Create(rule, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                while (descCheckIter.MoveNext()) {
                    if (string.Equals(descCheckIter.Current.Value, "***")) {
                        continue;
                    }
                    descValueIter.Create(rule, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                    description = XsltFunctions.NormalizeSpace(descValueIter.MoveNext() ? descValueIter.Current.Value : "");
                    break;
                }
            }
            output.WriteStringUnchecked(description);
            // The two leading spaces separate the description from the direction sentence, whose
            // ending is chosen next.
            output.WriteStringUnchecked("  This rule ");
            directionNav = FxtM3MorphologySketch.SyncToNavigator(directionNav, rule);
            string direction;
            // Attribute 157 picks the ending. The value "0" gives left-to-right and "1" gives
            // right-to-left. A missing attribute or any other value, for example "2", gives
            // simultaneous application.
            if (directionNav.MoveToAttribute(runtime.GetAtomizedName(157), runtime.GetAtomizedName(1)) && string.Equals(directionNav.Value, "0")) {
                direction = "is applied left-to-right, in an iterative manner.";
            } else {
                directionNav2 = FxtM3MorphologySketch.SyncToNavigator(directionNav2, rule);
                if (directionNav2.MoveToAttribute(runtime.GetAtomizedName(157), runtime.GetAtomizedName(1)) && string.Equals(directionNav2.Value, "1")) {
                    direction = "is applied right-to-left, in an iterative manner.";
                } else {
                    direction = "has simultaneous application.";
                }
            }
            output.WriteStringUnchecked(direction);
            // Three node lists are built for fy, each emptied and refilled for every rule. All
            // three walk rule, then children 128, then 129. The first then takes 159 under 158,
            // the second 159 under 160, and the third 162 under 161. The nested iterators keep
            // document order, and any level with no match leaves that list empty.
            firstPartSeq = XmlQueryNodeSequence.CreateOrReuse(firstPartSeq);
            firstIter1.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
            while (firstIter1.MoveNext()) {
                firstIter2.Create(firstIter1.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
                while (firstIter2.MoveNext()) {
                    firstIter3.Create(firstIter2.Current, runtime.GetAtomizedName(158), runtime.GetAtomizedName(1));
                    while (firstIter3.MoveNext()) {
                        firstIter4.Create(firstIter3.Current, runtime.GetAtomizedName(159), runtime.GetAtomizedName(1));
                        while (firstIter4.MoveNext()) {
                            firstPartSeq.AddClone(firstIter4.Current);
                        }
                    }
                }
            }
            secondPartSeq = XmlQueryNodeSequence.CreateOrReuse(secondPartSeq);
            secondIter1.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
            while (secondIter1.MoveNext()) {
                secondIter2.Create(secondIter1.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
                while (secondIter2.MoveNext()) {
                    secondIter3.Create(secondIter2.Current, runtime.GetAtomizedName(160), runtime.GetAtomizedName(1));
                    while (secondIter3.MoveNext()) {
                        secondIter4.Create(secondIter3.Current, runtime.GetAtomizedName(159), runtime.GetAtomizedName(1));
                        while (secondIter4.MoveNext()) {
                            secondPartSeq.AddClone(secondIter4.Current);
                        }
                    }
                }
            }
            thirdPartSeq = XmlQueryNodeSequence.CreateOrReuse(thirdPartSeq);
            thirdIter1.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
            while (thirdIter1.MoveNext()) {
                thirdIter2.Create(thirdIter1.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
                while (thirdIter2.MoveNext()) {
                    thirdIter3.Create(thirdIter2.Current, runtime.GetAtomizedName(161), runtime.GetAtomizedName(1));
                    while (thirdIter3.MoveNext()) {
                        thirdIter4.Create(thirdIter3.Current, runtime.GetAtomizedName(162), runtime.GetAtomizedName(1));
                        while (thirdIter4.MoveNext()) {
                            thirdPartSeq.AddClone(thirdIter4.Current);
                        }
                    }
                }
            }
            // fy receives the rule, the three lists and sLangName. The lists are buffers that the
            // next rule refills, so fy must be done with them before it returns.
            FxtM3MorphologySketch.fy(runtime, rule, firstPartSeq, secondPartSeq, thirdPartSeq, sLangName);
            // The first end closes the open p and the second closes the section2 for this rule.
            output.WriteEndElement();
            output.WriteEndElement();
        }
    }

    /// <summary>
    /// The three counts arrive as XPath numbers (double) and are only compared with zero. iCount
    /// alone chooses between the no-class paragraph and the table. The rows come from NCSegments
    /// and NCFeatures, not from iCount, so a nonzero iCount with both lists empty writes only the
    /// header row.
    /// </summary>
    private static void WriteNaturalClassTable(XmlQueryRuntime runtime, double iCount, double iCountFeatures, double iCountSegments, IList<XPathNavigator> NCFeatures, IList<XPathNavigator> NCSegments, XPathNavigator sLangName) {
        XmlQueryNodeSequence classSeq = null;
        XmlSortKeyAccumulator classSortKeys = new XmlSortKeyAccumulator();
        UnionIterator classUnion = new UnionIterator();
        ElementContentIterator sortKeyIter = new ElementContentIterator();
        XmlQueryNodeSequence abbreviationSeq = null;
        ElementContentIterator abbreviationIter = new ElementContentIterator();
        XmlQueryNodeSequence featureSeq = null;
        ElementContentIterator featureIter = new ElementContentIterator();
        ElementContentIterator featureValueIter = new ElementContentIterator();
        XmlQueryNodeSequence segmentSeq = null;
        ElementContentIterator segmentIter = new ElementContentIterator();
        XmlQueryNodeSequence nameSeq = null;
        ElementContentIterator nameIter = new ElementContentIterator();
        XmlQueryNodeSequence descriptionSeq = null;
        ElementContentIterator descriptionIter = new ElementContentIterator();
        XmlQueryOutput output = runtime.Output;
        if ((iCount == 0.0)) {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("No natural classes have been defined in this analysis of ");
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(".");
            output.WriteEndElement();
        } else {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("The following natural classes have been defined in this analysis of  ");
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(".");
            output.WriteEndElement();
            output.WriteStartElementLocalName("table");
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tLeftOffset");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("border");
            output.WriteStringUnchecked("1");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("tr");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Class");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            // The second header depends on which kinds exist. When both counts are nonzero it
            // reads Phonemes, a br, then Features. Otherwise it reads Features only when segments
            // are zero and features nonzero. Example: 0 segments and 4 features give Features; 0
            // and 0 give Phonemes.
            if (((iCountSegments != 0.0) && (iCountFeatures != 0.0))) {
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Phonemes/");
                output.WriteStartElementUnchecked("br");
                output.StartElementContentUnchecked();
                output.WriteEndElementUnchecked("br");
                output.WriteStringUnchecked("Features");
            } else {
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked(iCountSegments != 0.0 || iCountFeatures == 0.0 ? "Phonemes" : "Features");
            }
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Class Name");
            output.WriteEndElementUnchecked("th");
            output.WriteStartElementUnchecked("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Class Description");
            output.WriteEndElementUnchecked("th");
            output.WriteEndElementUnchecked("tr");
            // NCSegments is the left input of the union and NCFeatures the right. The loop answers
            // each request from the UnionIterator with the next node of the list it asks for, or
            // with null once that list is used up.
            classSeq = XmlQueryNodeSequence.CreateOrReuse(classSeq);
            classSortKeys.Create();
            classUnion.Create(runtime);
            int segmentIndex = 0;
            int featureIndex = -1;
            // The right list is only started when the iterator returns InitRightIterator. That is
            // where featureIndex first becomes 0; until then its -1 is never read.
            XPathNavigator nextNode = segmentIndex < NCSegments.Count ? NCSegments[segmentIndex] : null;
            bool unionDone = false;
            while (!unionDone) {
                switch (classUnion.MoveNext(nextNode)) {
                    case SetIteratorResult.NoMoreNodes:
                        unionDone = true;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        featureIndex = 0;
                        nextNode = featureIndex < NCFeatures.Count ? NCFeatures[featureIndex] : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        segmentIndex++;
                        nextNode = segmentIndex < NCSegments.Count ? NCSegments[segmentIndex] : null;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        featureIndex++;
                        nextNode = featureIndex < NCFeatures.Count ? NCFeatures[featureIndex] : null;
                        break;
                    default:
                        // Any other result yields a node of the union. It is cloned into classSeq
                        // with exactly one sort key, and nextNode is cleared before the next
                        // MoveNext call.
                        classSeq.AddClone(classUnion.Current);
                        XmlCollation collation = runtime.GetCollation(0);
                        sortKeyIter.Create(classUnion.Current, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
                        // The key is the first child with atomized name 85, which is also the
                        // first node the Class column passes to dl. A class without that child
                        // gets an empty key.
                        classSortKeys.AddStringSortKey(collation, sortKeyIter.MoveNext() ? sortKeyIter.Current.Value : "");
                        classSortKeys.FinishSortKeys();
                        nextNode = null;
                        break;
                }
            }
            // Rows are reordered by those keys under collation 0 before any of them is written.
            classSeq.SortByKeys(classSortKeys.Keys);
            for (int position1 = 0; position1 < classSeq.Count; position1++) {
                XPathNavigator naturalClass = classSeq[position1];
                output.WriteStartElementUnchecked("tr");
                output.WriteStartElementLocalName("td");
                // Each cell's children are collected into a sequence that is emptied for every row
                // and then handed to a cell writer. The name and description cells use the same
                // pattern with atomized names 38 and 100.
                abbreviationSeq = XmlQueryNodeSequence.CreateOrReuse(abbreviationSeq);
                abbreviationIter.Create(naturalClass, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
                while (abbreviationIter.MoveNext()) {
                    abbreviationSeq.AddClone(abbreviationIter.Current);
                }
                FxtM3MorphologySketch.dl(runtime, abbreviationSeq);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                string prefix = naturalClass.Prefix;
                string localName = naturalClass.LocalName;
                // Only an unprefixed element named PhNCFeatures is shown through its feature
                // values, meaning children 70 under each child 48, passed to di. Every other
                // class, prefixed or not, is shown as a list of its 163 children through ej.
                if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName, "PhNCFeatures")) {
                    featureSeq = XmlQueryNodeSequence.CreateOrReuse(featureSeq);
                    featureIter.Create(naturalClass, runtime.GetAtomizedName(48), runtime.GetAtomizedName(1));
                    while (featureIter.MoveNext()) {
                        featureValueIter.Create(featureIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                        while (featureValueIter.MoveNext()) {
                            featureSeq.AddClone(featureValueIter.Current);
                        }
                    }
                    FxtM3MorphologySketch.di(runtime, featureSeq);
                } else {
                    // Before any content, the td may get type="tRtl". The first flag from
                    // bVernRightToLeft whose value is exactly "1" adds it once and ends the loop.
                    // This works only because no content has been started on the cell yet.
                    IList<XPathNavigator> rightToLeftFlags = FxtM3MorphologySketch.bVernRightToLeft(runtime);
                    for (int position3 = 0; position3 < rightToLeftFlags.Count; position3++) {
                        XPathNavigator flag = rightToLeftFlags[position3];
                        if (string.Equals(flag.Value, "1")) {
                            output.WriteStartAttributeUnchecked("type");
                            output.WriteStringUnchecked("tRtl");
                            output.WriteEndAttributeUnchecked();
                            break;
                        }
                    }
                    segmentSeq = XmlQueryNodeSequence.CreateOrReuse(segmentSeq);
                    segmentIter.Create(naturalClass, runtime.GetAtomizedName(163), runtime.GetAtomizedName(1));
                    while (segmentIter.MoveNext()) {
                        segmentSeq.AddClone(segmentIter.Current);
                    }
                    FxtM3MorphologySketch.ej(runtime, segmentSeq);
                }
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                nameSeq = XmlQueryNodeSequence.CreateOrReuse(nameSeq);
                nameIter.Create(naturalClass, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                while (nameIter.MoveNext()) {
                    nameSeq.AddClone(nameIter.Current);
                }
                FxtM3MorphologySketch.dl(runtime, nameSeq);
                output.WriteEndElement();
                output.WriteStartElementLocalName("td");
                descriptionSeq = XmlQueryNodeSequence.CreateOrReuse(descriptionSeq);
                descriptionIter.Create(naturalClass, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                while (descriptionIter.MoveNext()) {
                    descriptionSeq.AddClone(descriptionIter.Current);
                }
                FxtM3MorphologySketch.dl(runtime, descriptionSeq);
                output.WriteEndElement();
                output.WriteEndElementUnchecked("tr");
            }
            // Closes the table. When iCount is zero only the paragraph above is written and no
            // table exists to close.
            output.WriteEndElement();
        }
    }

    /// <summary>
    /// affixAlloFeats is the only one of the four conditions supplied by the caller; the other
    /// three lists are fetched from the runtime inside the test.
    /// </summary>
    private static void WriteAllomorphConditioning(XmlQueryRuntime runtime, IList<XPathNavigator> affixAlloFeats, XPathNavigator sLangName) {
        XmlQueryOutput output = runtime.Output;
        // The short paragraph is written only when all four lists are empty. Any one nonempty list
        // selects the second branch, for example a single inflection class with no environments.
        if (((FxtM3MorphologySketch.PhEnvironments(runtime).Count == 0) && (FxtM3MorphologySketch.MoInflClasses(runtime).Count == 0) && (FxtM3MorphologySketch.MoStemNames(runtime).Count == 0) && affixAlloFeats.Count == 0)) {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("This analysis of ");
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(" has no phonological conditioning of allomorphs.");
            output.WriteEndElement();
        } else {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("This analysis of ");
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(" has phonological conditioning of allomorphs.");
            output.WriteEndElement();
            // The paragraph is already closed, so gb's output follows it as a sibling, with
            // sLangName and affixAlloFeats passed through unchanged.
            FxtM3MorphologySketch.gb(runtime, sLangName, affixAlloFeats);
        }
    }
}
