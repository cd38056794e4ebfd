/*
 * Writes parts of lexicon records as text to the runtime's output. Each method reads attributes
 * and child elements of an input node (a derivational, stem or inflectional msa, or an entry
 * form), and writes backslash-marked fields such as \fd, \mp and \mcc, or environment fragments
 * built from " +/ " and "...". The methods share only the XmlQueryRuntime and its current Output
 * writer. A StartRtfConstruction call replaces that writer with a text-fragment builder until the
 * matching EndRtfConstruction hands the main writer back, so every Start must be paired with an
 * End before main output resumes. Calls run in fixed chains: InflAffixLexicon into
 * InflAffixPosition, DerivAffixLexicon into DerivAffixPosition, and ProcliticPosition into
 * EncliticLexicon.
 */
using System;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Collections;
using System.Collections.Generic;

public static partial class FxtM3ParserToXAmpleLex {
    
    /// <summary>
    /// Passes its arguments straight to InflAffixPosition in a different parameter order and writes
    /// nothing itself.
    /// </summary>
    private static void InflAffixLexicon(XmlQueryRuntime runtime, XPathNavigator sMaxOrderClass, XPathNavigator sMinOrderClass, Double iMaxToUse, Double iMinToUse, String sMax, String sMin, XPathNavigator bCompoundRuleCouldCauseOrderClassProblem, XPathNavigator sSign, XPathNavigator inflMsa, IList<XPathItem> gloss, XPathNavigator sTypes, IList<XPathNavigator> Slot, IList<XPathItem> lexEntry, IList<XPathItem> allos) {
        InflAffixPosition(runtime, sMaxOrderClass, sMinOrderClass, iMaxToUse, iMinToUse, sMax, sMin, bCompoundRuleCouldCauseOrderClassProblem, sSign, allos, lexEntry, Slot, sTypes, gloss, inflMsa);
    }
    
