/*
 * Writes fragments of an XSLT stylesheet through the runtime's XmlQueryOutput, emitting
 * xsl:choose, xsl:variable, xsl:call-template and literal elements as markup instead of running
 * them. WriteApplyCompoundRuleChoice emits a guarded call to the ApplyCompoundRule template.
 * WriteStemNameChecks emits one xsl:when per stem name node, which compares $InflFeatures with
 * each of that stem name's region feature structures and emits a failure element when none match.
 * WriteUnificationBody emits the body that combines the features of $FirstFS and $SecondFS. Each
 * method reads runtime.Output and writes into whatever element its caller has open, so calls must
 * come while a suitable parent element is being written. Attribute values read from the source
 * document are spliced into the emitted stylesheet as literal text or as parts of XPath
 * expressions.
 */
using System;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.Collections.Generic;

public static partial class FxtM3ParserToXAmpleWordGrammarDebuggingXSLT {
    /// <summary>
    /// Emits an xsl:choose whose first xsl:when calls ApplyCompoundRule only when the generated
    /// test finds both $sLeftProdRestrictCompatible and $sRightProdRestrictCompatible equal to
    /// $sSuccess. Whatever sl writes follows that xsl:when inside the same xsl:choose. LeftMember
    /// and RightMember are passed as references to variables of the same names, so the surrounding
    /// generated template must declare them. The value baked in as sRuleHvo comes from an attribute
    /// of navigator.
    /// </summary>
    private static void WriteApplyCompoundRuleChoice(XmlQueryRuntime runtime, XPathNavigator navigator, IList<XPathNavigator> LeftMsa, IList<XPathNavigator> RightMsa, IList<XPathNavigator> LeftPartOfSpeech, IList<XPathNavigator> RightPartOfSpeech) {
        XmlQueryOutput output;
        output = runtime.Output;
        // Opened with the checked WriteStartElement, which does the namespace bookkeeping, and
        // closed by the plain WriteEndElement after sl returns, so everything sl writes falls
        // inside this xsl:choose.
        output.WriteStartElement("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("$sLeftProdRestrictCompatible = $sSuccess and $sRightProdRestrictCompatible = $sSuccess");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("ApplyCompoundRule");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        // Each of these two with-param elements has a select attribute and no content, so the
        // called template receives the caller's own $LeftMember and $RightMember values unchanged.
        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("LeftMember");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("$LeftMember");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("RightMember");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("$RightMember");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        // Unlike the two members, sRuleHvo gets its value as literal text content, so the
        // generated stylesheet carries a fixed string rather than an expression evaluated at
        // transform time.
        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("sRuleHvo");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        XmlQueryOutput __output;
        __output = output;
        XPathNavigator __input;
        __input = null;
        // SyncToNavigator yields a separate navigator positioned like the context one, so the
        // MoveToAttribute below does not move the caller's navigator.
        __input = XmlQueryRuntime.SyncToNavigator(__input, navigator);
        string __result;
        // Stays empty when the attribute is missing, which gives an empty sRuleHvo parameter
        // rather than an error.
        __result = "";
        if (__input.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
            __result = __input.Value;
        }
        __output.WriteStringUnchecked(__result);
        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        // The argument order puts right before left for both the part-of-speech lists and the Msa
        // lists; sl's own parameter order decides how they pair up.
        sl(runtime, navigator, RightPartOfSpeech, LeftPartOfSpeech, RightMsa, LeftMsa);
        output.WriteEndElement();
    }

    /// <summary>
    /// Emits the stem-name test: an xsl:choose with one xsl:when per stem name node, each matching
    /// $stemName against the node's attribute and, inside it, comparing $InflFeatures with the stem
    /// name's regions through XSubsumesY. After the branches it passes the unique stem names from
    /// sUniqueStemNamesUsedInLexicalEntries to rd. It then closes with an xsl:otherwise that falls
    /// back to WriteCheckStemNamesCalls. The pos argument is used only by rd.
    /// </summary>
    private static void WriteStemNameChecks(XmlQueryRuntime runtime, XPathNavigator navigator, IList<XPathNavigator> stemnames, XPathNavigator pos) {
        // Iterators, navigators and node sequences are declared once and recreated or resynced
        // inside the loops, so each stem name and region reuses the same objects instead of
        // allocating new ones.
        XPathNavigator __parent = default(XPathNavigator);
        XmlQueryNodeSequence list1 = default(XmlQueryNodeSequence);
        ElementContentIterator __input2_iter = default(ElementContentIterator), __firstMorph_iter = default(ElementContentIterator);
        DescendantIterator __allAllos_iter = default(DescendantIterator);
        XPathNavigator regionNavigator = default(XPathNavigator);
        ElementContentIterator __input_iter = default(ElementContentIterator);
        XmlQueryNodeSequence sequence0 = default(XmlQueryNodeSequence);
        XmlQueryOutput output;
        output = runtime.Output;
        // With no stem names there is nothing to test, so WriteCheckStemNamesCalls is written
        // directly with no xsl:choose around it. That keeps an empty xsl:choose, which is not valid
        // XSLT, out of the output.
        if (stemnames.Count == 0) {
            WriteCheckStemNamesCalls(runtime, navigator, "", "");
        } else {
            output.WriteStartElement("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
            // Branch order follows the order of stemnames; xsl:choose runs only the first xsl:when
            // whose test holds, so when two nodes share an attribute value the later branch is
            // never reached.
            for (int i = 0; (i < stemnames.Count); i = (i + 1)) {
                XPathNavigator stemName1 = stemnames[i];
                output.WriteStartElement("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("test");
                // The test is built from three pieces: the opening quote, the attribute value and
                // the closing quote. An attribute value of 7 gives the test $stemName='7'.
                output.WriteStringUnchecked("$stemName='");
                XmlQueryOutput __output0;
                __output0 = output;
                __parent = XmlQueryRuntime.SyncToNavigator(__parent, stemName1);
                string __result;
                __result = "";
                if (__parent.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                    __result = __parent.Value;
                }
                __output0.WriteStringUnchecked(__result);
                output.WriteStringUnchecked("'");
                output.WriteEndAttributeUnchecked();
                // CreateOrReuse empties list1 for this stem name while keeping its storage, so
                // regions found for the previous stem name do not carry over.
                list1 = XmlQueryNodeSequence.CreateOrReuse(list1);
                XmlQueryNodeSequence list0 = list1;
                // Two levels of child elements are walked beneath the stem name. A second-level
                // element is kept only if it has at least one descendant passing name filter 17;
                // MoveNext is checked once, so an element with many such descendants is still
                // added only once.
                __input2_iter.Create(stemName1, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                while (__input2_iter.MoveNext()) {
                    XPathNavigator firstMorph = __input2_iter.Current;
                    __firstMorph_iter.Create(firstMorph, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
                    while (__firstMorph_iter.MoveNext()) {
                        XPathNavigator allomorph = __firstMorph_iter.Current;
                        __allAllos_iter.Create(allomorph, runtime.GetNameFilter(17), false);
                        if (__allAllos_iter.MoveNext()) {
                            // AddClone stores a copy because allomorph is the iterator's own
                            // navigator and moves on its next MoveNext.
                            list0.AddClone(allomorph);
                            list0 = list1;
                        }
                    }
                }
                // The variable collects the text produced by every branch below, and the xsl:if
                // after it reads that text as a whole.
                output.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("name");
                output.WriteStringUnchecked("sStemNameSubsumesRegionFs");
                output.WriteEndAttributeUnchecked();
                // With no qualifying regions the variable is the constant Y, so the generated
                // not(contains(...,'Y')) test is false and no failure is reported for this stem
                // name.
                if ((list0.Count == 0)) {
                    output.StartElementContentUnchecked();
                    output.WriteStringUnchecked("Y");
                } else {
                    // For each region the generated code declares a per-region variable and then
                    // calls XSubsumesY, all inside sStemNameSubsumesRegionFs. The results are
                    // concatenated and the xsl:if only looks for a Y anywhere, so a Y from any one
                    // region is enough to avoid the failure.
                    for (int j = 0; (j < list0.Count); j = (j + 1)) {
                        XPathNavigator region = list0[j];
                        // StartRtfConstruction swaps output for a writer that builds a temporary
                        // tree, so the next writes form the variable name instead of going to the
                        // stylesheet. EndRtfConstruction below hands back the stylesheet writer
                        // through the same out parameter, so nothing meant for the stylesheet may
                        // be written between the two calls.
                        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl", out output);
                        output.WriteStringUnchecked("regionFs");
                        XmlQueryOutput __output1;
                        __output1 = output;
                        regionNavigator = XmlQueryRuntime.SyncToNavigator(regionNavigator, region);
                        string __result0;
                        __result0 = "";
                        if (regionNavigator.MoveToAttribute(runtime.GetAtomizedName(20), runtime.GetAtomizedName(1))) {
                            __result0 = regionNavigator.Value;
                        }
                        __output1.WriteStringUnchecked(__result0);
                        // The variable name is the string value of that tree: regionFs followed by
                        // the region's attribute. An attribute of 42 gives regionFs42, and the X
                        // parameter below then selects msxsl:node-set($regionFs42)/fs.
                        XPathNavigator sStemNameRegionFsId = runtime.EndRtfConstruction(out output);
                        output.WriteStartElement("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteStartAttributeUnchecked("name");
                        output.WriteStringUnchecked(sStemNameRegionFsId.Value);
                        output.WriteEndAttributeUnchecked();
                        // Whatever rf writes becomes the content of the per-region variable, which
                        // the X parameter reads back through msxsl:node-set.
                        rf(runtime, region);
                        output.WriteEndElement();
                        output.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteStartAttributeUnchecked("name");
                        output.WriteStringUnchecked("XSubsumesY");
                        output.WriteEndAttributeUnchecked();
                        output.StartElementContentUnchecked();
                        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteStartAttributeUnchecked("name");
                        output.WriteStringUnchecked("X");
                        output.WriteEndAttributeUnchecked();
                        output.WriteStartAttributeUnchecked("select");
                        output.WriteStringUnchecked("msxsl:node-set($");
                        output.WriteStringUnchecked(sStemNameRegionFsId.Value);
                        output.WriteStringUnchecked(")/fs");
                        output.WriteEndAttributeUnchecked();
                        output.StartElementContentUnchecked();
                        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteStartAttributeUnchecked("name");
                        output.WriteStringUnchecked("Y");
                        output.WriteEndAttributeUnchecked();
                        output.WriteStartAttributeUnchecked("select");
                        // Y always reads the generated stylesheet's $InflFeatures, so that
                        // variable must be in scope wherever this branch is emitted.
                        output.WriteStringUnchecked("msxsl:node-set($InflFeatures)/fs");
                        output.WriteEndAttributeUnchecked();
                        output.StartElementContentUnchecked();
                        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                        output.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                    }
                }
                output.WriteEndElement();
                // The failure element is emitted inside this xsl:if, so it appears in the
                // transform's result only when none of the calls wrote a Y into
                // sStemNameSubsumesRegionFs.
                output.WriteStartElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("test");
                output.WriteStringUnchecked("not(contains($sStemNameSubsumesRegionFs,\'Y\'))");
                output.WriteEndAttributeUnchecked();
                output.WriteStartElementLocalName("failure");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("A stem allomorph belongs to Stem Name \'");
                XmlQueryOutput __output2;
                __output2 = output;
                // The stem name shown in the message is the value of the first child element
                // selected by atomized name 29, or empty text when there is none.
                __input_iter.Create(stemName1, runtime.GetAtomizedName(29), runtime.GetAtomizedName(1));
                __output2.WriteStringUnchecked(__input_iter.MoveNext() ? __input_iter.Current.Value : "");
                output.WriteStringUnchecked("\' so the word must be inflected for certain features, but it is not.  The ");
                // Only a count of exactly one takes the singular wording; zero and larger counts
                // take the plural. With zero regions the message is still written, but its xsl:if
                // can never fire because the variable is Y.
                output.WriteStringUnchecked(((list0.Count == 1) ? "required feature set it must be inflected for is: " : "possible feature sets it must be inflected for are: "));
                // not counts the feature sets written so far and is incremented before the check,
                // so only the first set has no leading separator: three sets A, B and C give A or
                // B or C.
                int not = 0;
                for (int k = 0; (k < list0.Count); k = (k + 1)) {
                    XPathNavigator inputFs = list0[k];
                    not = (not + 1);
                    if ((not != 1)) {
                        output.WriteStringUnchecked(" or ");
                    }
                    re(runtime, inputFs);
                }
                output.WriteStringUnchecked(".  The inflected features for this word are: ");
                // The word's own features are listed by the generated for-each at transform time,
                // not here, because $InflFeatures is a variable of the generated stylesheet.
                output.WriteStartElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("select");
                output.WriteStringUnchecked("msxsl:node-set($InflFeatures)");
                output.WriteEndAttributeUnchecked();
                output.StartElementContentUnchecked();
                output.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("name");
                output.WriteStringUnchecked("OutputFeatureStructureAsText");
                output.WriteEndAttributeUnchecked();
                output.StartElementContentUnchecked();
                output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStartAttributeUnchecked("name");
                output.WriteStringUnchecked("fs");
                output.WriteEndAttributeUnchecked();
                output.WriteStartAttributeUnchecked("select");
                output.WriteStringUnchecked("fs");
                output.WriteEndAttributeUnchecked();
                output.StartElementContentUnchecked();
                output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
                output.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
                output.WriteEndElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
                output.WriteStringUnchecked(".");
                output.WriteEndElement();
                output.WriteEndElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
                output.WriteEndElement();
            }
            // The node sequence from sUniqueStemNamesUsedInLexicalEntries is passed to rd with the
            // context navigator and pos. Anything rd writes lands inside the xsl:choose, after
            // every xsl:when and before the xsl:otherwise.
            sequence0 = XmlQueryNodeSequence.CreateOrReuse(sequence0, sUniqueStemNamesUsedInLexicalEntries(runtime));
            rd(runtime, navigator, sequence0, pos);
            // The otherwise branch writes the same WriteCheckStemNamesCalls call as the
            // empty-stemnames path. Stems whose stem name matches no branch get the plain
            // behaviour.
            output.WriteStartElement("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
            WriteCheckStemNamesCalls(runtime, navigator, "", "");
            // The first WriteEndElement closes xsl:otherwise and the second closes the xsl:choose
            // opened before the loop; both were opened with the checked WriteStartElement.
            output.WriteEndElement();
            output.WriteEndElement();
        }
    }

    /// <summary>
    /// Emits a literal fs element holding XSLT that merges $FirstFS and $SecondFS one feature name
    /// at a time. At top level ($bIsTopLevel='Y') the fs first gets an id naming the operation and
    /// both inputs. Each feature then goes to one of three branches: both inputs have it; the
    /// current feature has a failure child; or neither holds. The generated code needs $FirstFS,
    /// $SecondFS, $bIsTopLevel and $bPerformPriorityUnion in scope, and the msxsl prefix bound,
    /// wherever it is placed.
    /// </summary>
    private static void WriteUnificationBody(XmlQueryRuntime runtime) {
        XmlQueryOutput output;
        output = runtime.Output;
        output.WriteStartElementLocalName("fs");
        // The xsl prefix is declared once on fs so that the Unchecked writes nested inside it,
        // which skip namespace bookkeeping, resolve to the XSLT namespace.
        output.WriteNamespaceDeclarationUnchecked("xsl", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("$bIsTopLevel=\'Y\'");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        // The id is assembled from xsl:text and xsl:choose pieces with no separators added. With
        // priority union on, a FirstFS id of a and a SecondFS with no id, it reads
        // PriorityUnionOf(aandEmpty).
        output.WriteStartElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("id");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("$bPerformPriorityUnion=\'Y\'");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("PriorityUnionOf(");
        output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("UnificationOf(");
        output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        // An input with an empty or missing id contributes the word Empty instead of nothing, so
        // the id always shows two operands.
        output.WriteStringUnchecked("msxsl:node-set($FirstFS)/@id != \'\'");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("$FirstFS/@id");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("Empty");
        output.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("and");
        output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("msxsl:node-set($SecondFS)/@id != \'\'");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("$SecondFS/@id");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("Empty");
        output.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked(")");
        output.WriteEndElementUnchecked("xsl", "text", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "attribute", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "if", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartComment();
        output.WriteCommentString("loop through the features of both feature structures at same time, sorted by name");
        output.WriteEndComment();
        // The union of both inputs' features is sorted by the name child, so features come out in
        // name order whichever input supplied them.
        output.WriteStartElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("msxsl:node-set($FirstFS)/feature | msxsl:node-set($SecondFS)/feature");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "sort", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("name");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "sort", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartComment();
        output.WriteCommentString("get name of this feature");
        output.WriteEndComment();
        output.WriteStartElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("sName");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("name");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartComment();
        output.WriteCommentString("get this feature if it\'s in the first feature structure");
        output.WriteEndComment();
        // f1SameName and f2SameName are node sets. The first xsl:when treats each as true when it
        // is non-empty, so its test picks names present in both inputs.
        output.WriteStartElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("f1SameName");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("msxsl:node-set($FirstFS)/feature[name=$sName]");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartComment();
        output.WriteCommentString("get this feature if it\'s in the second feature structure ");
        output.WriteEndComment();
        output.WriteStartElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("f2SameName");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("msxsl:node-set($SecondFS)/feature[name=$sName]");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "variable", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartElement("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("$f1SameName and $f2SameName");
        output.WriteEndAttributeUnchecked();
        output.WriteStartComment();
        output.WriteCommentString("both feature1 and feature2 have this feature name");
        output.WriteEndComment();
        // Whatever sq writes becomes the body of the both-inputs branch, placed after the comment
        // and before this xsl:when is closed.
        sq(runtime);
        output.WriteEndElement();
        // test=failure is evaluated against the current feature of the for-each. It is reached
        // only when one input alone has the name, and it fires when that feature has a failure
        // child, which is copied unchanged together with the feature's name.
        output.WriteStartElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("test");
        output.WriteStringUnchecked("failure");
        output.WriteEndAttributeUnchecked();
        output.WriteStartComment();
        output.WriteCommentString("only one of the features has this feature and there was a failure");
        output.WriteEndComment();
        output.WriteStartElementUnchecked("feature");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("name");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("name");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("name");
        output.WriteStartElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("failure");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "copy-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("feature");
        output.WriteEndElementUnchecked("xsl", "when", "http://www.w3.org/1999/XSL/Transform");
        // The remaining case keeps the lone feature, passing its value through OutputFeatureValue
        // rather than copying it.
        output.WriteStartElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartComment();
        output.WriteCommentString("only one of the features has this feature");
        output.WriteEndComment();
        output.WriteStartElementUnchecked("feature");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("name");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("name");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "value-of", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("name");
        output.WriteStartElementUnchecked("value");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("OutputFeatureValue");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteStartAttributeUnchecked("name");
        output.WriteStringUnchecked("value");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("select");
        output.WriteStringUnchecked("value");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteEndElementUnchecked("xsl", "with-param", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "call-template", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("value");
        output.WriteEndElementUnchecked("feature");
        output.WriteEndElementUnchecked("xsl", "otherwise", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "choose", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElementUnchecked("xsl", "for-each", "http://www.w3.org/1999/XSL/Transform");
        output.WriteEndElement();
    }
}
