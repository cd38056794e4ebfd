/*
 * Writes grammar-rule text through the XSLT query runtime. For each part-of-speech node it walks
 * the entries two element levels down. It writes a "Fully analyzed stem with a final inflectional
 * template" rule for each entry whose flag attribute is "true" and that has at least one child of
 * either of two list element kinds. Each rule is built in a fixed order: header and name, template
 * names from both lists around " Stem", a fixed percolation block, a synCat line (braced with stem
 * features when the grandparent holds certain children), constraints for both lists, then a tail.
 * A temporary text fragment, holding "N" characters or nothing and built from id lookups, is
 * shared by the name writers and the tail. Node sequences and navigators are declared once and
 * reused for every entry rather than allocated each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;

public static partial class FxtM3ParserToToXAmpleGrammar {
	
	/// <summary>
	/// Returns nothing; every result is text written to the runtime's output, ordered by the
	/// part-of-speech list and, within it, by document order of the entries.
	/// </summary>
	private static void OutputFinalInflectionRules(XmlQueryRuntime runtime, XPathNavigator context) {
	    XmlQueryNodeSequence posMatches = default(XmlQueryNodeSequence);
	    XPathNavigator posNav = default(XPathNavigator);
	    ElementContentIterator msaIter = default(ElementContentIterator), stemMsaIter = default(ElementContentIterator);
	    XPathNavigator finalPosNav = default(XPathNavigator);
	    UnionIterator testUnion = default(UnionIterator);
	    ElementContentIterator testIntroIter = default(ElementContentIterator), testIrregularIter = default(ElementContentIterator);
	    XPathNavigator ruleNameNav = default(XPathNavigator);
	    UnionIterator formUnion = default(UnionIterator);
	    ElementContentIterator formIntroIter = default(ElementContentIterator), formIrregularIter = default(ElementContentIterator);
	    XPathNavigator formNav = default(XPathNavigator), lookupNav = default(XPathNavigator);
	    XmlQueryNodeSequence introSeq = default(XmlQueryNodeSequence);
	    ElementContentIterator introIter = default(ElementContentIterator);
	    XmlQueryNodeSequence irregularSeq = default(XmlQueryNodeSequence);
	    ElementContentIterator irregularIter = default(ElementContentIterator);
	    XmlQueryNodeSequence deletions = default(XmlQueryNodeSequence);
	    XPathNavigator deletionParentNav = default(XPathNavigator), deletionGrandparentNav = default(XPathNavigator);
	    ElementContentIterator deletionIter = default(ElementContentIterator);
	    XPathNavigator synCatParentNav = default(XPathNavigator), synCatGrandparentNav = default(XPathNavigator), synCatNav = default(XPathNavigator);
	    XmlQueryNodeSequence posMatchSeq = default(XmlQueryNodeSequence);
	    XPathNavigator matchParentNav = default(XPathNavigator), matchGrandparentNav = default(XPathNavigator), matchNav = default(XPathNavigator);
	    XmlQueryItemSequence fullItems = default(XmlQueryItemSequence);
	    XPathNavigator plainParentNav = default(XPathNavigator), plainGrandparentNav = default(XPathNavigator), plainSynCatNav = default(XPathNavigator);
	    XmlQueryNodeSequence constraintIntroSeq = default(XmlQueryNodeSequence);
	    ElementContentIterator constraintIntroIter = default(ElementContentIterator);
	    XmlQueryNodeSequence constraintIrregularSeq = default(XmlQueryNodeSequence);
	    ElementContentIterator constraintIrregularIter = default(ElementContentIterator);
	    // Every main-text write goes through this local, because it is swapped to a fragment
	    // builder while fullTemplate is built and swapped back afterwards.
	    XmlQueryOutput output = runtime.Output;
	    // The list is fetched once. If it is empty, the loop is skipped and only the remaining
	    // rules are written.
	    IList<XPathNavigator> partsOfSpeech = PartsOfSpeech(runtime);
	    for (int posIndex = 0; posIndex < partsOfSpeech.Count; posIndex++) {
	        XPathNavigator pos = partsOfSpeech[posIndex];
	        // CreateOrReuse clears and returns the same sequence on each pass. posMatches
	        // therefore holds this part of speech's attribute node or nothing, and callees see
	        // that content only until the next pass refills it.
	        posMatches = XmlQueryNodeSequence.CreateOrReuse(posMatches);
	        posNav = XmlQueryRuntime.SyncToNavigator(posNav, pos);
	        // The node is added only when the attribute exists, so posMatches is empty for a part
	        // of speech that lacks it.
	        if (posNav.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1))) {
	            posMatches.AddClone(posNav);
	        }
	        
	        // Two nested element-child walks reach the candidate entries: children of the part of
	        // speech, then their children. Nodes at other depths or with other element names are
	        // never visited.
	        msaIter.Create(pos, runtime.GetAtomizedName(41), runtime.GetAtomizedName(1));
	        while (msaIter.MoveNext()) {
	            stemMsaIter.Create(msaIter.Current, runtime.GetAtomizedName(42), runtime.GetAtomizedName(1));
	            while (stemMsaIter.MoveNext()) {
	                XPathNavigator stemMsa = stemMsaIter.Current;
	                finalPosNav = XmlQueryRuntime.SyncToNavigator(finalPosNav, stemMsa);
	                // The comparison is exact and case-sensitive. A missing attribute, "True" or
	                // "1" all skip the entry, and no text at all is written for it.
	                if (!finalPosNav.MoveToAttribute(runtime.GetAtomizedName(59), runtime.GetAtomizedName(1)) || !string.Equals(finalPosNav.Value, "true"))
	                    continue;
	                
	                // This is an existence test over the union of the entry's two child lists. The
	                // loop feeds nodes on demand and stops at the first result that is not a
	                // request for input. Only NoMoreNodes, meaning both lists are empty, skips the
	                // entry. For example, an entry with no children of the first kind but one of
	                // the second still gets a rule.
	                testUnion.Create(runtime);
	                testIntroIter.Create(stemMsa, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
	                XPathNavigator testNode = testIntroIter.MoveNext() ? testIntroIter.Current : null;
	                SetIteratorResult testResult;
	                while (true) {
	                    testResult = testUnion.MoveNext(testNode);
	                    if (testResult == SetIteratorResult.InitRightIterator) {
	                        testIrregularIter.Create(stemMsa, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
	                        testNode = testIrregularIter.MoveNext() ? testIrregularIter.Current : null;
	                    }
	                    else if (testResult == SetIteratorResult.NeedLeftNode) {
	                        testNode = testIntroIter.MoveNext() ? testIntroIter.Current : null;
	                    }
	                    else if (testResult == SetIteratorResult.NeedRightNode) {
	                        testNode = testIrregularIter.MoveNext() ? testIrregularIter.Current : null;
	                    }
	                    else {
	                        break;
	                    }
	                }
	                if (testResult == SetIteratorResult.NoMoreNodes)
	                    continue;
	                
	                // The rule name is the entry's attribute value, or empty if the attribute is
	                // missing. It is written to the main text before the redirect below, so it is
	                // not part of the fragment.
	                output.WriteString("\nrule {Fully analyzed stem with a final inflectional template ");
	                ruleNameNav = XmlQueryRuntime.SyncToNavigator(ruleNameNav, stemMsa);
	                output.WriteString(ruleNameNav.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? ruleNameNav.Value : "");
	                output.WriteString("}\n  Full = ");
	                // From here until EndRtfConstruction, output points at a temporary fragment
	                // builder. The "N" writes below therefore land in fullTemplate, not in the
	                // grammar text.
	                runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
	                formUnion.Create(runtime);
	                formIntroIter.Create(stemMsa, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
	                XPathNavigator formNode = formIntroIter.MoveNext() ? formIntroIter.Current : null;
	                while (true) {
	                    // This is the same union over both lists as the test above, now walked to
	                    // the end in document order. Each current node is handled in the final
	                    // else branch.
	                    SetIteratorResult formResult = formUnion.MoveNext(formNode);
	                    if (formResult == SetIteratorResult.NoMoreNodes)
	                        break;
	                    if (formResult == SetIteratorResult.InitRightIterator) {
	                        formIrregularIter.Create(stemMsa, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
	                        formNode = formIrregularIter.MoveNext() ? formIrregularIter.Current : null;
	                    }
	                    else if (formResult == SetIteratorResult.NeedLeftNode) {
	                        formNode = formIntroIter.MoveNext() ? formIntroIter.Current : null;
	                    }
	                    else if (formResult == SetIteratorResult.NeedRightNode) {
	                        formNode = formIrregularIter.MoveNext() ? formIrregularIter.Current : null;
	                    }
	                    else {
	                        formNav = XmlQueryRuntime.SyncToNavigator(formNav, formUnion.Current);
	                        // A union node without the reference attribute adds nothing. For one
	                        // that has it, the nodes named by its value are looked up. The first
	                        // of them whose attribute equals "false" writes "N" and ends the scan,
	                        // so each union node adds at most one "N". Two such nodes give "NN".
	                        if (formNav.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) {
	                            IList<XPathNavigator> referenced = LookupById(runtime, formUnion.Current, formNav.Value);
	                            for (int refIndex = 0; refIndex < referenced.Count; refIndex++) {
	                                lookupNav = XmlQueryRuntime.SyncToNavigator(lookupNav, referenced[refIndex]);
	                                if (lookupNav.MoveToAttribute(runtime.GetAtomizedName(46), runtime.GetAtomizedName(1)) && string.Equals(lookupNav.Value, "false")) {
	                                    output.WriteStringUnchecked("N");
	                                    break;
	                                }
	                            }
	                        }
	                        formNode = null;
	                    }
	                }
	                
	                // This restores output to the main writer and returns the finished fragment: a
	                // run of "N" characters, or empty. The same fragment goes to both name writers
	                // and to the tail.
	                XPathNavigator fullTemplate = runtime.EndRtfConstruction(out output);
	                // Only the first list's children are gathered here, in document order, for the
	                // names written before " Stem".
	                introSeq = XmlQueryNodeSequence.CreateOrReuse(introSeq);
	                introIter.Create(stemMsa, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
	                while (introIter.MoveNext()) {
	                    introSeq.AddClone(introIter.Current);
	                }
	                
	                // The two name calls differ only in their node list and first text flag: "Y"
	                // for the first list, "N" for the second. Their output brackets the literal "
	                // Stem".
	                WriteTemplateNames(runtime, introSeq, fullTemplate, runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("F", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"));
	                output.WriteString(" Stem");
	                irregularSeq = XmlQueryNodeSequence.CreateOrReuse(irregularSeq);
	                irregularIter.Create(stemMsa, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
	                while (irregularIter.MoveNext()) {
	                    irregularSeq.AddClone(irregularIter.Current);
	                }
	                
	                WriteTemplateNames(runtime, irregularSeq, fullTemplate, runtime.TextRtfConstruction("N", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("F", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"));
	                // This percolation and constraint text is the same for every rule. The tab
	                // runs only align the trailing "|" text in the written grammar.
	                output.WriteString("\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t | percolation\n  <Full synCat>       = <Stem synCat>\n  <Full morphoSyntax> = <Stem morphoSyntax>\n  <Full inflected>    = +\n  <Full requiresInflection> = -\n\t\t\t\t\t\t  | constraints\n  <Stem blocksInflection> = - | prevent a non-final template from immediately being inflected without any intervening derivation or compounding\n");
	                
	                // Collects children of one element name from the entry's grandparent, the
	                // part-of-speech level two steps up. If either parent step fails, the sequence
	                // stays empty and the plain synCat form below is used.
	                deletions = XmlQueryNodeSequence.CreateOrReuse(deletions);
	                deletionParentNav = XmlQueryRuntime.SyncToNavigator(deletionParentNav, stemMsa);
	                if (deletionParentNav.MoveToParent()) {
	                    deletionGrandparentNav = XmlQueryRuntime.SyncToNavigator(deletionGrandparentNav, deletionParentNav);
	                    if (deletionGrandparentNav.MoveToParent()) {
	                        deletionIter.Create(deletionGrandparentNav, runtime.GetAtomizedName(39), runtime.GetAtomizedName(1));
	                        while (deletionIter.MoveNext()) {
	                            deletions.AddClone(deletionIter.Current);
	                        }
	                    }
	                }
	                
	                // When the grandparent holds such children, the synCat line is wrapped in
	                // braces and followed by stem features. The grandparent's attribute value is
	                // placed on the line, or nothing if the attribute is missing.
	                if (deletions.Count != 0) {
	                    output.WriteString("{\n  <Stem  synCat>       = ");
	                    string synCat = "";
	                    synCatParentNav = XmlQueryRuntime.SyncToNavigator(synCatParentNav, stemMsa);
	                    if (synCatParentNav.MoveToParent()) {
	                        synCatGrandparentNav = XmlQueryRuntime.SyncToNavigator(synCatGrandparentNav, synCatParentNav);
	                        if (synCatGrandparentNav.MoveToParent()) {
	                            synCatNav = XmlQueryRuntime.SyncToNavigator(synCatNav, synCatGrandparentNav);
	                            if (synCatNav.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)))
	                                synCat = synCatNav.Value;
	                        }
	                    }
	                    output.WriteString(synCat);
	                    
	                    // posMatchSeq holds the grandparent's attribute node, in the same shape as
	                    // posMatches. It is passed with the atomic string "Full" and the "Stem_2"
	                    // and "Y" text flags.
	                    posMatchSeq = XmlQueryNodeSequence.CreateOrReuse(posMatchSeq);
	                    matchParentNav = XmlQueryRuntime.SyncToNavigator(matchParentNav, stemMsa);
	                    if (matchParentNav.MoveToParent()) {
	                        matchGrandparentNav = XmlQueryRuntime.SyncToNavigator(matchGrandparentNav, matchParentNav);
	                        if (matchGrandparentNav.MoveToParent()) {
	                            matchNav = XmlQueryRuntime.SyncToNavigator(matchNav, matchGrandparentNav);
	                            if (matchNav.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1))) {
	                                posMatchSeq.AddClone(matchNav);
	                            }
	                        }
	                    }
	                    
	                    fullItems = XmlQueryItemSequence.CreateOrReuse(fullItems, XmlILStorageConverter.StringToAtomicValue("Full", 2, runtime));
	                    WriteStemFeatures(runtime, stemMsa, posMatchSeq, fullItems, runtime.TextRtfConstruction("Stem_2", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"));
	                    output.WriteString("\n}");
	                }
	                
	                // This is a separate test rather than an else. Because deletions is not
	                // changed in between, exactly one of the two synCat forms is written for each
	                // rule.
	                if (deletions.Count == 0) {
	                    output.WriteString("  <Stem  synCat>       = ");
	                    string plainSynCat = "";
	                    plainParentNav = XmlQueryRuntime.SyncToNavigator(plainParentNav, stemMsa);
	                    if (plainParentNav.MoveToParent()) {
	                        plainGrandparentNav = XmlQueryRuntime.SyncToNavigator(plainGrandparentNav, plainParentNav);
	                        if (plainGrandparentNav.MoveToParent()) {
	                            plainSynCatNav = XmlQueryRuntime.SyncToNavigator(plainSynCatNav, plainGrandparentNav);
	                            if (plainSynCatNav.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)))
	                                plainSynCat = plainSynCatNav.Value;
	                        }
	                    }
	                    output.WriteString(plainSynCat);
	                }
	                
	                // Constraints for each list follow the synCat line. Both calls pass the label
	                // "Full" and differ only in the list and the first flag: "Y" for the first
	                // list, "N" for the second.
	                constraintIntroSeq = XmlQueryNodeSequence.CreateOrReuse(constraintIntroSeq);
	                constraintIntroIter.Create(stemMsa, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
	                while (constraintIntroIter.MoveNext()) {
	                    constraintIntroSeq.AddClone(constraintIntroIter.Current);
	                }
	                
	                WriteTemplateConstraints(runtime, constraintIntroSeq, runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), "Full");
	                constraintIrregularSeq = XmlQueryNodeSequence.CreateOrReuse(constraintIrregularSeq);
	                constraintIrregularIter.Create(stemMsa, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
	                while (constraintIrregularIter.MoveNext()) {
	                    constraintIrregularSeq.AddClone(constraintIrregularIter.Current);
	                }
	                
	                WriteTemplateConstraints(runtime, constraintIrregularSeq, runtime.TextRtfConstruction("N", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), "Full");
	                // The tail receives the same deletions, fragment and posMatches used above. It
	                // must therefore run after the synCat branch, while those still describe the
	                // current entry.
	                WriteFinalRuleTail(runtime, stemMsa, deletions, fullTemplate, posMatches);
	            }
	        }
	        
	        // Runs once per part of speech after all its entries, even when none qualified. At
	        // this point posMatches still holds that part of speech's attribute node.
	        WritePartOfSpeechRules(runtime, pos, posMatches);
	    }
	    
	    // Written once after the loop, from the original context node. It follows all
	    // part-of-speech rules, and is the only output when the list is empty.
	    WriteRemainingRules(runtime, context);
	}
}
