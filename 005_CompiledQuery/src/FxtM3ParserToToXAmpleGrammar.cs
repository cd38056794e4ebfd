/*
 * Writes fragments of a text grammar to the query runtime's output, reading part-of-speech,
 * inflection-class, slot and allomorph nodes from an XML navigator tree. All methods write through
 * `runtime.Output`, and each reads node values by moving a navigator to a named attribute, writing
 * an empty string when that attribute is absent. Several methods redirect output into a temporary
 * result-tree fragment with `StartRtfConstruction`, read its text back from the navigator returned
 * by `EndRtfConstruction`, and use that text to choose what to write, such as `"Y"` or `"true"`.
 * Lists given as space-separated strings are handled by recursion on the first token, and some
 * callers close their parentheses only after the recursive call returns, so groups nest.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class FxtM3ParserToToXAmpleGrammar {
    /// <summary>
    /// For each node returned by `PartsOfSpeech`, walks a particular child element and every
    /// descendant that passes a name filter, and writes four `Let` macro lines per descendant:
    /// `InflClass`, `FromInflClass`, `ToInflClass` and `ICA`, each followed by that descendant's
    /// attribute value. For example, a class whose attribute is `V` and which has no nested classes
    /// yields `Let InflClassV be [inflectionClass:V]` and so on, ending with `Let ICAV be
    /// [inflectionClass:V]` and a newline plus tabs. `jo` runs once, after every part of speech has
    /// been handled.
    /// </summary>
    private static void WriteInflectionClassMacros(XmlQueryRuntime runtime) {
        ElementContentIterator elementContentIterator = default(ElementContentIterator);
        DescendantIterator descendantIterator = default(DescendantIterator);
        XPathNavigator x = null;
        XPathNavigator x0 = null;
        XPathNavigator x1 = null;
        XPathNavigator x2 = null;
        XPathNavigator x3 = null;
        XPathNavigator x4 = null;
        XPathNavigator x5 = null;
        ElementContentIterator elementContentIterator0 = default(ElementContentIterator);
        ElementContentIterator elementContentIterator1 = default(ElementContentIterator);
        XPathNavigator x6 = null;
        ElementContentIterator elementContentIterator2 = default(ElementContentIterator);
        ElementContentIterator elementContentIterator3 = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        
        int i;
        IList<XPathNavigator> p = PartsOfSpeech(runtime);
        // The counter starts at -1 because it is incremented before each bounds check; once it
        // reaches `p.Count` the loop breaks, and an empty list writes no macros.
        i = -1;
        while (true) {
            i++;
            if (i < p.Count) {
                XPathNavigator posNode = p[i];
                // Each match of this child iterator is itself searched for descendants, so a part
                // of speech with several such children has each of their descendant sets emitted
                // in turn.
                elementContentIterator.Create(posNode, runtime.GetAtomizedName(43), runtime.GetAtomizedName(1));
                while (elementContentIterator.MoveNext()) {
                    descendantIterator.Create(elementContentIterator.Current, runtime.GetNameFilter(5), false);
                    while (descendantIterator.MoveNext()) {
                        output.WriteString("\n");
                        output.WriteString("Let ");
                        output.WriteString("InflClass");
                        // Each attribute read positions a navigator on the current descendant and
                        // then moves it to the attribute; if the attribute is missing, the macro
                        // gets an empty name, as in `Let InflClass be [inflectionClass:]`.
                        x = SyncToNavigator(x, descendantIterator.Current);
                        output.WriteString(x.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x.Value : "");
                        output.WriteString(" be [inflectionClass:");
                        x0 = SyncToNavigator(x0, descendantIterator.Current);
                        output.WriteString(x0.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x0.Value : "");
                        output.WriteString("]");
                        output.WriteString("\n");
                        output.WriteString("Let ");
                        output.WriteString("FromInflClass");
                        x1 = SyncToNavigator(x1, descendantIterator.Current);
                        output.WriteString(x1.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x1.Value : "");
                        output.WriteString(" be [fromInflectionClass:");
                        x2 = SyncToNavigator(x2, descendantIterator.Current);
                        output.WriteString(x2.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x2.Value : "");
                        output.WriteString("]");
                        output.WriteString("\n");
                        output.WriteString("Let ");
                        output.WriteString("ToInflClass");
                        x3 = SyncToNavigator(x3, descendantIterator.Current);
                        output.WriteString(x3.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x3.Value : "");
                        output.WriteString(" be [toInflectionClass:");
                        x4 = SyncToNavigator(x4, descendantIterator.Current);
                        output.WriteString(x4.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x4.Value : "");
                        output.WriteString("]");
                        output.WriteString("\n");
                        output.WriteString("Let ");
                        output.WriteString("ICA");
                        x5 = SyncToNavigator(x5, descendantIterator.Current);
                        output.WriteString(x5.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x5.Value : "");
                        // The brace form is used only when some child group of this class contains
                        // at least one nested class element. The scan stops at the first group
                        // that has one.
                        bool hasNestedClass = false;
                        elementContentIterator0.Create(descendantIterator.Current, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
                        while (elementContentIterator0.MoveNext()) {
                            elementContentIterator1.Create(elementContentIterator0.Current, runtime.GetAtomizedName(33), runtime.GetAtomizedName(1));
                            if (elementContentIterator1.MoveNext()) {
                                hasNestedClass = true;
                                break;
                            }
                        }
                        // With nested classes the `ICA` macro becomes a brace-enclosed set, whose
                        // first member is this class itself. Without them it is a single bracketed
                        // feature.
                        output.WriteString(hasNestedClass ? " be {\n\t\t [inflectionClass:" : " be [inflectionClass:");
                        x6 = SyncToNavigator(x6, descendantIterator.Current);
                        output.WriteString(x6.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x6.Value : "");
                        output.WriteString("]");
                        output.WriteString("\n\t\t ");
                        // Nested classes are written right after this class's own feature. If
                        // class `V` contains `W`, the output is `Let ICAV be {` followed by
                        // `[inflectionClass:V]` and `[inflectionClass:W]}`.
                        WriteNestedInflectionClasses(runtime, descendantIterator.Current);
                        // The nested-class test is run a second time with its own iterators, so
                        // the closing brace is written exactly when the opening brace was written
                        // above.
                        bool hasNestedClass0 = false;
                        elementContentIterator2.Create(descendantIterator.Current, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
                        while (elementContentIterator2.MoveNext()) {
                            elementContentIterator3.Create(elementContentIterator2.Current, runtime.GetAtomizedName(33), runtime.GetAtomizedName(1));
                            if (elementContentIterator3.MoveNext()) {
                                hasNestedClass0 = true;
                                break;
                            }
                        }
                        if (hasNestedClass0) {
                            output.WriteString("}");
                            output.WriteString("\n\t\t\t");
                        }
                    }
                }
                continue;
            }
            break;
        }
        // Called once, after every macro for every part of speech has been written.
        jo(runtime);
    }
    
    /// <summary>
    /// Writes `[inflectionClass:X]` for each class found under each matching child group of `node`.
    /// It recurses into each class right after writing it, so the output is a depth-first,
    /// pre-order listing. For example, if `B` and `C` are under `A` and `D` is under `B`, the call
    /// for `A` writes `[inflectionClass:B][inflectionClass:D][inflectionClass:C]`.
    /// </summary>
    private static void WriteNestedInflectionClasses(XmlQueryRuntime runtime, XPathNavigator node) {
        ElementContentIterator elementContentIterator = default(ElementContentIterator);
        ElementContentIterator elementContentIterator0 = default(ElementContentIterator);
        XPathNavigator x = null;
        XmlQueryOutput output = runtime.Output;
        
        // A node with no matching child groups writes nothing and ends the recursion. Depth is
        // bounded by the nesting depth of the XML tree.
        elementContentIterator.Create(node, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
        while (true) {
            if (elementContentIterator.MoveNext()) {
                elementContentIterator0.Create(elementContentIterator.Current, runtime.GetAtomizedName(33), runtime.GetAtomizedName(1));
                while (elementContentIterator0.MoveNext()) {
                    output.WriteString("[inflectionClass:");
                    x = SyncToNavigator(x, elementContentIterator0.Current);
                    output.WriteString(x.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x.Value : "");
                    output.WriteString("]");
                    WriteNestedInflectionClasses(runtime, elementContentIterator0.Current);
                }
                continue;
            }
            break;
        }
    }
    
    /// <summary>
    /// Writes two feature-path equations for `sNonTerm`: one tying its `envMorphoSyntaxInfo
    /// fullMorphoSyntax` to its `morphoSyntax`, and one setting `envMorphoSyntaxInfo` to the
    /// logical constraint text. Nothing is written when `affixAllosWithFeatures` returns an empty
    /// list.
    /// </summary>
    private static void WriteEnvMorphoSyntaxConstraint(XmlQueryRuntime runtime, string sNonTerm) {
        XmlQueryOutput output = runtime.Output;
        
        if (0 == affixAllosWithFeatures(runtime).Count) {
        }
        else {
            output.WriteString("\n\t\t<");
            output.WriteString(sNonTerm);
            output.WriteString(" envMorphoSyntaxInfo fullMorphoSyntax> = <");
            output.WriteString(sNonTerm);
            output.WriteString(" morphoSyntax>\n\t\t\t| environment morpho-syntax logical constraint\n\t\t<");
            output.WriteString(sNonTerm);
            output.WriteString(" envMorphoSyntaxInfo> == (\n\t\t ");
            // The constraint body comes from the `Value` of the item returned by
            // `sAffixAlloWithFeaturesLogicalConstraint` and is wrapped in parentheses.
            output.WriteString(sAffixAlloWithFeaturesLogicalConstraint(runtime).Value);
            output.WriteString(")");
        }
    }
    
    /// <summary>
    /// Writes one equation that copies the `envMorphoSyntax` of the node named by `sAffixNode` into
    /// `sNonTerm`'s `envMorphoSyntaxInfo`. Like `WriteEnvMorphoSyntaxConstraint`, it writes nothing
    /// when `affixAllosWithFeatures` is empty.
    /// </summary>
    private static void WriteEnvMorphoSyntaxInfo(XmlQueryRuntime runtime, string sNonTerm, IList<XPathItem> sAffixNode) {
        XmlQueryOutput output = runtime.Output;
        
        if (0 == affixAllosWithFeatures(runtime).Count) {
        }
        else {
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("  <");
            output.WriteString(sNonTerm);
            output.WriteString(" envMorphoSyntaxInfo> = <");
            // The sequence is converted to a string by XSLT string conversion.
            // `WriteSlotAssignments` passes a one-node sequence holding a slot label such as
            // `Pfx_0`.
            output.WriteString(XsltConvert.ToString(sAffixNode));
            output.WriteString(" envMorphoSyntax>\n\t  ");
        }
    }
    
    /// <summary>
    /// For each allomorph in `affixAllosWithFeatures`, writes an implication of the form
    /// `([nameV:V] -&gt; [fullMorphoSyntax:[...]] )`, where `V` is the allomorph's attribute value
    /// and the inner features are written by `it`. Afterwards `jm` receives the same list.
    /// </summary>
    private static void WriteAffixAlloFeatureConstraints(XmlQueryRuntime runtime) {
        XmlQueryOutput output = runtime.Output;
        IList<XPathNavigator> affixAllosWithFeatures0 = affixAllosWithFeatures(runtime);
        int i = 0;
        int i0 = -1;
        while (true) {
            i0++;
            if (i0 >= affixAllosWithFeatures0.Count) {
                break;
            }
            XPathNavigator allomorph = affixAllosWithFeatures0[i0];
            // `i` is the 1-based position of the current allomorph. Only the first one skips the
            // `& ( ` prefix, so the first implication stands alone and each later one is joined to
            // it with `&`.
            i++;
            if (i != 1) {
                output.WriteStringUnchecked("\n");
                output.WriteStringUnchecked("\t");
                output.WriteStringUnchecked(" & ( ");
            }
            output.WriteStringUnchecked("([name");
            XPathNavigator x = null;
            x = SyncToNavigator(x, allomorph);
            // The same attribute value is written both before and after the colon, so an allomorph
            // with value `7` yields `[name7:7]`.
            output.WriteStringUnchecked(x.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x.Value : "");
            output.WriteStringUnchecked(":");
            XPathNavigator x0 = null;
            x0 = SyncToNavigator(x0, allomorph);
            output.WriteStringUnchecked(x0.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x0.Value : "");
            output.WriteStringUnchecked("] -> ");
            output.WriteStringUnchecked("[fullMorphoSyntax:");
            output.WriteStringUnchecked("[");
            // `it` writes the feature contents between the two opening brackets and the closing
            // `]]`.
            it(runtime, allomorph);
            output.WriteStringUnchecked("]]");
            output.WriteStringUnchecked(" ");
            output.WriteStringUnchecked(")");
        }
        jm(runtime, affixAllosWithFeatures0);
    }
    
    /// <summary>
    /// Handles the first name in the space-separated `sList`. For each node `ho` returns for that
    /// name, it writes either a reference label (`name_index`, in parentheses when a particular
    /// attribute is `true`) or a block of `Stem` equations. Which of the two is written depends on
    /// two comparisons of `bConstraints` with `"N"`. It then recurses on the rest of the list.
    /// </summary>
    private static void WritePosNodeList(XmlQueryRuntime runtime, XPathNavigator root, string sList, IList<XPathItem> bConstraints) {
        XmlQueryOutput output = runtime.Output;
        // Whitespace is normalized and a trailing space is added, so the first name can always be
        // cut at a space. An empty `sList` becomes `" "`, which gives an empty first name and an
        // empty remainder.
        string sListWithSpace = XsltFunctions.NormalizeSpace(sList) + " ";
        string bRemainder = XsltFunctions.SubstringAfter(sListWithSpace, " ");
        // The index is the character length of the remainder, not the position in the list. For
        // `"a b"`, the string `"a b "` gives first `a` and remainder `"b "`, so the index is 2 and
        // the label is `a_2`. The recursive call on `"b "` gives remainder `""`, so `b` gets `_0`.
        double dIndex = XsltConvert.ToDouble(bRemainder.Length);
        
        int i;
        IList<XPathNavigator> posNodes = ho(runtime, root, XsltFunctions.SubstringBefore(sListWithSpace, " "));
        i = -1;
        while (true) {
            i++;
            if (i >= posNodes.Count) {
                break;
            }
            XPathNavigator posNode = posNodes[i];
            // This test and the one below compare the same `bConstraints` with `"N"` using the
            // operator codes 0.0 and 1.0, and each test guards its own block.
            if (runtime.XsltFunctions.EqualityOperator(0.0, bConstraints, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("N", 2, runtime)))) {
                output.WriteString(" ");
                XPathNavigator x = null;
                x = SyncToNavigator(x, posNode);
                if (x.MoveToAttribute(runtime.GetAtomizedName(45), runtime.GetAtomizedName(1)) && string.Equals(x.Value, "true")) {
                    output.WriteString("(");
                }
                XPathNavigator xName = null;
                xName = SyncToNavigator(xName, posNode);
                output.WriteString(xName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? xName.Value : "");
                output.WriteString("_");
                // The double is turned into a string by XSLT number conversion, so a whole value
                // such as 2.0 is written as `2`.
                output.WriteString(XsltConvert.ToString(dIndex));
                XPathNavigator x0 = null;
                x0 = SyncToNavigator(x0, posNode);
                if (x0.MoveToAttribute(runtime.GetAtomizedName(45), runtime.GetAtomizedName(1)) && string.Equals(x0.Value, "true")) {
                    output.WriteString(")");
                }
            }
            // Each equation maps a `Stem` feature (`morphoSyntax`, `synCat` or `inflectionClass`)
            // to the same feature of the labelled node. `synCat` is read from that node's
            // `envCat`.
            if (runtime.XsltFunctions.EqualityOperator(1.0, bConstraints, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("N", 2, runtime)))) {
                output.WriteString("\n  <Stem morphoSyntax>    = <");
                XPathNavigator x1 = null;
                x1 = SyncToNavigator(x1, posNode);
                output.WriteString(x1.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x1.Value : "");
                output.WriteString("_");
                output.WriteString(XsltConvert.ToString(dIndex));
                output.WriteString(" morphoSyntax>\n  <Stem synCat>          = <");
                XPathNavigator x2 = null;
                x2 = SyncToNavigator(x2, posNode);
                output.WriteString(x2.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x2.Value : "");
                output.WriteString("_");
                output.WriteString(XsltConvert.ToString(dIndex));
                output.WriteString(" envCat>   | allomorph\n  <Stem inflectionClass> = <");
                XPathNavigator x3 = null;
                x3 = SyncToNavigator(x3, posNode);
                output.WriteString(x3.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x3.Value : "");
                output.WriteString("_");
                output.WriteString(XsltConvert.ToString(dIndex));
                output.WriteString(" inflectionClass>");
            }
        }
        // The recursion stops when the remainder is empty, that is, after the last space-separated
        // name.
        if (bRemainder.Length != 0) {
            WritePosNodeList(runtime, root, bRemainder, bConstraints);
        }
    }
    
    /// <summary>
    /// For each slot in order, builds a label from the slot's attribute value and its 0-based
    /// position, such as `Pfx_2` for the third slot. `bFull` then decides what is written: `Y`
    /// gives a set of `Stem` or `Stem_2` equations plus `WriteEnvMorphoSyntaxInfo`, and `N` gives a
    /// single `Partial_1` equation. Any other value writes nothing for the slot.
    /// </summary>
    private static void WriteSlotAssignments(XmlQueryRuntime runtime, IList<XPathNavigator> Slots, XPathNavigator bPrefix, XPathNavigator bFull, XPathNavigator bStem, string sNonTerm) {
        XmlQueryOutput output = runtime.Output;
        int i = 0;
        int i0 = -1;
        while (true) {
            i0++;
            if (i0 >= Slots.Count) {
                break;
            }
            XPathNavigator slot = Slots[i0];
            i++;
            // The label is built in a result-tree fragment and read back through `x0.Value`.
            // `EndRtfConstruction` hands back the outer writer in `output`, so the writes that
            // follow go to the real output again.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
            XPathNavigator x = null;
            x = SyncToNavigator(x, slot);
            output.WriteStringUnchecked(x.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)) ? x.Value : "");
            output.WriteStringUnchecked("_");
            // `i` is 1-based, so subtracting 1 makes the first slot's suffix `_0`.
            output.WriteStringUnchecked(XsltConvert.ToString(XsltConvert.ToDouble(i) - 1.0));
            XPathNavigator x0 = runtime.EndRtfConstruction(out output);
            if (string.Equals(bFull.Value, "Y")) {
                runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
                output.WriteStringUnchecked("Stem");
                // The left-hand node is `Stem` when `bStem` is `Y` and `Stem_2` otherwise, which
                // gives a second stem node its own equations.
                if (!string.Equals(bStem.Value, "Y")) {
                    output.WriteStringUnchecked("_2");
                }
                XPathNavigator x1 = runtime.EndRtfConstruction(out output);
                output.WriteString("\n  <");
                output.WriteString(x1.Value);
                output.WriteString(" morphoSyntax>    = <");
                output.WriteString(x0.Value);
                output.WriteString(" morphoSyntax>\n  <");
                output.WriteString(x1.Value);
                output.WriteString(" synCat>          = <");
                output.WriteString(x0.Value);
                output.WriteString(" envCat>   | allomorph\n  <");
                output.WriteString(x1.Value);
                output.WriteString(" exception>       = <");
                output.WriteString(x0.Value);
                output.WriteString(" fromException>\n  <");
                output.WriteString(x1.Value);
                output.WriteString(" inflectionClass> = <");
                output.WriteString(x0.Value);
                output.WriteString(" inflectionClass>\n  <");
                output.WriteString(sNonTerm);
                output.WriteString(" stemNameInfo morphoSyntax> = <");
                output.WriteString(x0.Value);
                output.WriteString(" morphoSyntax>");
            }
            // This check repeats the `bFull` `Y` test, so the environment equation follows the
            // assignments just written. The label fragment is wrapped as a one-node sequence to
            // match the parameter type of `WriteEnvMorphoSyntaxInfo`.
            if (string.Equals(bFull.Value, "Y")) {
                WriteEnvMorphoSyntaxInfo(runtime, sNonTerm, XmlQueryNodeSequence.CreateOrReuse(null, x0));
            }
            if (string.Equals(bFull.Value, "N")) {
                output.WriteString("\n  <Partial_1 morphoSyntax>    = <");
                output.WriteString(x0.Value);
                output.WriteString(" morphoSyntax>");
            }
        }
    }
    
    /// <summary>
    /// Writes each slot as a space-separated label `value_index`, with indexes from 0, and puts the
    /// label in parentheses when the slot's optional flag reads `true`. How the flag is found
    /// depends on `sType`.
    /// </summary>
    private static void WriteSlotSequence(XmlQueryRuntime runtime, IList<XPathNavigator> Slots, XPathNavigator sAllSlotsOptional, XPathNavigator bPrefix, XPathNavigator sType) {
        XmlQueryOutput output = runtime.Output;
        int i = 0;
        int i0 = -1;
        while (true) {
            i0++;
            if (i0 >= Slots.Count) {
                break;
            }
            XPathNavigator slot = Slots[i0];
            i++;
            output.WriteString(" ");
            // The flag text is computed into a fragment so it can be compared with `"true"` after
            // `EndRtfConstruction` restores the outer output.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
            // When `sType` is not `S`, the flag is the chosen attribute of the first node from
            // `ho` that has it. If no node has it, or the slot lacks the attribute, the flag is
            // empty and the label is written without parentheses.
            if (!string.Equals(sType.Value, "S")) {
                string sOptional = "";
                XPathNavigator x = null;
                x = SyncToNavigator(x, slot);
                if (x.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) {
                    IList<XPathNavigator> slotNodes = ho(runtime, slot, x.Value);
                    XPathNavigator xOptional = null;
                    for (int j = 0; j < slotNodes.Count; j++) {
                        xOptional = SyncToNavigator(xOptional, slotNodes[j]);
                        if (xOptional.MoveToAttribute(runtime.GetAtomizedName(46), runtime.GetAtomizedName(1))) {
                            sOptional = xOptional.Value;
                            break;
                        }
                    }
                }
                output.WriteStringUnchecked(sOptional);
            }
            // When `sType` is `S`, the slot's own flag is used only if `sAllSlotsOptional`
            // contains `N`. Otherwise the flag is forced to `false`, so no slot is parenthesized.
            if (string.Equals(sType.Value, "S")) {
                if (XsltFunctions.Contains(sAllSlotsOptional.Value, "N")) {
                    string sOptional0 = "";
                    XPathNavigator x0 = null;
                    x0 = SyncToNavigator(x0, slot);
                    if (x0.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) {
                        IList<XPathNavigator> slotNodes0 = ho(runtime, slot, x0.Value);
                        XPathNavigator xOptional0 = null;
                        for (int j = 0; j < slotNodes0.Count; j++) {
                            xOptional0 = SyncToNavigator(xOptional0, slotNodes0[j]);
                            if (xOptional0.MoveToAttribute(runtime.GetAtomizedName(46), runtime.GetAtomizedName(1))) {
                                sOptional0 = xOptional0.Value;
                                break;
                            }
                        }
                    }
                    output.WriteStringUnchecked(sOptional0);
                }
                if (!XsltFunctions.Contains(sAllSlotsOptional.Value, "N")) {
                    output.WriteStringUnchecked("false");
                }
            }
            XPathNavigator x1 = runtime.EndRtfConstruction(out output);
            if (string.Equals(x1.Value, "true")) {
                output.WriteString("(");
            }
            XPathNavigator x2 = null;
            x2 = SyncToNavigator(x2, slot);
            output.WriteString(x2.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)) ? x2.Value : "");
            output.WriteString("_");
            output.WriteString(XsltConvert.ToString(XsltConvert.ToDouble(i) - 1.0));
            if (string.Equals(x1.Value, "true")) {
                output.WriteString(")");
            }
        }
    }
    
    /// <summary>
    /// Writes `synCat` equations for `sStemOrFull`. The first links it to `sOtherNode`'s `sCat`
    /// feature. Unless the node is `Prefixes_2` or `Suffixes_2`, a second one links it to
    /// `sOtherNode`'s `envCat`. When `sSecondNode` is present, the same pair is written for
    /// `sSecondNode`.
    /// </summary>
    private static void WriteSynCatAssignments(XmlQueryRuntime runtime, XPathNavigator sOtherNode, XPathNavigator sStemOrFull, XPathNavigator sCat, IList<XPathItem> sSecondNode) {
        XmlQueryOutput output = runtime.Output;
        output.WriteString("\n");
        output.WriteString("\t");
        output.WriteString("\t");
        output.WriteString("<");
        output.WriteString(sStemOrFull.Value);
        output.WriteString(" synCat>           = <");
        output.WriteString(sOtherNode.Value);
        output.WriteString(" ");
        output.WriteString(sCat.Value);
        output.WriteString(">");
        if (!string.Equals(sStemOrFull.Value, "Prefixes_2") && !string.Equals(sStemOrFull.Value, "Suffixes_2")) {
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("<");
            output.WriteString(sStemOrFull.Value);
            output.WriteString(" synCat>           = <");
            output.WriteString(sOtherNode.Value);
            output.WriteString(" envCat>");
        }
        // The sequence is tested by XPath boolean conversion, so in this method an empty sequence
        // skips the extra pair.
        if (XsltConvert.ToBoolean(sSecondNode)) {
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("<");
            output.WriteString(sStemOrFull.Value);
            output.WriteString(" synCat>           = <");
            output.WriteString(XsltConvert.ToString(sSecondNode));
            output.WriteString(" ");
            output.WriteString(sCat.Value);
            output.WriteString(">");
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("<");
            output.WriteString(sStemOrFull.Value);
            output.WriteString(" synCat>           = <");
            output.WriteString(XsltConvert.ToString(sSecondNode));
            output.WriteString(" envCat>");
        }
        // `jl` receives the same four arguments after all the equations here have been written.
        jl(runtime, sSecondNode, sCat, sStemOrFull, sOtherNode);
    }
    
    /// <summary>
    /// If any value in `posid` converts to the number 0, this method writes `0` and returns without
    /// merging anything. A value that is not a number converts to NaN, which does not trigger this.
    /// </summary>
    private static void WritePosIdSequence(XmlQueryRuntime runtime, XPathNavigator root, IList<XPathNavigator> posid) {
        DodSequenceMerge dodSequenceMerge = default(DodSequenceMerge);
        XmlQueryOutput output = runtime.Output;
        int i = -1;
        while (true) {
            i++;
            if (i >= posid.Count) {
                break;
            }
            XPathNavigator self = posid[i];
            if (XsltConvert.ToDouble(self.Value) == 0.0) {
                output.WriteStringUnchecked("0");
                return;
            }
        }
        // `DodSequenceMerge` combines the node sequences that `hn` returns for each id into one
        // sequence in document order, which is then passed to `hv`.
        dodSequenceMerge.Create(runtime);
        int i0 = -1;
        while (true) {
            i0++;
            if (i0 >= posid.Count) {
                break;
            }
            XPathNavigator unique = posid[i0];
            dodSequenceMerge.AddSequence(hn(runtime, root, unique.Value));
        }
        hv(runtime, root, dodSequenceMerge.MergeSequences());
    }
    
    /// <summary>
    /// For each exception feature that has the attribute, writes its value followed by `:!- `, but
    /// only when some entry of `thisEF` has a different value.
    /// </summary>
    private static void WriteExceptionFeatureNegations(XmlQueryRuntime runtime, IList<XPathNavigator> ExceptionFeatures, IList<XPathNavigator> thisEF) {
        XmlQueryOutput output = runtime.Output;
        int i = -1;
        while (true) {
            i++;
            if (i >= ExceptionFeatures.Count) {
                break;
            }
            XPathNavigator EF = ExceptionFeatures[i];
            XPathNavigator x = null;
            x = SyncToNavigator(x, EF);
            // Features without the attribute are skipped entirely.
            if (!x.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1))) {
                continue;
            }
            // `bDiffers` becomes true at the first entry of `thisEF` whose value is not equal. An
            // empty `thisEF` leaves it false, so nothing is written. For example, feature `x` with
            // `thisEF` `[x, y]` is written, while with `[x]` it is not.
            bool bDiffers = false;
            int i0 = -1;
            while (true) {
                i0++;
                if (i0 >= thisEF.Count) {
                    break;
                }
                XPathNavigator thisOne = thisEF[i0];
                if (!string.Equals(x.Value, thisOne.Value)) {
                    bDiffers = true;
                    break;
                }
            }
            if (!bDiffers) {
                continue;
            }
            XPathNavigator x0 = null;
            x0 = SyncToNavigator(x0, EF);
            output.WriteString(x0.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? x0.Value : "");
            output.WriteString(":!- ");
        }
    }
    
    /// <summary>
    /// `jg` writes first. Then the line `requiresInflection : ` is followed by `+` or `-`, decided
    /// by the text that `jh` writes into a temporary fragment.
    /// </summary>
    private static void WriteRequiresInflection(XmlQueryRuntime runtime, XPathNavigator root, IList<XPathNavigator> pos) {
        XmlQueryOutput queryOutput;
        XmlQueryOutput output = runtime.Output;
        jg(runtime, root, pos);
        output.WriteString("\n");
        output.WriteString("\t");
        output.WriteString("requiresInflection : ");
        // The outer writer is saved before the fragment starts, because the fragment's writer is
        // returned in `queryOutput` and the sign must go to the real output.
        XmlQueryOutput outerOutput = output;
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out queryOutput);
        jh(runtime, root, pos);
        // Only a fragment whose text is exactly `Y` gives `+`; any other text, including an empty
        // one, gives `-`.
        outerOutput.WriteString(!string.Equals(runtime.EndRtfConstruction(out queryOutput).Value, "Y") ? "-" : "+");
    }
    
    /// <summary>
    /// For each space-terminated token `T` in `sList`, writes `&amp; ( ([nameT:T] -&gt; ~(...))`,
    /// where `ix` fills the negated part. The closing `)` of each group is written only after the
    /// recursive call on the remaining tokens returns, so every later group is nested inside the
    /// earlier one.
    /// </summary>
    private static void WriteNameConstraints(XmlQueryRuntime runtime, XPathNavigator root, string sList) {
        XmlQueryOutput output = runtime.Output;
        // `SubstringBefore` returns empty when there is no space, so a token counts only if a
        // space follows it. `"A B "` handles both `A` and `B`, while a final token with no
        // trailing space is skipped.
        string sFirst = XsltFunctions.SubstringBefore(sList, " ");
        string bRemainder = XsltFunctions.SubstringAfter(sList, " ");
        if (sFirst.Length > 0) {
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("& ( ");
            output.WriteString("(");
            output.WriteString("[");
            output.WriteString("name");
            output.WriteString(sFirst);
            output.WriteString(":");
            output.WriteString(sFirst);
            output.WriteString("]");
            output.WriteString(" -> ");
            output.WriteString("~");
            output.WriteString("(");
            ix(runtime, root, sFirst, "");
            output.WriteString(")");
            output.WriteString(")");
        }
        if (bRemainder.Length != 0) {
            WriteNameConstraints(runtime, root, bRemainder);
        }
        // This closes the group opened for `sFirst`, after all of the recursive output for the
        // remaining tokens.
        if (sFirst.Length > 0) {
            output.WriteString(")");
        }
    }
    
    /// <summary>
    /// Works like `WriteNameConstraints` but writes `[stemName:T]` groups, and only for tokens
    /// whose `jf` result contains `Y`. It returns right away when the first token is empty. The
    /// remainder is passed back in as a one-item string sequence together with the same
    /// `origPosID`.
    /// </summary>
    private static void WriteStemNameConstraints(XmlQueryRuntime runtime, XPathNavigator root, IList<XPathItem> sList, IList<XPathNavigator> origPosID) {
        XmlQueryOutput output = runtime.Output;
        string sFirst = XsltFunctions.SubstringBefore(XsltConvert.ToString(sList), " ");
        if (sFirst.Length <= 0) {
            return;
        }
        string str = XsltFunctions.SubstringAfter(XsltConvert.ToString(sList), " ");
        // `jf`'s output is captured into a fragment and tested for `Y`. The same fragment text is
        // tested again below to decide whether to close the group, so an opening is always matched
        // by a closing.
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
        jf(runtime, root, sFirst, origPosID);
        XPathNavigator x = runtime.EndRtfConstruction(out output);
        if (XsltFunctions.Contains(x.Value, "Y")) {
            output.WriteString("\n");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("\t");
            output.WriteString("& ( ");
            output.WriteString("(");
            output.WriteString("[");
            output.WriteString("stemName");
            output.WriteString(":");
            output.WriteString(sFirst);
            output.WriteString("]");
            output.WriteString(" -> ");
            output.WriteString("~");
            output.WriteString("(");
            ix(runtime, root, sFirst, "");
            output.WriteString(")");
            output.WriteString(")");
        }
        // The remaining tokens are wrapped as a single string item to match the parameter type,
        // and their groups are nested inside this one before it closes.
        if (str.Length != 0) {
            WriteStemNameConstraints(runtime, root, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue(str, 2, runtime)), origPosID);
        }
        if (XsltFunctions.Contains(x.Value, "Y")) {
            output.WriteString(")");
        }
    }
}