    /// <summary>
    /// Emits only the text value of sMaxOrderClass, wrapped as a text fragment and handed to
    /// WriteValueAndSpace; the other arguments do not affect the output here.
    /// </summary>
    private static void InflAffixPosition(XmlQueryRuntime runtime, XPathNavigator sMaxOrderClass, XPathNavigator sMinOrderClass, Double iMaxToUse, Double iMinToUse, String sMax, String sMin, XPathNavigator bCompoundRuleCouldCauseOrderClassProblem, XPathNavigator sSign, IList<XPathItem> allos, IList<XPathItem> lexEntry, IList<XPathNavigator> Slot, XPathNavigator sTypes, IList<XPathItem> gloss, XPathNavigator inflMsa) {
        WriteValueAndSpace(runtime, runtime.TextRtfConstruction(sMaxOrderClass.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"));
    }
    
    /// <summary>
    /// Writes the derivational feature fields for derivMsa in a fixed order: ToPOS, FromInflClass,
    /// ToInflClass, FromMSFS and ToMSFS. It then hands off to DerivAffixPosition. Each navigator
    /// below is synced to derivMsa again before its own attribute read, because MoveToAttribute
    /// moves the navigator off the element and a second read would otherwise start from the
    /// attribute.
    /// </summary>
    private static void DerivAffixLexicon(XmlQueryRuntime runtime, IList<XPathItem> allos, IList<XPathItem> lexEntry, IList<XPathItem> bCircumfix, XPathNavigator sTypes, IList<XPathItem> gloss, XPathNavigator derivMsa) {
        XPathNavigator toPosCheck = null;
        XPathNavigator toPosCompare = null;
        XPathNavigator fromPos = null;
        XPathNavigator toPosValue = null;
        XPathNavigator fromInflCheck = null;
        XPathNavigator fromInflValue = null;
        XPathNavigator toInflCheck = null;
        XPathNavigator toInflValue = null;
        ElementContentIterator fromMsfsCheck = default(ElementContentIterator);
        ElementContentIterator fromMsfsCheckChild = default(ElementContentIterator);
        ElementContentIterator fromMsfs = default(ElementContentIterator);
        ElementContentIterator fromMsfsChild = default(ElementContentIterator);
        XPathNavigator fromMsfsAttr = null;
        ElementContentIterator toMsfsCheck = default(ElementContentIterator);
        ElementContentIterator toMsfsCheckChild = default(ElementContentIterator);
        ElementContentIterator toMsfs = default(ElementContentIterator);
        ElementContentIterator toMsfsChild = default(ElementContentIterator);
        XPathNavigator toMsfsAttr = null;
        XmlQueryOutput output = runtime.Output;
        toPosCheck = SyncToNavigator(toPosCheck, derivMsa);
        // ToPOS is written only when the target attribute exists and is not "0", and the source
        // attribute also exists and differs from it. Example: target "12" and source "7" give
        // "\n\fd ToPOS12", while target "12" and source "12" write nothing, as does a missing
        // source.
        if (toPosCheck.MoveToAttribute(runtime.GetAtomizedName(88), runtime.GetAtomizedName(1)) && !(String.Equals(toPosCheck.Value, "0"))) {
            toPosCompare = SyncToNavigator(toPosCompare, derivMsa);
            if (toPosCompare.MoveToAttribute(runtime.GetAtomizedName(88), runtime.GetAtomizedName(1))) {
                fromPos = SyncToNavigator(fromPos, derivMsa);
                if (fromPos.MoveToAttribute(runtime.GetAtomizedName(87), runtime.GetAtomizedName(1)) && !(String.Equals(toPosCompare.Value, fromPos.Value))) {
                    output.WriteString("\n\\fd ");
                    output.WriteString("ToPOS");
                    toPosValue = SyncToNavigator(toPosValue, derivMsa);
                    output.WriteString(!(toPosValue.MoveToAttribute(runtime.GetAtomizedName(88), runtime.GetAtomizedName(1))) ? "" : toPosValue.Value);
                }
            }
        }
        fromInflCheck = SyncToNavigator(fromInflCheck, derivMsa);
        // Same rule as ToPOS with no comparison: a present value other than "0", say "5", yields
        // "\n\fd FromInflClass5".
        if (fromInflCheck.MoveToAttribute(runtime.GetAtomizedName(109), runtime.GetAtomizedName(1)) && !(String.Equals(fromInflCheck.Value, "0"))) {
            output.WriteString("\n\\fd ");
            output.WriteString("FromInflClass");
            fromInflValue = SyncToNavigator(fromInflValue, derivMsa);
            output.WriteString(!(fromInflValue.MoveToAttribute(runtime.GetAtomizedName(109), runtime.GetAtomizedName(1))) ? "" : fromInflValue.Value);
        }
        toInflCheck = SyncToNavigator(toInflCheck, derivMsa);
        // Unlike the other fields, the target inflection class goes under \mp rather than \fd.
        if (toInflCheck.MoveToAttribute(runtime.GetAtomizedName(110), runtime.GetAtomizedName(1)) && !(String.Equals(toInflCheck.Value, "0"))) {
            output.WriteString("\n\\mp ");
            output.WriteString("ToInflClass");
            toInflValue = SyncToNavigator(toInflValue, derivMsa);
            output.WriteString(!(toInflValue.MoveToAttribute(runtime.GetAtomizedName(110), runtime.GetAtomizedName(1))) ? "" : toInflValue.Value);
        }
        // The first pass decides only whether any matching element has at least one child of the
        // inner element type. The header is written only in that case, so a list holding only
        // childless elements produces no FromMSFS line at all.
        bool hasFromMsfs = false;
        fromMsfsCheck.Create(derivMsa, runtime.GetAtomizedName(111), runtime.GetAtomizedName(1));
        while (fromMsfsCheck.MoveNext()) {
            fromMsfsCheckChild.Create(fromMsfsCheck.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
            if (fromMsfsCheckChild.MoveNext()) {
                hasFromMsfs = true;
                break;
            }
        }
        if (hasFromMsfs) {
            output.WriteString("\n\\fd ");
            output.WriteString("FromMSFS");
            string fromMsfsValue = null;
            fromMsfs.Create(derivMsa, runtime.GetAtomizedName(111), runtime.GetAtomizedName(1));
            // The second pass takes the attribute of the first inner child that carries it, across
            // all outer elements in order. The outer loop stops once a value is found, because the
            // inner break leaves only the inner loop. If no child has the attribute, the header is
            // followed by an empty string.
            while (fromMsfsValue == null && fromMsfs.MoveNext()) {
                fromMsfsChild.Create(fromMsfs.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                while (fromMsfsChild.MoveNext()) {
                    fromMsfsAttr = SyncToNavigator(fromMsfsAttr, fromMsfsChild.Current);
                    if (fromMsfsAttr.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        fromMsfsValue = fromMsfsAttr.Value;
                        break;
                    }
                }
            }
            output.WriteString(fromMsfsValue ?? "");
        }
        // Mirrors the FromMSFS logic for the other element list; the header is again \fd, not \mp.
        bool hasToMsfs = false;
        toMsfsCheck.Create(derivMsa, runtime.GetAtomizedName(112), runtime.GetAtomizedName(1));
        while (toMsfsCheck.MoveNext()) {
            toMsfsCheckChild.Create(toMsfsCheck.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
            if (toMsfsCheckChild.MoveNext()) {
                hasToMsfs = true;
                break;
            }
        }
        if (hasToMsfs) {
            output.WriteString("\n\\fd ");
            output.WriteString("ToMSFS");
            string toMsfsValue = null;
            toMsfs.Create(derivMsa, runtime.GetAtomizedName(112), runtime.GetAtomizedName(1));
            while (toMsfsValue == null && toMsfs.MoveNext()) {
                toMsfsChild.Create(toMsfs.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                while (toMsfsChild.MoveNext()) {
                    toMsfsAttr = SyncToNavigator(toMsfsAttr, toMsfsChild.Current);
                    if (toMsfsAttr.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        toMsfsValue = toMsfsAttr.Value;
                        break;
                    }
                }
            }
            output.WriteString(toMsfsValue ?? "");
        }
        DerivAffixPosition(runtime, derivMsa, gloss, sTypes, bCircumfix, lexEntry, allos);
    }
    
    /// <summary>
    /// Writes the position-related parts of a derivational affix record. Each category child goes
    /// to ny with derivMsa's identifying attribute. Each exception feature becomes an \mp line.
    /// When derivMsa has a nonzero stem-name attribute, a StemNameAffix field and an \mcc
    /// constraint built from that stem name follow.
    /// </summary>
    private static void DerivAffixPosition(XmlQueryRuntime runtime, XPathNavigator derivMsa, IList<XPathItem> gloss, XPathNavigator sTypes, IList<XPathItem> bCircumfix, IList<XPathItem> lexEntry, IList<XPathItem> allos) {
        ElementContentIterator categories = default(ElementContentIterator);
        XmlQueryNodeSequence guidSequence = null;
        XPathNavigator guidNav = null;
        ElementContentIterator exceptionFeatures = default(ElementContentIterator);
        XPathNavigator featureNav = null;
        XPathNavigator stemNameCheck = null;
        XPathNavigator stemNameRtfValue = null;
        XPathNavigator stemNameValue = null;
        XPathNavigator msaGuid = null;
        XmlQueryOutput output = runtime.Output;
        categories.Create(derivMsa, runtime.GetAtomizedName(108), runtime.GetAtomizedName(1));
        while (categories.MoveNext()) {
            XPathNavigator category = categories.Current;
            // The sequence is prepared through CreateOrReuse on every pass and receives derivMsa's
            // attribute only when it exists, so ny may get an empty sequence.
            guidSequence = XmlQueryNodeSequence.CreateOrReuse(guidSequence);
            guidNav = SyncToNavigator(guidNav, derivMsa);
            if (guidNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                guidSequence.AddClone(guidNav);
            }
            ny(runtime, category, sTypes, guidSequence);
        }
        exceptionFeatures.Create(derivMsa, runtime.GetAtomizedName(113), runtime.GetAtomizedName(1));
        while (exceptionFeatures.MoveNext()) {
            // Each exception feature gives its own line. Example: a feature whose attribute is
            // "f3" yields "\n\mp ToExcpFeatf3Plus", and a feature without the attribute yields
            // "\n\mp ToExcpFeatPlus".
            output.WriteString("\n\\mp ");
            output.WriteString("ToExcpFeat");
            featureNav = SyncToNavigator(featureNav, exceptionFeatures.Current);
            output.WriteString(featureNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1)) ? featureNav.Value : "");
            output.WriteString("Plus");
        }
        stemNameCheck = SyncToNavigator(stemNameCheck, derivMsa);
        // The value is compared numerically, so "0" and "0.0" both skip this block.
        if (stemNameCheck.MoveToAttribute(runtime.GetAtomizedName(114), runtime.GetAtomizedName(1)) && XsltConvert.ToDouble(stemNameCheck.Value) != 0d) {
            // The out parameter swaps output to a fragment builder. Everything up to
            // EndRtfConstruction goes into the stemName fragment, not the record, and
            // EndRtfConstruction restores the main writer before the field lines are written.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out output);
            output.WriteStringUnchecked("StemName");
            stemNameRtfValue = SyncToNavigator(stemNameRtfValue, derivMsa);
            output.WriteStringUnchecked(stemNameRtfValue.MoveToAttribute(runtime.GetAtomizedName(114), runtime.GetAtomizedName(1)) ? stemNameRtfValue.Value : "");
            XPathNavigator stemName = runtime.EndRtfConstruction(out output);
            output.WriteString("\n\\mp ");
            output.WriteString("StemNameAffix");
            stemNameValue = SyncToNavigator(stemNameValue, derivMsa);
            output.WriteString(!(stemNameValue.MoveToAttribute(runtime.GetAtomizedName(114), runtime.GetAtomizedName(1))) ? "" : stemNameValue.Value);
            // Example with stem-name value "3" and msa attribute "g": "\n\mp StemNameAffix3\n\mcc
            // g +/ {StemName3} ... _ +/ _ ... {StemName3}".
            output.WriteString("\n\\mcc ");
            msaGuid = SyncToNavigator(msaGuid, derivMsa);
            output.WriteString(!(msaGuid.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) ? "" : msaGuid.Value);
            output.WriteString(" +/ {");
            output.WriteString(stemName.Value);
            output.WriteString("} ... _ +/ _ ... {");
            output.WriteString(stemName.Value);
            output.WriteString("}");
        }
    }
    
    /// <summary>
    /// Gathers the inner child elements of every matching list element under stemMsa into one
    /// sequence, then writes a single \fd header. Each part follows as "CFP" plus its attribute,
    /// with no separator. Example: parts with attributes "a" and "b" give "\n\fd CFPaCFPb". With no
    /// parts nothing is written.
    /// </summary>
    private static void CliticFromPosLexicon(XmlQueryRuntime runtime, IList<XPathItem> allos, IList<XPathItem> lexEntry, XPathNavigator stemMsa, IList<XPathItem> gloss, XPathNavigator sCliticTypeGuid, XPathNavigator sCliticType, XPathNavigator sTypes) {
        XmlQueryNodeSequence fromParts = null;
        ElementContentIterator partLists = default(ElementContentIterator);
        ElementContentIterator parts = default(ElementContentIterator);
        XPathNavigator partNav = null;
        XmlQueryOutput output = runtime.Output;
        fromParts = XmlQueryNodeSequence.CreateOrReuse(fromParts);
        partLists.Create(stemMsa, runtime.GetAtomizedName(115), runtime.GetAtomizedName(1));
        while (partLists.MoveNext()) {
            parts.Create(partLists.Current, runtime.GetAtomizedName(116), runtime.GetAtomizedName(1));
            while (parts.MoveNext()) {
                fromParts.AddClone(parts.Current);
            }
        }
        if (fromParts.Count != 0) {
            output.WriteString("\n\\fd ");
            for (int partIndex = 0; partIndex < fromParts.Count; partIndex++) {
                XPathNavigator part = fromParts[partIndex];
                output.WriteString("CFP");
                partNav = SyncToNavigator(partNav, part);
                output.WriteString(!(partNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) ? "" : partNav.Value);
            }
        }
    }
    
    /// <summary>
    /// Writes morpheme properties for contextNode and then feeds stem names to nz. When bAffix is
    /// exactly "Y", the affix helpers run in the order WriteMsEnvFs, WriteMsEnvPos, od. Any other
    /// value, including null, takes the stem path. That path may write " Bound", and then either
    /// the stem-name environment or " Not" plus sStemNamesUsed. The union loop at the end runs on
    /// both paths.
    /// </summary>
    private static void MorphPropertiesLexicon(XmlQueryRuntime runtime, XPathNavigator contextNode, IList<XPathItem> sAllosNotConditionedByFeatures, IList<XPathItem> sGuid, IList<XPathItem> sStemNamesUsed, IList<XPathItem> sTypes, String bAffix) {
        XmlQueryNodeSequence boundRootSequence = null;
        XmlQueryNodeSequence boundStemSequence = null;
        XPathNavigator stemNameCheck = null;
        XPathNavigator stemNameValue = null;
        XPathNavigator stemNameAffixValue = null;
        UnionIterator union = default(UnionIterator);
        ElementContentIterator leftNodes = default(ElementContentIterator);
        ElementContentIterator rightNodes = default(ElementContentIterator);
        XPathNavigator idNav = null;
        XmlQueryOutput output = runtime.Output;
        if (String.Equals(bAffix, "Y")) {
            WriteMsEnvFs(runtime, contextNode, sAllosNotConditionedByFeatures);
            WriteMsEnvPos(runtime, contextNode);
            od(runtime, contextNode, sTypes);
        } else {
            boundRootSequence = XmlQueryNodeSequence.CreateOrReuse(boundRootSequence, sBoundRoot(runtime));
            // The stem is marked bound if sGuid matches the sBoundRoot nodes under this set
            // comparison. The sBoundStem comparison is evaluated only when the first one fails.
            bool isBound = runtime.XsltFunctions.EqualityOperator(0d, sGuid, (IList<XPathItem>)boundRootSequence);
            if (!isBound) {
                boundStemSequence = XmlQueryNodeSequence.CreateOrReuse(boundStemSequence, sBoundStem(runtime));
                isBound = runtime.XsltFunctions.EqualityOperator(0d, sGuid, (IList<XPathItem>)boundStemSequence);
            }
            if (isBound) {
                output.WriteString(" Bound");
            }
            stemNameCheck = SyncToNavigator(stemNameCheck, contextNode);
            // A non-numeric attribute value converts to NaN, and NaN != 0 is true, so only values
            // numerically equal to zero skip this branch.
            if (stemNameCheck.MoveToAttribute(runtime.GetAtomizedName(95), runtime.GetAtomizedName(1)) && XsltConvert.ToDouble(stemNameCheck.Value) != 0d) {
                output.WriteString(" ");
                // The main writer is kept in mainOutput because StartRtfConstruction overwrites
                // output. The "StemName" fragment must be written through this saved reference
                // while the fragment is still open.
                XmlQueryOutput mainOutput = output;
                runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out output);
                output.WriteStringUnchecked("StemName");
                stemNameValue = SyncToNavigator(stemNameValue, contextNode);
                output.WriteStringUnchecked(!(stemNameValue.MoveToAttribute(runtime.GetAtomizedName(95), runtime.GetAtomizedName(1))) ? "" : stemNameValue.Value);
                // EndRtfConstruction returns the finished fragment and restores output to the main
                // writer, so the second fragment can start cleanly on the next line.
                mainOutput.WriteString(runtime.EndRtfConstruction(out output).Value);
                runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out output);
                output.WriteStringUnchecked("StemNameAffix");
                stemNameAffixValue = SyncToNavigator(stemNameAffixValue, contextNode);
                output.WriteStringUnchecked(!(stemNameAffixValue.MoveToAttribute(runtime.GetAtomizedName(95), runtime.GetAtomizedName(1))) ? "" : stemNameAffixValue.Value);
                XPathNavigator stemNameAffix = runtime.EndRtfConstruction(out output);
                // Example with attribute value "4": " StemName4 +/ _ ... {StemNameAffix4} +/
                // {StemNameAffix4} ... _  +/ _ ... [DerivAffix] +/ [DerivAffix] ... _ +/ _ ...
                // {root} +/ {root} ... _". The double space comes from the trailing and leading
                // blanks of adjacent writes.
                output.WriteString(" +/ _ ... {");
                output.WriteString(stemNameAffix.Value);
                output.WriteString("} +/ {");
                output.WriteString(stemNameAffix.Value);
                output.WriteString("} ... _ ");
                output.WriteString(" +/ _ ... [DerivAffix] +/ [DerivAffix] ... _ +/ _ ... {root} +/ {root} ... _");
            } else if (XsltConvert.ToString(sStemNamesUsed).Length > 0) {
                output.WriteString(" Not");
                output.WriteString(XsltConvert.ToString(sStemNamesUsed));
            }
        }
        // Runs the two child-element iterators through a UnionIterator, which follows XPath union
        // rules: nodes come out in document order and a node reached both ways appears once. The
        // switch feeds the iterator whichever side it asks for, and null signals that the side is
        // exhausted. The right-hand iterator is created only when the union requests it.
        union.Create(runtime);
        leftNodes.Create(contextNode, runtime.GetAtomizedName(98), runtime.GetAtomizedName(1));
        XPathNavigator input = leftNodes.MoveNext() ? leftNodes.Current : null;
        while (true) {
            switch (union.MoveNext(input)) {
                case SetIteratorResult.NoMoreNodes:
                    return;
                case SetIteratorResult.NeedLeftNode:
                    input = leftNodes.MoveNext() ? leftNodes.Current : null;
                    break;
                case SetIteratorResult.InitRightIterator:
                    rightNodes.Create(contextNode, runtime.GetAtomizedName(97), runtime.GetAtomizedName(1));
                    input = rightNodes.MoveNext() ? rightNodes.Current : null;
                    break;
                case SetIteratorResult.NeedRightNode:
                    input = rightNodes.MoveNext() ? rightNodes.Current : null;
                    break;
                // Reached when the union has produced a node. Only nodes carrying the attribute
                // are looked up through LookupStemName, and nz is called once per result with the
                // text "N". Input is cleared before the next MoveNext.
                default:
                    idNav = SyncToNavigator(idNav, union.Current);
                    if (idNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
                        IList<XPathNavigator> stemNamesForAffix = LookupStemName(runtime, union.Current, idNav.Value);
                        for (int stemsUsedPos = 0; stemsUsedPos < stemNamesForAffix.Count; stemsUsedPos++) {
                            XPathNavigator stemName = stemNamesForAffix[stemsUsedPos];
                            nz(runtime, stemName, runtime.TextRtfConstruction("N", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"));
                        }
                    }
                    input = null;
                    break;
            }
        }
    }
    
    /// <summary>
    /// Writes an irregular-form environment keyed by the identifying attribute of contextNode's
    /// parent. The placement of "_" depends on whether fIsPrefix is "Y". Example with parent
    /// attribute "p": a prefix gives " +/ _ ... {IrregInflFormp}\n", and otherwise " +/
    /// {IrregInflFormp} ... _ \n".
    /// </summary>
    private static void IrregularInflFormLexicon(XmlQueryRuntime runtime, XPathNavigator contextNode, XPathNavigator fIsPrefix, XPathNavigator sGloss, IList<XPathNavigator> slot) {
        XmlQueryOutput output = runtime.Output;
        XPathNavigator parentNav = null;
        XPathNavigator guidNav = null;
        // Stays empty if contextNode has no parent or the parent lacks the attribute, leaving just
        // "IrregInflForm" inside the braces.
        string parentGuid = "";
        parentNav = SyncToNavigator(parentNav, contextNode);
        if (String.Equals(fIsPrefix.Value, "Y")) {
            output.WriteString(" +/ _ ... {");
            output.WriteString("IrregInflForm");
            if (parentNav.MoveToParent()) {
                guidNav = SyncToNavigator(guidNav, parentNav);
                if (guidNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    parentGuid = guidNav.Value;
                }
            }
            output.WriteString(parentGuid);
            output.WriteString("}");
        } else {
            output.WriteString(" +/ {");
            output.WriteString("IrregInflForm");
            if (parentNav.MoveToParent()) {
                guidNav = SyncToNavigator(guidNav, parentNav);
                if (guidNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    parentGuid = guidNav.Value;
                }
            }
            output.WriteString(parentGuid);
            output.WriteString("} ... _ ");
        }
        output.WriteString("\n");
    }
    
    /// <summary>
    /// Calls nf and then ng for proclitics only when sTypes contains "Proclitic", passing "Y" to
    /// ng. EncliticLexicon runs whether or not that test passes.
    /// </summary>
    private static void ProcliticPosition(XmlQueryRuntime runtime, XPathNavigator contextNode, XPathNavigator sTypes, IList<XPathItem> allos, IList<XPathItem> gloss, XPathNavigator stemMsa, IList<XPathItem> lexEntry) {
        if (XsltFunctions.Contains(sTypes.Value, "Proclitic")) {
            nf(runtime, contextNode, runtime.TextRtfConstruction(sTypes.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction("Proclitic", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction(sProclitic(runtime).Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), gloss, stemMsa, lexEntry, allos);
            ng(runtime, contextNode, runtime.TextRtfConstruction(sTypes.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction(sProclitic(runtime).Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), gloss, stemMsa, "Y", lexEntry, allos);
        }
        EncliticLexicon(runtime, contextNode, lexEntry, stemMsa, gloss, allos, sTypes);
    }
    
    /// <summary>
    /// The two tests are independent, so one sTypes value can trigger both the enclitic and the
    /// plain clitic output. Contains is case-sensitive, so "Proclitic" or "Enclitic" alone does not
    /// satisfy the "Clitic" test. The enclitic case passes "Y" to ng and the clitic case passes
    /// "N".
    /// </summary>
    private static void EncliticLexicon(XmlQueryRuntime runtime, XPathNavigator contextNode, IList<XPathItem> lexEntry, XPathNavigator stemMsa, IList<XPathItem> gloss, IList<XPathItem> allos, XPathNavigator sTypes) {
        if (XsltFunctions.Contains(sTypes.Value, "Enclitic")) {
            nf(runtime, contextNode, runtime.TextRtfConstruction(sTypes.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction("Enclitic", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction(sEnclitic(runtime).Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), gloss, stemMsa, lexEntry, allos);
            ng(runtime, contextNode, runtime.TextRtfConstruction(sTypes.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction(sEnclitic(runtime).Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), gloss, stemMsa, "Y", lexEntry, allos);
        }
        if (XsltFunctions.Contains(sTypes.Value, "Clitic")) {
            ng(runtime, contextNode, runtime.TextRtfConstruction(sTypes.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), runtime.TextRtfConstruction(sClitic(runtime).Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"), gloss, stemMsa, "N", lexEntry, allos);
            return;
        }
    }
}
