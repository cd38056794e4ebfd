/*
 * Writes parts of a generated XSLT stylesheet through the runtime's output writer: header comments
 * and named xsl:template elements, each built node by node with start and end calls. One method
 * reads every node returned by affixTemplates and builds one inflectional template from its
 * attributes and child elements. It then passes that same node to other methods, which write slot
 * variables, further content and one slot template per prefix or suffix slot. The other three
 * methods write fixed templates, but one of them adds an xsl:when branch for each part-of-speech
 * node that has a certain child. The methods take only the runtime as argument, and the Unchecked
 * writer calls skip the writer's own consistency checks, so each start must be paired with its end
 * by hand.
 */
#pragma warning disable 1591

namespace System.Xml.Xsl.CompiledQuery {
    using System;
    using System.Collections;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using System.Xml.Xsl.Runtime;
    using System.Collections.Generic;
    
    
    public static partial class FxtM3ParserToXAmpleWordGrammarDebuggingXSLT {
        
        /// <summary>
        /// For each node in the list from affixTemplates, writes a header comment and a named
        /// template, then what qz writes, then a slot template for each prefix slot (sorted) and
        /// each suffix slot. The cursors, iterators and sequences are declared once outside the
        /// loop. Each one is resynced with SyncToNavigator or emptied with CreateOrReuse before it
        /// is used, so values from the previous node do not carry over.
        /// </summary>
        private static void WriteInflectionalTemplates(XmlQueryRuntime runtime) {
            // Separate navigators are kept so that moving one to an attribute or a parent does not
            // move the cursor another expression still relies on.
            XPathNavigator commentPathNav = null; XPathNavigator namePathNav = null; XPathNavigator fullAnalysisNav = null;
            XPathNavigator fullParentNav = null; XPathNavigator fullGrandparentNav = null;
            XPathNavigator affixParentNav = null; XPathNavigator affixGrandparentNav = null; XPathNavigator pathNav = null;
            ElementContentIterator nameIterator = default(ElementContentIterator);
            ElementContentIterator prefixSlotIterator = default(ElementContentIterator);
            ElementContentIterator suffixSlotIterator = default(ElementContentIterator);
            XmlQueryNodeSequence fullSequence = null; XmlQueryNodeSequence affixSequence = null;
            XmlQueryNodeSequence pathSequence = null; XmlQueryNodeSequence prefixSlots = null;
            // The accumulator collects one set of sort keys per prefix slot and is restarted for
            // every template node.
            XmlSortKeyAccumulator sortKeys = default(XmlSortKeyAccumulator);
            XmlQueryOutput output=runtime.Output;
            // idx starts at -1 because the loop pre-increments it, and an empty list writes
            // nothing at all.
            int idx=-1;
            IList<XPathNavigator> list=affixTemplates(runtime);
            while ((++idx)<list.Count) {
                XPathNavigator templateNode = list[idx];
                output.WriteStartComment();
                // The attribute value is appended directly after the fixed heading with no
                // separator, so a value "X" makes the heading read "InflectionalTemplateX".
                output.WriteCommentString("\n\t\t\t- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t\tInflectionalTemplate");
                // If the attribute is absent, an empty string is written and the comment is still
                // produced.
                output.WriteCommentString((commentPathNav = SyncToNavigator(commentPathNav, templateNode)).MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1)) ? commentPathNav.Value : "");
                output.WriteCommentString("\n\t\t\tParams: none\n\t\t\t- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t ");
                output.WriteEndComment();
                output.WriteStartElement("xsl", "template", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("name");
                output.WriteStringUnchecked("InflectionalTemplate");
                // The template name is built from the same attribute as the heading, so both
                // match. Two nodes with equal attribute values would produce two templates with
                // the same name.
                output.WriteStringUnchecked((namePathNav = SyncToNavigator(namePathNav, templateNode)).MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1)) ? namePathNav.Value : "");
                output.WriteEndAttributeUnchecked();
                // The seq element stays open while WriteSlotMorphVariables writes into it, and its
                // step attribute has to be finished before any child content.
                output.WriteStartElementLocalName("seq");
                output.WriteStartAttributeUnchecked("step");
                output.WriteStringUnchecked("Try to apply inflectional template '");
                // Only the first child element with this name is read, and its string value is
                // used; if there is no such child, an empty string goes into the step text.
                nameIterator.Create(templateNode, runtime.GetAtomizedName(29), runtime.GetAtomizedName(1));
                output.WriteStringUnchecked(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
                output.WriteStringUnchecked("'.  The result will be a ");
                // "Stem" is chosen only when the attribute exists and equals "false" exactly,
                // compared ordinally and case-sensitively. An absent attribute or any other value,
                // "False" included, gives "Full".
                output.WriteStringUnchecked((fullAnalysisNav = SyncToNavigator(fullAnalysisNav, templateNode)).MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) && string.Equals(fullAnalysisNav.Value, "false") ? "Stem" : "Full");
                output.WriteStringUnchecked(" analysis node.");
                output.WriteEndAttributeUnchecked();
                // CreateOrReuse returns the previous iteration's sequence emptied, so each node's
                // grandparent list starts clean.
                fullSequence = XmlQueryNodeSequence.CreateOrReuse(fullSequence);
                fullParentNav = SyncToNavigator(fullParentNav, templateNode);
                // The grandparent is added only when both parent steps succeed; otherwise
                // WriteSlotMorphVariables gets an empty sequence.
                if (fullParentNav.MoveToParent()) {
                    fullGrandparentNav = SyncToNavigator(fullGrandparentNav, fullParentNav);
                    if (fullGrandparentNav.MoveToParent()) fullSequence.AddClone(fullGrandparentNav);
                }
                // Everything written by this call lands inside the open seq element, before the
                // two closing calls below.
                WriteSlotMorphVariables(runtime, templateNode, templateNode, fullSequence, "N");
                // The first end closes the seq element opened above and the second closes
                // xsl:template, so WriteSlotMorphVariables must leave the output at the same
                // nesting depth it found.
                output.WriteEndElement();
                output.WriteEndElement();
                // This is built the same way as fullSequence but kept as a separate sequence for
                // the call to qz.
                affixSequence = XmlQueryNodeSequence.CreateOrReuse(affixSequence);
                affixParentNav = SyncToNavigator(affixParentNav, templateNode);
                if (affixParentNav.MoveToParent()) {
                    affixGrandparentNav = SyncToNavigator(affixGrandparentNav, affixParentNav);
                    if (affixGrandparentNav.MoveToParent()) affixSequence.AddClone(affixGrandparentNav);
                }
                // This call comes after xsl:template has been closed, so whatever qz writes
                // follows the template at the outer level.
                qz(runtime, templateNode, templateNode, affixSequence);
                pathSequence = XmlQueryNodeSequence.CreateOrReuse(pathSequence);
                pathNav = SyncToNavigator(pathNav, templateNode);
                // pathSequence holds the attribute node only when it exists. Both slot loops read
                // pathSequence[0].Value from it and fall back to an empty string when it is empty.
                if (pathNav.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) pathSequence.AddClone(pathNav);
                prefixSlots = XmlQueryNodeSequence.CreateOrReuse(prefixSlots);
                sortKeys.Create();
                int position = 0;
                // The prefix slots are gathered before anything is written so that they can be
                // reordered by their keys.
                prefixSlotIterator.Create(templateNode, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
                while (prefixSlotIterator.MoveNext()) {
                    position++;
                    prefixSlots.AddClone(prefixSlotIterator.Current);
                    // Each slot's key is its 1-based position in child order, so three slots get
                    // the keys 1, 2 and 3. FinishSortKeys is called once per node so that key i
                    // belongs to prefixSlots[i].
                    sortKeys.AddIntSortKey(runtime.GetCollation(1), position);
                    sortKeys.FinishSortKeys();
                }
                // The order comes from these integer keys under collation 1; because the keys rise
                // in child order, an ascending sort keeps the original child order.
                prefixSlots.SortByKeys(sortKeys.Keys);
                for (int slotIdx = -1; (++slotIdx) < prefixSlots.Count; ) {
                    // Each prefix slot is passed the text "prefix" and the attribute value, each
                    // wrapped as a text result tree fragment.
                    WriteSlotTemplate(runtime, prefixSlots[slotIdx], runtime.TextRtfConstruction("prefix", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(pathSequence.Count > 0 ? pathSequence[0].Value : "", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"));
                }
                // Suffix slots are not collected or sorted; each one is written as soon as the
                // iterator reaches it, in child order.
                suffixSlotIterator.Create(templateNode, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
                while (suffixSlotIterator.MoveNext()) {
                    WriteSlotTemplate(runtime, suffixSlotIterator.Current, runtime.TextRtfConstruction("suffix", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(pathSequence.Count > 0 ? pathSequence[0].Value : "", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"));
                }
            }
        }
        
        /// <summary>
        /// Writes one fixed template and reads no input. When the generated template runs on a stem
        /// node, it rebuilds the node's siblings with a new full element in the stem's place, so
        /// the result order is preceding siblings, full, following siblings.
        /// </summary>
        private static void WriteUninflectedStemProduction(XmlQueryRuntime runtime) {
            XmlQueryOutput output=runtime.Output;
            output.WriteStartComment();
            output.WriteCommentString("\n\t\t - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t UninflectedStemProduction\n\t\t Params: none\n\t\t - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t  ");
            output.WriteEndComment();
            output.WriteStartElement("xsl", "template", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("UninflectedStemProduction");
            output.WriteEndAttributeUnchecked();
            // The seq element stays open through all of the body below and is closed by the first
            // of the two final WriteEndElement calls.
            output.WriteStartElementLocalName("seq");
            output.WriteStartAttributeUnchecked("step");
            output.WriteStringUnchecked("Try to build a Full analysis node on an uninflected Stem node.");
            output.WriteEndAttributeUnchecked();
            output.WriteStartComment();
            output.WriteCommentString("copy what\'s before the stem");
            output.WriteEndComment();
            // The generated for-each copies each preceding sibling element before the full element
            // is written, which keeps the siblings in document order.
            output.WriteStartElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("preceding-sibling::*");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked(".");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartComment();
            output.WriteCommentString("have a full");
            output.WriteEndComment();
            // The xsl:attribute instructions come first inside full because XSLT does not allow
            // attributes to be added after child content. Moving the xsl:if or the copy-of above
            // them would be an error in the generated stylesheet.
            output.WriteStartElementUnchecked("full");
            output.StartElementContentUnchecked();
            // syncat, syncatAbbr and requiresInfl are each copied from the same-named attribute of
            // the context node through xsl:value-of.
            output.WriteStartElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("syncat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("@syncat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("syncatAbbr");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("@syncatAbbr");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("requiresInfl");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("@requiresInfl");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            // The inflected attribute always gets the literal "-" through xsl:text and is not
            // copied from the stem.
            output.WriteStartElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("inflected");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("-");
            output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            // The failure element is added only when @blocksInflection is exactly '+'. The full
            // element is still built in that case, with the failure placed before the copy of the
            // stem.
            output.WriteStartElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("test");
            output.WriteStringUnchecked("@blocksInflection=\'+\'");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("failure");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Tried to make the stem be uninflected, but the stem has been inflected via a template that requires more derivation.  Therefore, a derivational affix or a compound rule must apply first.");
            output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("failure");
            output.WriteEndElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
            // This copies the whole stem node into full, after its attributes and any failure
            // element.
            output.WriteStartElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked(".");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("full");
            output.WriteStartComment();
            output.WriteCommentString(" copy what\'s after the stem ");
            output.WriteEndComment();
            // Following siblings are copied after full has been closed, so they stay outside it.
            output.WriteStartElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("following-sibling::*");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked(".");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
            // This closes seq, and the next call closes the xsl:template opened by the checked
            // WriteStartElement.
            output.WriteEndElement();
            output.WriteEndElement();
        }
        
        /// <summary>
        /// Writes a template whose xsl:choose returns the value of $sSuccess when the two
        /// categories count as compatible. The choose has no otherwise branch, so when no test
        /// matches, the generated template produces nothing.
        /// </summary>
        private static void WriteTestCompatibleCategories(XmlQueryRuntime runtime) {
            XmlQueryOutput output=runtime.Output;
            output.WriteStartComment();
            output.WriteCommentString("\n\t\t - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t TestCompatibleCategories\n\t\t Params: firstCat\n\t\t secondCat\n\t\t - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t  ");
            output.WriteEndComment();
            output.WriteStartElement("xsl", "template", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("TestCompatibleCategories");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("sFirstCat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("sSecondCat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("test");
            // A missing, '0' or empty first category, or an empty second one, counts as
            // compatible; for example, sFirstCat '0' with sSecondCat 'v' succeeds here.
            output.WriteStringUnchecked("not($sFirstCat) or $sFirstCat = \'0\' or $sFirstCat = \'\' or $sSecondCat = \'\'");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("$sSuccess");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("test");
            // Equal categories succeed; the branches generated below are only reached when the
            // categories differ and both are non-empty.
            output.WriteStringUnchecked("$sFirstCat = $sSecondCat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("$sSuccess");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartComment();
            output.WriteCommentString(" build all the possible subcategory combinations here ");
            output.WriteEndComment();
            // One xsl:when is written for each part-of-speech node that has at least one child
            // with atomized name 33, in list order; nodes without such a child add no branch.
            IList<XPathNavigator> list=partsOfSpeech(runtime);
            int idx=-1;
            ElementContentIterator subcategoryTest = default(ElementContentIterator);
            ElementContentIterator subcategoryIterator = default(ElementContentIterator);
            XPathNavigator abbrNav = null; XPathNavigator abbrSeqNav = null;
            XmlQueryNodeSequence abbrSequence = null; XmlQueryNodeSequence subcategories = null;
            while ((++idx)<list.Count) {
                var categoryNode=list[idx];
                subcategoryTest.Create(categoryNode, runtime.GetAtomizedName(33), runtime.GetAtomizedName(1));
                // MoveNext is used only to test whether such a child exists; the child itself is
                // never read.
                if (subcategoryTest.MoveNext()) {
                    output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                    output.WriteStartAttributeUnchecked("test");
                    output.WriteStringUnchecked("$sFirstCat = \'");
                    // An attribute value "n" produces the test $sFirstCat = 'n'.
                    output.WriteStringUnchecked((abbrNav = SyncToNavigator(abbrNav, categoryNode)).MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1)) ? abbrNav.Value : "");
                    output.WriteStringUnchecked("\'");
                    output.WriteEndAttributeUnchecked();
                    output.StartElementContentUnchecked();
                    output.WriteStartElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
                    output.WriteStartAttributeUnchecked("test");
                    // attributeOutput keeps the stylesheet writer because StartRtfConstruction
                    // replaces output with a fragment writer. Everything written to the runtime
                    // output until EndRtfConstruction goes into that fragment and not into the
                    // stylesheet.
                    XmlQueryOutput attributeOutput = output;
                    runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl", out output);
                    abbrSequence = XmlQueryNodeSequence.CreateOrReuse(abbrSequence);
                    abbrSeqNav = SyncToNavigator(abbrSeqNav, categoryNode);
                    // abbrSequence holds the category's attribute node when it exists; otherwise
                    // it stays empty.
                    if (abbrSeqNav.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) abbrSequence.AddClone(abbrSeqNav);
                    subcategories = XmlQueryNodeSequence.CreateOrReuse(subcategories);
                    // Every child with atomized name 34 is collected in order; the sequence may be
                    // empty.
                    subcategoryIterator.Create(categoryNode, runtime.GetAtomizedName(34), runtime.GetAtomizedName(1));
                    while (subcategoryIterator.MoveNext()) subcategories.AddClone(subcategoryIterator.Current);
                    // Whatever rb writes while the redirect is active becomes the text of the
                    // xsl:if test attribute.
                    rb(runtime, categoryNode, abbrSequence, subcategories);
                    // EndRtfConstruction restores output to the stylesheet writer and returns the
                    // fragment. The fragment's string value is written into the test attribute
                    // that was opened before the redirect, so the fragment must be ended before
                    // that attribute is closed.
                    attributeOutput.WriteStringUnchecked(runtime.EndRtfConstruction(out output).Value);
                    // output is once again the stylesheet writer here, so this closes the test
                    // attribute on the real output.
                    output.WriteEndAttributeUnchecked();
                    output.StartElementContentUnchecked();
                    output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                    output.WriteStartAttributeUnchecked("select");
                    output.WriteStringUnchecked("$sSuccess");
                    output.WriteEndAttributeUnchecked();
                    output.StartElementContentUnchecked();
                    output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                    output.WriteEndElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
                    output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                };
            };
            // This closes the choose after the fixed branches and the generated ones; the final
            // call closes the checked xsl:template.
            output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElement();
        }
        
        /// <summary>
        /// Writes one fixed template. The header comment text says TestProdRestricts, but callers
        /// must use the name attribute, TestCompatibleProdRestricts.
        /// </summary>
        private static void WriteTestCompatibleProdRestricts(XmlQueryRuntime runtime) {
            XmlQueryOutput output=runtime.Output;
            output.WriteStartComment();
            output.WriteCommentString("\n\t\t\t- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t\tTestProdRestricts\n\t\t\tParams: stemProdRestricts\n\t\t\tmemberProdRestricts\n\t\t\t- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t");
            output.WriteEndComment();
            output.WriteStartElement("xsl", "template", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("TestCompatibleProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("stemProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("memberProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("test");
            // A member list that is exactly ',' succeeds at once, without calling the helper
            // template.
            output.WriteStringUnchecked("$memberProdRestricts = \',\'");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("$sSuccess");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
            output.StartElementContentUnchecked();
            // Otherwise the result is whatever TestCompatibleProdRestrict (with no trailing s)
            // returns. The stem list is passed to it as sList, and the member list keeps its own
            // parameter name.
            output.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("TestCompatibleProdRestrict");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("sList");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("$stemProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteStartAttributeUnchecked("name");
            output.WriteStringUnchecked("memberProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("select");
            output.WriteStringUnchecked("$memberProdRestricts");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            output.WriteEndElement();
        }
    }
}

#pragma warning restore 1591
