/*
 * Writes fragments of an XSLT stylesheet to the XmlQueryOutput in runtime.Output: xsl:variable,
 * xsl:choose, xsl:call-template and xsl:attribute elements, literal result elements and comments.
 * Input values come from the document through XPathNavigator parameters, such as template
 * attributes, slot nodes, slot types and attribute names. They become attribute text in the
 * written XSLT, so the output is only as valid as those strings. Every method writes at the
 * output's current position, so callers must invoke them while the right parent element is open
 * and in the order the target stylesheet needs. Several methods hand parts of their output to
 * short-named members of the same partial class. WriteStemNameList recurses over its input string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;


public static partial class FxtM3ParserToXAmpleWordGrammarDebuggingXSLT {
    
    private static void WriteInflClassCheck(XmlQueryRuntime runtime, XPathNavigator current, XPathNavigator sType, XPathNavigator iTemplateId, XPathNavigator sSlotType) {
        // All writes in this method go through this one output object, so element starts and ends
        // must stay balanced within the method.
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:comment
        {
            // The comment is written into the output stylesheet, not into this source.
            ctxt.WriteStartComment();
            ctxt.WriteCommentString("Check inflection class compatibility");
            ctxt.WriteEndComment();
        }
        // END Running xsl:comment
        // BEGIN Running xsl:variable
        {
            // The variable is declared before the xsl:choose so that the test strings written
            // below can refer to $sStemInflClass. Moving it after the choose would leave those
            // references unbound in the output.
            ctxt.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked("sStemInflClass");
            ctxt.WriteEndAttributeUnchecked();
            ctxt.StartElementContentUnchecked();
            // BEGIN Running xsl:value-of
            {
                ctxt.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                ctxt.WriteStartAttributeUnchecked("select");
                ctxt.WriteStringUnchecked("@inflClass");
                ctxt.WriteEndAttributeUnchecked();
                ctxt.StartElementContentUnchecked();
                ctxt.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
            }
            // END Running xsl:value-of
            ctxt.WriteEndElement();
        }
        // END Running xsl:variable
        // BEGIN Running xsl:choose
        {
            // This is the outer choose. Its xsl:when tests whether $morph has any inflClasses
            // child, and the xsl:otherwise below covers a morph with none.
            ctxt.WriteStartElement("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            ctxt.StartElementContentUnchecked();
            {
                // BEGIN Running xsl:when
                {
                    ctxt.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.WriteStartAttributeUnchecked("test");
                    ctxt.WriteStringUnchecked("$morph/inflClasses");
                    ctxt.WriteEndAttributeUnchecked();
                    ctxt.StartElementContentUnchecked();
                    {
                        // BEGIN Running xsl:choose
                        {
                            // This inner choose is only reached in the written XSLT when the morph
                            // does list inflection classes.
                            ctxt.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                            {
                                // BEGIN Running xsl:when
                                {
                                    ctxt.WriteStartElement("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                                    ctxt.WriteStartAttributeUnchecked("test");
                                    // The test passes when any inflClass under the morph's
                                    // inflClasses has an hvo equal to the stem's class, or when
                                    // the stem has no class at all. For example, a stem with
                                    // inflClass "" always passes, and a stem with "7" passes only
                                    // if some inflClass/@hvo is "7".
                                    ctxt.WriteStringUnchecked("$morph/inflClasses[inflClass/@hvo=$sStemInflClass] or $sStemInflClass=\'\'");
                                    ctxt.WriteEndAttributeUnchecked();
                                    ctxt.StartElementContentUnchecked();
                                    {
                                        // BEGIN Running xsl:call-template
                                        {
                                            ctxt.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                                            ctxt.WriteStartAttributeUnchecked("name");
                                            ctxt.WriteStringUnchecked("IndicateInflAffixSucceeded");
                                            ctxt.WriteEndAttributeUnchecked();
                                            ctxt.StartElementContentUnchecked();
                                            ctxt.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                                        }
                                        // END Running xsl:call-template
                                        qr(runtime, current, runtime.TextRtfConstruction(sType.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(@"y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(iTemplateId.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"));
                                    }
                                    ctxt.WriteEndElement();
                                }
                                // END Running xsl:when
                            }
                            {
                                // BEGIN Running xsl:otherwise
                                {
                                    ctxt.WriteStartElement("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                                    // This is the failing branch: the morph lists inflection
                                    // classes but none match the stem's. The output carries what
                                    // rm writes, given the slot type, instead of the success call.
                                    rm(runtime, current, runtime.TextRtfConstruction(sType.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(sSlotType.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"));
                                    ctxt.WriteEndElement();
                                }
                                // END Running xsl:otherwise
                            }
                            ctxt.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:choose
                    }
                    ctxt.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:when
            }
            {
                // BEGIN Running xsl:otherwise
                {
                    // This is the success path for morphs without inflClasses. It writes the same
                    // call-template and the same qr call as the matching branch above, so the two
                    // success paths must be changed together.
                    ctxt.WriteStartElement("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                    {
                        ctxt.WriteStartComment();
                        ctxt.WriteCommentString("No inflection classes to check; indicate success and try next slot (if any)");
                        ctxt.WriteEndComment();
                    }
                    // BEGIN Running xsl:call-template
                    {
                        ctxt.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                        ctxt.WriteStartAttributeUnchecked("name");
                        ctxt.WriteStringUnchecked("IndicateInflAffixSucceeded");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.StartElementContentUnchecked();
                        ctxt.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                    }
                    // END Running xsl:call-template
                    qr(runtime, current, runtime.TextRtfConstruction(sType.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(@"y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"), runtime.TextRtfConstruction(iTemplateId.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl"));
                    ctxt.WriteEndElement();
                }
                // END Running xsl:otherwise
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:choose
    }
    
    /// <summary>
    /// Writes an xsl:attribute whose name is the string value of sAttr and whose content is an
    /// xsl:value-of. That value-of selects the attribute of the same name on the path held in
    /// Member. Both values are written as raw text, so Member must already be an XPath expression
    /// valid where the written XSLT runs.
    /// </summary>
    private static void WriteMemberAttributeCopy(XmlQueryRuntime runtime, XPathNavigator Member, XPathNavigator sAttr) {
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:attribute
        {
            // The attribute name is taken verbatim from sAttr. An sAttr that is not a valid XML
            // name makes the written xsl:attribute fail when the output stylesheet runs.
            ctxt.WriteStartElement("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked(sAttr.Value);
            ctxt.WriteEndAttributeUnchecked();
            ctxt.StartElementContentUnchecked();
            {
                // BEGIN Running xsl:value-of
                {
                    ctxt.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.WriteStartAttributeUnchecked("select");
                    // The select is built by concatenation. For Member "$morph" and sAttr
                    // "wordType", the written select is "$morph/@wordType".
                    ctxt.WriteStringUnchecked(Member.Value);
                    ctxt.WriteStringUnchecked("/@");
                    ctxt.WriteStringUnchecked(sAttr.Value);
                    ctxt.WriteEndAttributeUnchecked();
                    ctxt.StartElementContentUnchecked();
                    ctxt.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:value-of
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:attribute
    }
    
    /// <summary>
    /// Writes a dashed comment header for a slot template. It then passes the slot name, template
    /// id and type to ry, which follows the header in the output.
    /// </summary>
    private static void WriteSlotTemplate(XmlQueryRuntime runtime, XPathNavigator current, XPathNavigator sType, XPathNavigator iTemplateId) {
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:variable
        XPathNavigator slotName;
        {
            // Only the exact string "prefix" yields "PrefixSlot". Any other sType, including
            // "suffix", "Prefix" or an empty value, yields "SuffixSlot".
            slotName = runtime.TextRtfConstruction(string.Equals((string)(sType.Value), "prefix") ? "PrefixSlot" : "SuffixSlot", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl");
        }
        // END Running xsl:variable
        // BEGIN Running xsl:comment
        {
            ctxt.WriteStartComment();
            // The header is a single XML comment built from three pieces: a dashed line, whatever
            // qw writes from the template id, slot name and current node, and a parameter note.
            // Anything written between WriteStartComment and WriteEndComment becomes comment text.
            ctxt.WriteCommentString("\n- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t\t ");
            // Each single navigator is wrapped as a one-item node sequence because qw takes
            // sequences. Null is given as the sequence to reuse, so a new one is made for each
            // wrapper.
            XmlQueryNodeSequence templateIds = XmlQueryNodeSequence.CreateOrReuse(null, iTemplateId);
            XmlQueryNodeSequence slotNames = XmlQueryNodeSequence.CreateOrReuse(null, slotName);
            XmlQueryNodeSequence currentNodes = XmlQueryNodeSequence.CreateOrReuse(null, current);
            qw(runtime, templateIds, slotNames, currentNodes);
            // The trailing note tells readers of the output that the slot template takes a morph
            // parameter, matching the with-param name "morph" used by the callers in this file.
            ctxt.WriteCommentString("\n\tParams: morph - morpheme to check\n- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -\n\t  ");
            ctxt.WriteEndComment();
        }
        // END Running xsl:comment
        ry(runtime, current, slotName, iTemplateId, sType);
    }
    
    /// <summary>
    /// Writes four xsl:variable elements: PrefixSlotMorphs, iPrefixSlotMorphs, SuffixSlotMorphs and
    /// iSuffixSlotMorphs. It then writes a comment and calls rx with bPartial, pos and template.
    /// The two morph variables call the slot template for the last prefix child and the first
    /// suffix child of the template. The two count variables derive a length from the morph
    /// variables, or fall back to "0".
    /// </summary>
    private static void WriteSlotMorphVariables(XmlQueryRuntime runtime, XPathNavigator current, XPathNavigator template, IList<XPathNavigator> pos, string bPartial) {
        ElementContentIterator prefixSlotCheck = new ElementContentIterator();
        ElementContentIterator prefixSlotIterator = new ElementContentIterator();
        ElementContentIterator currentPrefixSlotCheck = new ElementContentIterator();
        ElementContentIterator suffixSlotCheck = new ElementContentIterator();
        ElementContentIterator suffixSlotIterator = new ElementContentIterator();
        ElementContentIterator suffixSlotCountCheck = new ElementContentIterator();
        XmlQueryNodeSequence prefixTemplateNames = null;
        XmlQueryNodeSequence suffixTemplateNames = null;
        XPathNavigator prefixNavAttr = null;
        XPathNavigator suffixNavAttr = null;
        XmlQueryItemSequence prefixSlotNames = null;
        XmlQueryItemSequence suffixSlotNames = null;
        XmlQueryNodeSequence prefixSlots = null;
        XmlQueryNodeSequence lastPrefixSlot = null;
        XmlQueryNodeSequence firstSuffixSlot = null;
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:variable
        {
            // The four variables are written in a fixed order because each count variable's test
            // reads the morph variable written just before it.
            ctxt.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked("PrefixSlotMorphs");
            ctxt.WriteEndAttributeUnchecked();
            // The variable gets content only when the template has at least one child matched by
            // this name test. With none, PrefixSlotMorphs is written as an empty element.
            prefixSlotCheck.Create(template, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
            if (prefixSlotCheck.MoveNext()) {
                ctxt.StartElementContentUnchecked();
                // BEGIN Running xsl:call-template
                {
                    ctxt.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.WriteStartAttributeUnchecked("name");
                    {
                        prefixTemplateNames = XmlQueryNodeSequence.CreateOrReuse(prefixTemplateNames);
                        // The template's attribute, if present, supplies the template part of the
                        // call-template name. If it is missing, prefixTemplateNames stays empty
                        // and qw receives an empty sequence for that part.
                        prefixNavAttr = SyncToNavigator(prefixNavAttr, template);
                        if (prefixNavAttr.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                            prefixTemplateNames.AddClone(prefixNavAttr);
                        }
                        // The slot kind is passed to qw as the atomic string "PrefixSlot", the
                        // same text WriteSlotTemplate derives for a "prefix" type.
                        prefixSlotNames = XmlQueryItemSequence.CreateOrReuse(prefixSlotNames, XmlILStorageConverter.StringToAtomicValue("PrefixSlot", 0, runtime));
                        lastPrefixSlot = XmlQueryNodeSequence.CreateOrReuse(lastPrefixSlot);
                        prefixSlots = XmlQueryNodeSequence.CreateOrReuse(prefixSlots);
                        prefixSlotIterator.Create(template, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
                        // All matching children are gathered first so the loop below can tell
                        // which one is last.
                        while (prefixSlotIterator.MoveNext()) {
                            prefixSlots.AddClone(prefixSlotIterator.Current);
                        }
                        // Only the final index passes the test, so lastPrefixSlot holds one node:
                        // with three children, only index 2 is cloned. Zero children cannot reach
                        // here, because the guard above uses the same name test.
                        for (int index = 0; index < prefixSlots.Count; index++) {
                            if (index + 1 == prefixSlots.Count) {
                                lastPrefixSlot.AddClone(prefixSlots[index]);
                            }
                        }
                        // The prefix side starts from the last child in document order, while the
                        // suffix side below starts from the first. DocOrderDistinct hands qw the
                        // single node as a document-ordered sequence.
                        qw(runtime, prefixTemplateNames, prefixSlotNames, runtime.DocOrderDistinct(lastPrefixSlot));
                    }
                    ctxt.WriteEndAttributeUnchecked();
                    ctxt.StartElementContentUnchecked();
                    // BEGIN Running xsl:with-param
                    {
                        ctxt.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        ctxt.WriteStartAttributeUnchecked("name");
                        ctxt.WriteStringUnchecked("morph");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.WriteStartAttributeUnchecked("select");
                        // preceding-sibling::*[1] is the element just before the context node, so
                        // the called template first receives the morph immediately to its left.
                        ctxt.WriteStringUnchecked("preceding-sibling::*[1]");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.StartElementContentUnchecked();
                        ctxt.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                    }
                    // END Running xsl:with-param
                    ctxt.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:call-template
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:variable
        // BEGIN Running xsl:variable
        {
            // This variable is written whether or not prefix slots exist, so later output can
            // always refer to $iPrefixSlotMorphs.
            ctxt.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked("iPrefixSlotMorphs");
            ctxt.WriteEndAttributeUnchecked();
            // Guarded on the template's prefix slots, the same way PrefixSlotMorphs is guarded
            // above.
            currentPrefixSlotCheck.Create(template, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
            if (currentPrefixSlotCheck.MoveNext()) {
                ctxt.StartElementContentUnchecked();
                // BEGIN Running xsl:choose
                {
                    ctxt.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.StartElementContentUnchecked();
                    {
                        // BEGIN Running xsl:when
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.WriteStartAttributeUnchecked("test");
                            // In the written XSLT, the count is the string length of
                            // PrefixSlotMorphs only when that string contains no space; any space
                            // gives 0. For example, "aaa" yields 3 and "a a" yields 0.
                            ctxt.WriteStringUnchecked("not(contains($PrefixSlotMorphs, \' \'))");
                            ctxt.WriteEndAttributeUnchecked();
                            ctxt.StartElementContentUnchecked();
                            {
                                // BEGIN Running xsl:value-of
                                {
                                    ctxt.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                                    ctxt.WriteStartAttributeUnchecked("select");
                                    ctxt.WriteStringUnchecked("string-length($PrefixSlotMorphs)");
                                    ctxt.WriteEndAttributeUnchecked();
                                    ctxt.StartElementContentUnchecked();
                                    ctxt.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                                }
                                // END Running xsl:value-of
                            }
                            ctxt.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:when
                    }
                    {
                        // BEGIN Running xsl:otherwise
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.StartElementContentUnchecked();
                            // The otherwise branch writes the literal text 0 as the variable's
                            // value in the output.
                            ctxt.WriteStringUnchecked("0");
                            ctxt.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:otherwise
                    }
                    ctxt.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:choose
            } else {
                // Without prefix slots, the variable is just the literal "0", with no choose
                // written.
                ctxt.StartElementContentUnchecked();
                ctxt.WriteStringUnchecked("0");
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:variable
        // BEGIN Running xsl:variable
        {
            // This mirrors PrefixSlotMorphs, but for the suffix side and with the opposite sibling
            // direction.
            ctxt.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked("SuffixSlotMorphs");
            ctxt.WriteEndAttributeUnchecked();
            // This guard works like the prefix one, using the suffix name test. SuffixSlotMorphs
            // is written empty when the template has no such children.
            suffixSlotCheck.Create(template, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
            if (suffixSlotCheck.MoveNext()) {
                ctxt.StartElementContentUnchecked();
                // BEGIN Running xsl:call-template
                {
                    ctxt.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.WriteStartAttributeUnchecked("name");
                    {
                        suffixTemplateNames = XmlQueryNodeSequence.CreateOrReuse(suffixTemplateNames);
                        suffixNavAttr = SyncToNavigator(suffixNavAttr, template);
                        if (suffixNavAttr.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                            suffixTemplateNames.AddClone(suffixNavAttr);
                        }
                        suffixSlotNames = XmlQueryItemSequence.CreateOrReuse(suffixSlotNames, XmlILStorageConverter.StringToAtomicValue("SuffixSlot", 0, runtime));
                        firstSuffixSlot = XmlQueryNodeSequence.CreateOrReuse(firstSuffixSlot);
                        // position counts the children seen. Only the child at position 1 is
                        // cloned, and the second MoveNext ends the loop, so firstSuffixSlot holds
                        // exactly one node once the guard has passed.
                        int position = 0;
                        suffixSlotIterator.Create(template, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
                        // Stops after the first suffix slot. The suffix chain is entered from the
                        // slot nearest the stem, and later slots are reached through
                        // WriteNextSlotCall.
                        while (suffixSlotIterator.MoveNext()) {
                            position = position + 1;
                            if (position > 1) {
                                break;
                            }
                            if (position == 1) {
                                firstSuffixSlot.AddClone(suffixSlotIterator.Current);
                            }
                        }
                        // Unlike the prefix side, firstSuffixSlot is passed without
                        // DocOrderDistinct; it is already a single node taken in iteration order.
                        qw(runtime, suffixTemplateNames, suffixSlotNames, firstSuffixSlot);
                    }
                    ctxt.WriteEndAttributeUnchecked();
                    ctxt.StartElementContentUnchecked();
                    // BEGIN Running xsl:with-param
                    {
                        ctxt.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        ctxt.WriteStartAttributeUnchecked("name");
                        ctxt.WriteStringUnchecked("morph");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.WriteStartAttributeUnchecked("select");
                        // following-sibling::*[1] passes the element just after the context node
                        // as morph.
                        ctxt.WriteStringUnchecked("following-sibling::*[1]");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.StartElementContentUnchecked();
                        ctxt.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                    }
                    // END Running xsl:with-param
                    ctxt.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:call-template
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:variable
        // BEGIN Running xsl:variable
        {
            ctxt.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
            ctxt.WriteStartAttributeUnchecked("name");
            ctxt.WriteStringUnchecked("iSuffixSlotMorphs");
            ctxt.WriteEndAttributeUnchecked();
            // This uses the same name test as the SuffixSlotMorphs guard, so the two variables
            // agree on whether suffix slots exist.
            suffixSlotCountCheck.Create(template, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
            if (suffixSlotCountCheck.MoveNext()) {
                ctxt.StartElementContentUnchecked();
                // BEGIN Running xsl:choose
                {
                    ctxt.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                    ctxt.StartElementContentUnchecked();
                    {
                        // BEGIN Running xsl:when
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.WriteStartAttributeUnchecked("test");
                            // The same no-space rule as the prefix count applies: "bb" yields 2
                            // and "b b" yields 0.
                            ctxt.WriteStringUnchecked("not(contains($SuffixSlotMorphs, \' \'))");
                            ctxt.WriteEndAttributeUnchecked();
                            ctxt.StartElementContentUnchecked();
                            {
                                // BEGIN Running xsl:value-of
                                {
                                    ctxt.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                                    ctxt.WriteStartAttributeUnchecked("select");
                                    ctxt.WriteStringUnchecked("string-length($SuffixSlotMorphs)");
                                    ctxt.WriteEndAttributeUnchecked();
                                    ctxt.StartElementContentUnchecked();
                                    ctxt.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
                                }
                                // END Running xsl:value-of
                            }
                            ctxt.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:when
                    }
                    {
                        // BEGIN Running xsl:otherwise
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.StartElementContentUnchecked();
                            ctxt.WriteStringUnchecked("0");
                            ctxt.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:otherwise
                    }
                    ctxt.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
                }
                // END Running xsl:choose
            } else {
                // This mirrors the prefix fallback: a template without suffix slots makes
                // iSuffixSlotMorphs the literal "0".
                ctxt.StartElementContentUnchecked();
                ctxt.WriteStringUnchecked("0");
            }
            ctxt.WriteEndElement();
        }
        // END Running xsl:variable
        // BEGIN Running xsl:comment
        {
            // The comment is written immediately before rx's output, since both write to the same
            // output in sequence.
            ctxt.WriteStartComment();
            ctxt.WriteCommentString(" copy what\'s before the template ");
            ctxt.WriteEndComment();
        }
        // END Running xsl:comment
        rx(runtime, current, bPartial, pos, template);
    }
    
    /// <summary>
    /// Writes either a stem element or a full element, depending on an attribute of the template,
    /// and fills it through rl with template, pos and an empty string.
    /// </summary>
    private static void WriteStemOrFullElement(XmlQueryRuntime runtime, XPathNavigator current, XPathNavigator template, IList<XPathNavigator> pos) {
        XPathNavigator navAttr = null;
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:choose
        {
            {
                // navAttr is positioned on template and then moved to the attribute, so its value
                // is read only after a successful move.
                navAttr = SyncToNavigator(navAttr, template);
                // The full branch is taken only when the attribute exists and equals "true"
                // exactly. A missing attribute, "false", "True" or "1" all lead to the stem
                // branch.
                if (!(navAttr.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) && string.Equals((string) navAttr.Value, "true"))) {
                    // BEGIN Running xsl:comment
                    {
                        ctxt.WriteStartComment();
                        ctxt.WriteCommentString("have a stem");
                        ctxt.WriteEndComment();
                    }
                    // END Running xsl:comment
                    {
                        // stem and full are literal result elements in no namespace. Declaring the
                        // xsl prefix on them gives any xsl-prefixed content written inside a
                        // declaration on this element.
                        ctxt.WriteStartElementLocalName("stem");
                        ctxt.WriteNamespaceDeclaration("xsl", "http://www.w3.org/1999/XSL/Transform");
                        rl(runtime, current, template, pos, "");
                        // BEGIN Running xsl:copy-of
                        {
                            // Only the stem branch copies productivityRestriction; the full
                            // element gets no such copy.
                            ctxt.WriteStartElement("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.WriteStartAttributeUnchecked("select");
                            ctxt.WriteStringUnchecked("productivityRestriction");
                            ctxt.WriteEndAttributeUnchecked();
                            ctxt.WriteEndElement();
                        }
                        // END Running xsl:copy-of
                        ctxt.WriteEndElement();
                    }
                } else {
                    // BEGIN Running xsl:comment
                    {
                        ctxt.WriteStartComment();
                        ctxt.WriteCommentString("have a full");
                        ctxt.WriteEndComment();
                    }
                    // END Running xsl:comment
                    {
                        // This branch has the same shape as the stem branch, apart from the
                        // element name and the missing copy-of.
                        ctxt.WriteStartElementLocalName("full");
                        ctxt.WriteNamespaceDeclaration("xsl", "http://www.w3.org/1999/XSL/Transform");
                        rl(runtime, current, template, pos, "");
                        ctxt.WriteEndElement();
                    }
                }
            }
        }
        // END Running xsl:choose
    }
    
    /// <summary>
    /// Scans every node from partsOfSpeech for child rules whose attribute matches an attribute of
    /// current. It then writes one xsl:call-template per matching rule, passing $stemName and
    /// $InflFeatures as parameters by name.
    /// </summary>
    private static void WriteCheckStemNamesCalls(XmlQueryRuntime runtime, XPathNavigator current, string stemName, string InflFeatures) {
        XmlQueryNodeSequence stemNameRules = null;
        ElementContentIterator ruleIterator = new ElementContentIterator();
        XPathNavigator navAttr = null;
        XPathNavigator navAttr0 = null;
        XPathNavigator navAttr1 = null;
        XPathNavigator navAttr2 = null;
        XmlQueryOutput ctxt = runtime.Output;
        // BEGIN Running xsl:for-each
        {
            // The first pass collects all matching rules before anything is written, in the order
            // partsOfSpeech returns them and then in child order.
            stemNameRules = XmlQueryNodeSequence.CreateOrReuse(stemNameRules);
            int index = -1;
            // The list is fetched once and indexed, with the loop ending when index reaches its
            // Count. An empty list writes nothing.
            IList<XPathNavigator> partsOfSpeechList = partsOfSpeech(runtime);
            while (true) {
                index = index + (1);
                if ((index < partsOfSpeechList.Count)) {
                    // The same iterator is recreated over each part-of-speech node, so its
                    // children are walked one node at a time.
                    ruleIterator.Create(partsOfSpeechList[index], runtime.GetAtomizedName(33), runtime.GetAtomizedName(1));
                    while (ruleIterator.MoveNext()) {
                        navAttr0 = SyncToNavigator(navAttr0, ruleIterator.Current);
                        // A rule is kept only when both it and current carry the compared
                        // attributes and their string values are equal. If current lacks its
                        // attribute, no rule is ever kept and nothing is written.
                        if (navAttr0.MoveToAttribute(runtime.GetAtomizedName(14), runtime.GetAtomizedName(1))) {
                            navAttr1 = SyncToNavigator(navAttr1, current);
                            if (navAttr1.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                                // The comparison is a plain ordinal string match, so "12" and
                                // "012" do not match.
                                if (string.Equals((string) navAttr0.Value, (string) navAttr1.Value)) {
                                    stemNameRules.AddClone(ruleIterator.Current);
                                }
                            }
                        }
                    }
                } else {
                    break;
                }
            }
        }
        // END Running xsl:for-each
        // BEGIN Running xsl:for-each
        {
            int index = -1;
            while (true) {
                index = index + (1);
                if ((index < stemNameRules.Count)) {
                    XPathNavigator rule = stemNameRules[index];
                    // BEGIN Running xsl:call-template
                    {
                        // The second pass writes one call per collected rule, so two matching
                        // rules produce two calls.
                        ctxt.WriteStartElement("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                        ctxt.WriteStartAttributeUnchecked("name");
                        ctxt.WriteStringUnchecked("CheckStemNames");
                        {
                            // The template name is "CheckStemNames" followed by the parent's
                            // attribute value. For example, a parent value "12" gives
                            // "CheckStemNames12", and a rule whose parent lacks the attribute
                            // gives plain "CheckStemNames".
                            string parentName = "";
                            navAttr = SyncToNavigator(navAttr, rule);
                            if (navAttr.MoveToParent()) {
                                navAttr2 = SyncToNavigator(navAttr2, navAttr);
                                if (navAttr2.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                                    parentName = navAttr2.Value;
                                }
                            }
                            ctxt.WriteStringUnchecked(parentName);
                        }
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.StartElementContentUnchecked();
                        // BEGIN Running xsl:with-param
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.WriteStartAttributeUnchecked("name");
                            ctxt.WriteStringUnchecked("stemName");
                            ctxt.WriteEndAttributeUnchecked();
                            // The select text is the literal "$stemName", so the written call
                            // refers to whatever variable of that name is in scope where the
                            // output XSLT runs.
                            ctxt.WriteStartAttributeUnchecked("select");
                            ctxt.WriteStringUnchecked("$stemName");
                            ctxt.WriteEndAttributeUnchecked();
                            ctxt.StartElementContentUnchecked();
                            ctxt.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:with-param
                        // BEGIN Running xsl:with-param
                        {
                            ctxt.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                            ctxt.WriteStartAttributeUnchecked("name");
                            ctxt.WriteStringUnchecked("InflFeatures");
                            ctxt.WriteEndAttributeUnchecked();
                            // Likewise, "$InflFeatures" is written literally and is resolved only
                            // in the written stylesheet.
                            ctxt.WriteStartAttributeUnchecked("select");
                            ctxt.WriteStringUnchecked("$InflFeatures");
                            ctxt.WriteEndAttributeUnchecked();
                            ctxt.StartElementContentUnchecked();
                            ctxt.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        }
                        // END Running xsl:with-param
                        ctxt.WriteEndElement();
                    }
                    // END Running xsl:call-template
                } else {
                    break;
                }
            }
        }
        // END Running xsl:for-each
    }
    
    /// <summary>
    /// Writes a call-template to the next slot's template. The template name is built by qw from
    /// iTemplateId, sType and NextSlot, and the morph parameter's select is sMorph's text.
    /// </summary>
    private static void WriteNextSlotCall(XmlQueryRuntime runtime, XPathNavigator sMorph, XPathNavigator sType, XPathNavigator iTemplateId, IList<XPathNavigator> NextSlot) {
        XmlQueryOutput ctxt = runtime.Output;
        XmlQueryNodeSequence templateIds = null;
        XmlQueryNodeSequence slotTypes = null;
        // BEGIN Running xsl:if
        if (!(NextSlot.Count == 0)) {
            // BEGIN Running xsl:call-template
            {
                // Nothing is written when NextSlot is empty, which ends the chain of slot calls in
                // the written XSLT.
                ctxt.WriteStartElement("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                ctxt.WriteStartAttributeUnchecked("name");
                {
                    // The id and type navigators are wrapped as sequences, reusing the locals,
                    // because qw takes sequences.
                    templateIds = XmlQueryNodeSequence.CreateOrReuse(templateIds, iTemplateId);
                    slotTypes = XmlQueryNodeSequence.CreateOrReuse(slotTypes, sType);
                    qw(runtime, templateIds, slotTypes, NextSlot);
                }
                ctxt.WriteEndAttributeUnchecked();
                ctxt.StartElementContentUnchecked();
                {
                    // BEGIN Running xsl:with-param
                    {
                        ctxt.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        ctxt.WriteStartAttributeUnchecked("name");
                        ctxt.WriteStringUnchecked("morph");
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.WriteStartAttributeUnchecked("select");
                        // sMorph's value is written raw as an XPath expression, for example
                        // "following-sibling::*[1]". It must be valid in the context where the
                        // written call runs.
                        ctxt.WriteStringUnchecked((string)(sMorph.Value));
                        ctxt.WriteEndAttributeUnchecked();
                        ctxt.StartElementContentUnchecked();
                        ctxt.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                    }
                    // END Running xsl:with-param
                }
                ctxt.WriteEndElement();
            }
            // END Running xsl:call-template
        }
        // END Running xsl:if
    }
    
    /// <summary>
    /// Writes stem names for each "StemName"-separated segment of sStemNames, joined by "' or '".
    /// It handles the first segment and then recurses on the rest of the string.
    /// </summary>
    private static void WriteStemNameList(XmlQueryRuntime runtime, XPathNavigator current, string sStemNames) {
        XmlQueryOutput ctxt = runtime.Output;
        string s_head;
        string s_tail;
        ElementContentIterator nameIterator = new ElementContentIterator();
        {
            // For "StemName12StemName34", s_tail is "12StemName34" and s_head is "12". For
            // "StemName34", s_tail is "34" and s_head is "" because no further marker exists.
            s_tail = System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter((string)(sStemNames), "StemName");
            // An empty sStemNames gives an empty tail and head. pi then receives an empty string,
            // and the method writes only what that yields and does not recurse.
            s_head = System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore((string)(s_tail), "StemName");
            // pi receives s_head when another marker follows and otherwise the whole tail, so the
            // last segment is still processed.
            IList<XPathNavigator> stemNameNodes = pi(runtime, current, runtime.TextRtfConstruction((s_head.Length > (0)) ? s_head : s_tail, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl").Value);
            int index = -1;
            while (true) {
                index = index + (1);
                if ((index < stemNameNodes.Count)) {
                    XPathNavigator stemNameNode = stemNameNodes[index];
                    {
                        // Each node from pi contributes the string value of its first matching
                        // child, or nothing if it has none. Several nodes are written back to back
                        // with no separator.
                        nameIterator.Create(stemNameNode, runtime.GetAtomizedName(29), runtime.GetAtomizedName(1));
                        ctxt.WriteString(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
                    }
                } else {
                    break;
                }
            }
            // BEGIN Running xsl:if
            if ((s_head.Length > (0))) {
                // BEGIN Running xsl:text
                {
                    // The separator is written only when more segments follow, so the list does
                    // not end with "' or '". The recursion then continues on the text after
                    // s_head: "StemName34" in the example above.
                    ctxt.WriteString("\' or \'");
                }
                // END Running xsl:text
                WriteStemNameList(runtime, current, System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(sStemNames, s_head));
            }
            // END Running xsl:if
        }
    }
}
