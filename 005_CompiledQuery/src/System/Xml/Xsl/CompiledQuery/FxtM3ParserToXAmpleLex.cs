/*
 * Writes plain-text lexicon fields and constraint fragments to the XSLT runtime output. It reads
 * attributes and child elements of entry and MSA navigators, which it looks up by atomized-name
 * index rather than by literal name. StartRtfConstruction temporarily redirects xmlquery.Output
 * into a result tree fragment, so text can be built, tested or reused as a string; each Start must
 * be matched by an EndRtfConstruction, which hands the outer writer back through its out
 * parameter. Inflectional affixes run as a chain: WriteInflAffixOrder, then
 * WriteInflAffixWordClassAndFields, then WriteInflAffixRemainingFields, so the fields appear in
 * the output in that call order.
 */
namespace System.Xml.Xsl.CompiledQuery {
    public static partial class FxtM3ParserToXAmpleLex {
        
        /// <summary>
        /// When attribute 99 of the entry is missing or empty, writes " / " and optional left and
        /// right contexts around " _", then returns. Otherwise it builds a value string, negated if
        /// requested, and writes " ", then whatever nw writes for that value, then " | ", the value
        /// itself and a newline with two tabs.
        /// </summary>
        private static void nz(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Xml.XPath.XPathNavigator var_negate) {
            System.Xml.XPath.XPathNavigator formNav = null;
            System.Xml.XPath.XPathNavigator leftNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence leftSeq = null;
            System.Xml.XPath.XPathNavigator leftAttrNav = null;
            System.Xml.XPath.XPathNavigator rightNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence rightSeq = null;
            System.Xml.XPath.XPathNavigator rightAttrNav = null;
            System.Xml.XPath.XPathNavigator valueNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence valueSeq = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            formNav = SyncToNavigator(formNav, var_entry);
            // Because of the negation, the early-return branch covers both a missing attribute and
            // one whose value is the empty string.
            if (!(formNav.MoveToAttribute(xmlquery.GetAtomizedName(99), xmlquery.GetAtomizedName(1)) && !string.Equals(formNav.Value, ""))) {
                xmlqueryout.WriteString(" / ");
                leftNav = SyncToNavigator(leftNav, var_entry);
                // An attribute value of "0" counts as absent, so nc is not called and only the " /
                // " and " _" markers appear for that side.
                if (leftNav.MoveToAttribute(xmlquery.GetAtomizedName(101), xmlquery.GetAtomizedName(1)) && !string.Equals(leftNav.Value, "0")) {
                    // The sequence holds a clone of the attribute node itself, so nc receives the
                    // attribute rather than its string; CreateOrReuse empties the sequence object
                    // and reuses it.
                    leftSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(leftSeq);
                    leftAttrNav = SyncToNavigator(leftAttrNav, var_entry);
                    if (leftAttrNav.MoveToAttribute(xmlquery.GetAtomizedName(101), xmlquery.GetAtomizedName(1))) {
                        leftSeq.AddClone(leftAttrNav);
                    }
                    nc(xmlquery, var_entry, leftSeq);
                }
                xmlqueryout.WriteString(" _");
                // The same rule applies to attribute 102, whose context is written after the " _"
                // marker.
                rightNav = SyncToNavigator(rightNav, var_entry);
                if (rightNav.MoveToAttribute(xmlquery.GetAtomizedName(102), xmlquery.GetAtomizedName(1)) && !string.Equals(rightNav.Value, "0")) {
                    rightSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(rightSeq);
                    rightAttrNav = SyncToNavigator(rightAttrNav, var_entry);
                    if (rightAttrNav.MoveToAttribute(xmlquery.GetAtomizedName(102), xmlquery.GetAtomizedName(1))) {
                        rightSeq.AddClone(rightAttrNav);
                    }
                    nc(xmlquery, var_entry, rightSeq);
                }
                return;
            }
            // The value is built in a captured fragment so it can be read back as one string and
            // used twice below. Example: var_negate "Y" and attribute 99 "  ab  cd " give "~ab
            // cd".
            xmlquery.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                    "l", out xmlqueryout);
            if (string.Equals(var_negate.Value, "Y")) {
                xmlqueryout.WriteStringUnchecked("~");
            }
            valueNav = SyncToNavigator(valueNav, var_entry);
            xmlqueryout.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(valueNav.MoveToAttribute(xmlquery.GetAtomizedName(99), xmlquery.GetAtomizedName(1)) ? valueNav.Value : ""));
            // EndRtfConstruction restores xmlqueryout to the writer that was current before the
            // capture, so the following " " goes to the real output.
            System.Xml.XPath.XPathNavigator var_value = xmlquery.EndRtfConstruction(out xmlqueryout);
            xmlqueryout.WriteString(" ");
            // outerOutput keeps the real writer, because the next StartRtfConstruction replaces
            // xmlqueryout with the capture writer.
            System.Xml.Xsl.Runtime.XmlQueryOutput outerOutput = xmlqueryout;
            xmlquery.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                    "l", out xmlqueryout);
            // nw receives the value as a one-item sequence holding a text fragment, not the
            // navigator var_value.
            valueSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(valueSeq, xmlquery.TextRtfConstruction(var_value.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                        "l"));
            nw(xmlquery, var_entry, valueSeq);
            // The argument is evaluated first. EndRtfConstruction closes the capture around nw's
            // output and restores xmlqueryout, and only then is the captured text written to
            // outerOutput, which is that same restored writer.
            outerOutput.WriteString(xmlquery.EndRtfConstruction(out xmlqueryout).Value);
            // These writes go to the restored outer writer, so in the example above the line ends
            // with " | ~ab cd " followed by a newline and two tabs.
            xmlqueryout.WriteString(" | ");
            xmlqueryout.WriteString(var_value.Value);
            xmlqueryout.WriteString(" \n\t\t");
        }
        
        /// <summary>
        /// Writes a "\g" field: the string value of var_glossList when that list is true under
        /// XPath boolean rules, otherwise a gloss taken from the entry's children.
        /// </summary>
        private static void WriteGlossField(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_glossList) {
            System.Xml.Xsl.Runtime.ElementContentIterator senseIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.XPath.XPathNavigator glossNav = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            xmlqueryout.WriteString("\n\\g ");
            // The two tests are complementary, so exactly one branch runs on each call.
            if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(var_glossList)) {
                xmlqueryout.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(var_glossList));
            }
            if (!System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(var_glossList)) {
                string glossValue = "";
                // Scans element children named 60 and takes attribute 39 from the first one that
                // has it; children without it are skipped. If none has it, the field stays empty
                // after "\g ".
                senseIterator.Create(var_entry, xmlquery.GetAtomizedName(60), xmlquery.GetAtomizedName(1));
                while (senseIterator.MoveNext()) {
                    glossNav = SyncToNavigator(glossNav, senseIterator.Current);
                    if (glossNav.MoveToAttribute(xmlquery.GetAtomizedName(39), xmlquery.GetAtomizedName(1))) {
                        glossValue = glossNav.Value;
                        break;
                    }
                }
                xmlqueryout.WriteString(glossValue);
            }
        }
        
        /// <summary>
        /// Walks a tree of inflection classes depth-first. For each class whose name is not already
        /// listed in var_sInflectonClassesOfOtherFormsInEntry, it writes an InflClass and a
        /// ToInflClass constraint and then recurses into that class's subclasses.
        /// </summary>
        private static void WriteInflClassConstraints(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_Class, System.Xml.XPath.XPathNavigator var_sInflectonClassesOfOtherFormsInEntry) {
            System.Xml.XPath.XPathNavigator nameNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence classSeq = null;
            System.Xml.XPath.XPathNavigator classAttrNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence toClassSeq = null;
            System.Xml.XPath.XPathNavigator toClassAttrNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence subclassSeq = null;
            System.Xml.Xsl.Runtime.ElementContentIterator subclassesIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator subclassIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            for (int classIndex = 0; classIndex < var_Class.Count; classIndex++) {
                System.Xml.XPath.XPathNavigator var_inflClass = var_Class[classIndex];
                // The exclusion list is re-read on every iteration, but it is the same navigator
                // throughout, including across recursive calls, which pass it on unchanged.
                string otherClasses = var_sInflectonClassesOfOtherFormsInEntry.Value;
                // The name is wrapped as "|name|" so the Contains test matches whole delimited
                // entries. With otherClasses "|ab|", class "a" builds "|a|" and is not excluded,
                // while class "ab" is.
                xmlquery.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                        "l", out xmlqueryout);
                xmlqueryout.WriteStringUnchecked("|");
                nameNav = SyncToNavigator(nameNav, var_inflClass);
                xmlqueryout.WriteStringUnchecked(nameNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1)) ? nameNav.Value : "");
                xmlqueryout.WriteStringUnchecked("|");
                // The EndRtfConstruction inside this test also restores xmlqueryout, so the
                // constraint writers below write to the real output. An excluded class is skipped
                // together with its whole subtree.
                if (!System.Xml.Xsl.Runtime.XsltFunctions.Contains(otherClasses, xmlquery.EndRtfConstruction(out xmlqueryout).Value)) {
                    classSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(classSeq);
                    classAttrNav = SyncToNavigator(classAttrNav, var_inflClass);
                    if (classAttrNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                        classSeq.AddClone(classAttrNav);
                    }
                    // The same attribute-30 value is passed twice, once with each preface. When the
                    // attribute is missing the sequence is empty and WriteCoOccurrenceConstraint
                    // writes "{InflClass}" with nothing inside.
                    WriteCoOccurrenceConstraint(xmlquery, var_sTypes, "InflClass", classSeq, "");
                    toClassSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(toClassSeq);
                    toClassAttrNav = SyncToNavigator(toClassAttrNav, var_inflClass);
                    if (toClassAttrNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                        toClassSeq.AddClone(toClassAttrNav);
                    }
                    WriteCoOccurrenceConstraint(xmlquery, var_sTypes, "ToInflClass", toClassSeq, "");
                    // Subclasses are the children named 36 of every child named 103, gathered in
                    // document order into one sequence.
                    subclassSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(subclassSeq);
                    subclassesIterator.Create(var_inflClass, xmlquery.GetAtomizedName(103), xmlquery.GetAtomizedName(1));
                    while (subclassesIterator.MoveNext()) {
                        subclassIterator.Create(subclassesIterator.Current, xmlquery.GetAtomizedName(36), xmlquery.GetAtomizedName(1));
                        while (subclassIterator.MoveNext()) {
                            subclassSeq.AddClone(subclassIterator.Current);
                        }
                    }
                    // Recursion stops when a class has no such grandchildren, because the next
                    // call's loop then runs zero times. Each call has its own local sequences and
                    // iterators, so the recursion leaves the caller's state untouched.
                    WriteInflClassConstraints(xmlquery, var_sTypes, subclassSeq, var_sInflectonClassesOfOtherFormsInEntry);
                }
            }
        }
        
        /// <summary>
        /// Writes " MSEnvFS" and a feature id when any environment of the entry carries feature
        /// content; otherwise it writes the string value of var_sAllosNotConditionedByFeatures
        /// instead.
        /// </summary>
        private static void WriteMsEnvFs(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_sAllosNotConditionedByFeatures) {
            System.Xml.Xsl.Runtime.ElementContentIterator envIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator featureIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.DescendantIterator descendantIterator = default (System.Xml.Xsl.Runtime.DescendantIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator idEnvIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator idFeatureIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.XPath.XPathNavigator idNav = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            bool hasFeatures = false;
            // First pass: for each child named 85, checks its children named 70 for any descendant
            // matching name filter 40. The false argument leaves the child itself out of that
            // test.
            envIterator.Create(var_entry, xmlquery.GetAtomizedName(85), xmlquery.GetAtomizedName(1));
            while (!hasFeatures && envIterator.MoveNext()) {
                featureIterator.Create(envIterator.Current, xmlquery.GetAtomizedName(70), xmlquery.GetAtomizedName(1));
                while (featureIterator.MoveNext()) {
                    descendantIterator.Create(featureIterator.Current, xmlquery.GetNameFilter(40), false);
                    if (descendantIterator.MoveNext()) {
                        hasFeatures = true;
                        // This break only leaves the inner loop; the outer loop's condition on
                        // hasFeatures then ends the scan.
                        break;
                    }
                }
            }
            if (!hasFeatures) {
                xmlqueryout.WriteString(System.Xml.Xsl.Runtime.XsltConvert.ToString(var_sAllosNotConditionedByFeatures));
                return;
            }
            xmlqueryout.WriteString(" MSEnvFS");
            string featureId = "";
            bool found = false;
            // Second pass: takes attribute 30 from the first child named 70, under any child named
            // 85, that has it. This need not be the element whose descendants set hasFeatures. If
            // none has the attribute, " MSEnvFS" is written with nothing after it.
            idEnvIterator.Create(var_entry, xmlquery.GetAtomizedName(85), xmlquery.GetAtomizedName(1));
            while (!found && idEnvIterator.MoveNext()) {
                idFeatureIterator.Create(idEnvIterator.Current, xmlquery.GetAtomizedName(70), xmlquery.GetAtomizedName(1));
                while (idFeatureIterator.MoveNext()) {
                    idNav = SyncToNavigator(idNav, idFeatureIterator.Current);
                    if (idNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                        featureId = idNav.Value;
                        found = true;
                        break;
                    }
                }
            }
            xmlqueryout.WriteString(featureId);
        }
        
        /// <summary>
        /// Writes " MSEnvPos" immediately followed by attribute 104 of the entry, with no
        /// separator, and writes nothing when the attribute is missing. For example, the value "p3"
        /// gives " MSEnvPosp3".
        /// </summary>
        private static void WriteMsEnvPos(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry) {
            System.Xml.XPath.XPathNavigator posNav = null;
            System.Xml.XPath.XPathNavigator posValueNav = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            posNav = SyncToNavigator(posNav, var_entry);
            if (posNav.MoveToAttribute(xmlquery.GetAtomizedName(104), xmlquery.GetAtomizedName(1))) {
                xmlqueryout.WriteString(" MSEnvPos");
                posValueNav = SyncToNavigator(posValueNav, var_entry);
                xmlqueryout.WriteString(posValueNav.MoveToAttribute(xmlquery.GetAtomizedName(104), xmlquery.GetAtomizedName(1)) ? posValueNav.Value : "");
            }
        }
        
        /// <summary>
        /// Writes " +/ " and a braced constraint made of the preface, the first value and the
        /// postscript, placed after or before the "_" marker depending on whether var_sTypes
        /// contains "suffix". Example: types "suffix", preface "InflClass" and value "c1" give " +/
        /// {InflClassc1} ... _", while any other type gives " +/ _ ... {InflClassc1}".
        /// </summary>
        private static void WriteCoOccurrenceConstraint(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_sTypes, System.String var_sPreface, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_sValue, System.String var_sPostscript) {
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            xmlqueryout.WriteString(" +/ ");
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(System.Xml.Xsl.Runtime.XsltConvert.ToString(var_sTypes), "suffix")) {
                xmlqueryout.WriteString("{");
                xmlqueryout.WriteString(var_sPreface);
                // Only the first node of var_sValue is used; an empty sequence leaves the braces
                // holding just the preface and postscript.
                xmlqueryout.WriteString(var_sValue.Count == 0 ? "" : var_sValue[0].Value);
                xmlqueryout.WriteString(var_sPostscript);
                xmlqueryout.WriteString("}");
                xmlqueryout.WriteString(" ... _");
            }
            else {
                xmlqueryout.WriteString("_ ... ");
                xmlqueryout.WriteString("{");
                xmlqueryout.WriteString(var_sPreface);
                xmlqueryout.WriteString(var_sValue.Count == 0 ? "" : var_sValue[0].Value);
                xmlqueryout.WriteString(var_sPostscript);
                xmlqueryout.WriteString("}");
            }
        }
        
        /// <summary>
        /// Writes the string value and one space, so the next value written to the output is
        /// separated from it.
        /// </summary>
        private static void WriteValueAndSpace(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_sValue) {
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            xmlqueryout.WriteString(var_sValue.Value);
            xmlqueryout.WriteString(" ");
        }
        
        /// <summary>
        /// Fixed order range for affixes without slots. Types containing neither "prefix" nor
        /// "infix" (for example "suffix" or "interfix") get "1 31999"; all others get "-31999 -1".
        /// </summary>
        private static void WriteDefaultOrderRange(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_sTypes) {
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            xmlqueryout.WriteString(!System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "prefix") && !System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "infix") ? "1 31999" : "-31999 -1");
        }
        
        /// <summary>
        /// Writes, with no separators, each item of a ';'-terminated list whose text does not
        /// appear again later in the list, so the last occurrence of a repeated item is the one
        /// kept. Example: for "a;b;a;" it skips the first "a" because the tail "b;a;" contains
        /// "a;", then writes "b" and the final "a", giving "ba".
        /// </summary>
        private static void WriteDistinctListItems(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_sList) {
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            System.String normalizedList = System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(System.Xml.Xsl.Runtime.XsltConvert.ToString(var_sList));
            // head is the text before the first ';' and tail is everything after it. With no ';'
            // both are empty, so text after the last ';' is never written.
            System.String head = System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(normalizedList, ";");
            System.String tail = System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(normalizedList, ";");
            if (!System.Xml.Xsl.Runtime.XsltFunctions.Contains(tail, head + ";")) {
                xmlqueryout.WriteString(System.Xml.Xsl.Runtime.XsltFunctions.Translate(head, ";", ""));
            }
            System.Xml.Xsl.Runtime.XmlQueryItemSequence var_sTail = default (System.Xml.Xsl.Runtime.XmlQueryItemSequence);
            // Recursion ends when nothing follows the last ';'. Each level removes one item, so
            // the depth equals the number of items.
            if (tail.Length != 0) {
                // The tail is wrapped as a one-item atomic sequence so it can be passed back in as
                // var_sList.
                var_sTail = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(var_sTail, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue(tail, 2, xmlquery));
                WriteDistinctListItems(xmlquery, var_sTail);
            }
        }
        
        /// <summary>
        /// Writes the order range of an inflectional affix, with one min/max pair per slot, then
        /// calls WriteInflAffixWordClassAndFields whether or not there are slots.
        /// </summary>
        private static void WriteInflAffixOrder(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_allos, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_lexEntry, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_Slot, System.Xml.XPath.XPathNavigator var_sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_gloss, System.Xml.XPath.XPathNavigator var_inflMsa) {
            System.Xml.Xsl.Runtime.ElementContentIterator minMsaIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator minIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator maxMsaIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator maxIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            // Affixes that have no slots get the fixed range from WriteDefaultOrderRange instead of
            // computed bounds.
            if (var_Slot.Count == 0) {
                WriteDefaultOrderRange(xmlquery, var_sTypes);
            }
            else {
                // Captures "-" for prefix and infix types, or an empty string otherwise. This sign
                // is prepended as text to every computed bound, so those affixes get negative
                // orders.
                xmlquery.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                        "l", out xmlqueryout);
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "prefix") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "infix")) {
                    xmlqueryout.WriteStringUnchecked("-");
                }
                // Ending the capture here restores xmlqueryout before the slot loop starts.
                System.Xml.XPath.XPathNavigator var_sMinMax = xmlquery.EndRtfConstruction(out xmlqueryout);
                for (int slotIndex = 0; slotIndex < var_Slot.Count; slotIndex++) {
                    System.Xml.XPath.XPathNavigator var_slot = var_Slot[slotIndex];
                    // The slot's compound-rule output is captured rather than written. Below, only
                    // one thing is checked in it: whether it contains "Y", which makes the slot
                    // optional.
                    xmlquery.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                            "l", out xmlqueryout);
                    WriteCompoundRulesForSlot(xmlquery, var_slot);
                    System.Xml.XPath.XPathNavigator var_sOptional = xmlquery.EndRtfConstruction(out xmlqueryout);
                    string minFeaturesText = "";
                    // Takes the text of the first child named 106 found under any child named 105
                    // of the slot, or "" if there is none. The maximum below uses the same search
                    // with name 107.
                    minMsaIterator.Create(var_slot, xmlquery.GetAtomizedName(105), xmlquery.GetAtomizedName(1));
                    while (minMsaIterator.MoveNext()) {
                        minIterator.Create(minMsaIterator.Current, xmlquery.GetAtomizedName(106), xmlquery.GetAtomizedName(1));
                        if (minIterator.MoveNext()) {
                            minFeaturesText = minIterator.Current.Value;
                            break;
                        }
                    }
                    // XPath substring from position 3 drops the first two characters; for example,
                    // "xx4" becomes "4".
                    string var_minimumFeatures = System.Xml.Xsl.Runtime.XsltFunctions.Substring(minFeaturesText, 3d);
                    string maxFeaturesText = "";
                    maxMsaIterator.Create(var_slot, xmlquery.GetAtomizedName(105), xmlquery.GetAtomizedName(1));
                    while (maxMsaIterator.MoveNext()) {
                        maxIterator.Create(maxMsaIterator.Current, xmlquery.GetAtomizedName(107), xmlquery.GetAtomizedName(1));
                        if (maxIterator.MoveNext()) {
                            maxFeaturesText = maxIterator.Current.Value;
                            break;
                        }
                    }
                    string var_maximumFeatures = System.Xml.Xsl.Runtime.XsltFunctions.Substring(maxFeaturesText, 3d);
                    // Each bound is the feature number plus one, with the sign prepended as text
                    // before the result is converted back to a number. Example for a prefix with
                    // minimum "2": 2 + 1 = 3, and "-" + "3" gives -3.
                    System.Double var_min = System.Xml.Xsl.Runtime.XsltConvert.ToDouble(var_sMinMax.Value + System.Xml.Xsl.Runtime.XsltConvert.ToString(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(var_minimumFeatures) + 1.0));
                    System.Double var_max = System.Xml.Xsl.Runtime.XsltConvert.ToDouble(var_sMinMax.Value + System.Xml.Xsl.Runtime.XsltConvert.ToString(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(var_maximumFeatures) + 1.0));
                    bool isOptional = System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sOptional.Value, "Y");
                    bool minIsZero = string.Equals(var_minimumFeatures, "0");
                    bool maxIsZero = string.Equals(var_maximumFeatures, "0");
                    string minValue;
                    string maxValue;
                    // An optional slot, or one whose two numbers are both "0", gets "0" and "0".
                    // If only one number is "0", the other bound is used for both values.
                    if (isOptional || (minIsZero && maxIsZero)) {
                        minValue = "0";
                        maxValue = "0";
                    }
                    else if (minIsZero) {
                        minValue = System.Xml.Xsl.Runtime.XsltConvert.ToString(var_max);
                        maxValue = System.Xml.Xsl.Runtime.XsltConvert.ToString(var_max);
                    }
                    else if (maxIsZero) {
                        minValue = System.Xml.Xsl.Runtime.XsltConvert.ToString(var_min);
                        maxValue = System.Xml.Xsl.Runtime.XsltConvert.ToString(var_min);
                    }
                    else {
                        // Puts the smaller bound in minValue and the larger in maxValue. Example
                        // for a prefix with minimum "2" and maximum "5": var_min is -3 and var_max
                        // is -6, so minValue is "-6" and maxValue is "-3". A suffix with the same
                        // numbers gives "3" and "6".
                        minValue = !(var_min > var_max) ? System.Xml.Xsl.Runtime.XsltConvert.ToString(var_min) : System.Xml.Xsl.Runtime.XsltConvert.ToString(var_max);
                        maxValue = !(var_max > var_min) ? System.Xml.Xsl.Runtime.XsltConvert.ToString(var_min) : System.Xml.Xsl.Runtime.XsltConvert.ToString(var_max);
                    }
                    // var_sMin is kept as a fragment because oq receives it as well as the max
                    // value.
                    System.Xml.XPath.XPathNavigator var_sMin = xmlquery.TextRtfConstruction(minValue, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                            "l");
                    WriteValueAndSpace(xmlquery, xmlquery.TextRtfConstruction(var_sMin.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                            "l"));
                    // The min value has already been written by WriteValueAndSpace with its
                    // trailing space. oq receives the max and all the slot state, so it can finish
                    // this slot's output.
                    oq(xmlquery, xmlquery.TextRtfConstruction(maxValue, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xs" +
                            "l"), var_sMin, var_max, var_min, var_maximumFeatures, var_minimumFeatures, var_sOptional, var_sMinMax, var_inflMsa, var_gloss, var_sTypes, var_Slot, var_lexEntry, var_allos);
                }
            }
            // Runs after the slot loop, so all order ranges come before the "\wc" field.
            WriteInflAffixWordClassAndFields(xmlquery, var_entry, var_inflMsa, var_gloss, var_sTypes, var_Slot, var_lexEntry, var_allos);
        }
        
        /// <summary>
        /// Writes the "\wc" field and, for affixes with slots, one "\mcc" irregular-form constraint
        /// per stem. It then writes an "\fd InflectionFS" field when the MSA has inflection
        /// features, and finally calls WriteInflAffixRemainingFields.
        /// </summary>
        private static void WriteInflAffixWordClassAndFields(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Xml.XPath.XPathNavigator var_inflMsa, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_gloss, System.Xml.XPath.XPathNavigator var_sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_Slot, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_lexEntry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_allos) {
            System.Xml.XPath.XPathNavigator fromPosNav = null;
            System.Xml.XPath.XPathNavigator fromPosValueNav = null;
            System.Xml.XPath.XPathNavigator slotNameNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence stemSeq = null;
            System.Xml.XPath.XPathNavigator slotIdNav = null;
            System.Xml.XPath.XPathNavigator msaIdNav = null;
            System.Xml.XPath.XPathNavigator stemParentNav = null;
            System.Xml.XPath.XPathNavigator stemParentIdNav = null;
            System.Xml.Xsl.Runtime.ElementContentIterator fsCheckIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator fsCheckChildIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator fsIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator fsChildIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.XPath.XPathNavigator fsIdNav = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            xmlqueryout.WriteString("\n\\wc ");
            // Without slots the word class comes from the affix types. Each keyword test is
            // independent, so a types string that matches several keywords writes several of them.
            if (var_Slot.Count == 0) {
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "prefix")) {
                    xmlqueryout.WriteString(" prefix");
                }
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "suffix")) {
                    xmlqueryout.WriteString(" suffix");
                }
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "infix")) {
                    xmlqueryout.WriteString(" prefix");
                }
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(var_sTypes.Value, "interfix")) {
                    xmlqueryout.WriteString(" interfix");
                }
                // FromPOS is written only when attribute 7 of the MSA exists and is not "0".
                fromPosNav = SyncToNavigator(fromPosNav, var_inflMsa);
                if (fromPosNav.MoveToAttribute(xmlquery.GetAtomizedName(7), xmlquery.GetAtomizedName(1)) && !string.Equals(fromPosNav.Value, "0")) {
                    xmlqueryout.WriteString("\n\\fd ");
                    xmlqueryout.WriteString("FromPOS");
                    fromPosValueNav = SyncToNavigator(fromPosValueNav, var_inflMsa);
                    xmlqueryout.WriteString(fromPosValueNav.MoveToAttribute(xmlquery.GetAtomizedName(7), xmlquery.GetAtomizedName(1)) ? fromPosValueNav.Value : "");
                }
            }
            else {
                // With slots, each slot's attribute-30 value is written in turn directly after the
                // "\wc " marker.
                for (int slotIndex = 0; slotIndex < var_Slot.Count; slotIndex++) {
                    System.Xml.XPath.XPathNavigator var_s = var_Slot[slotIndex];
                    slotNameNav = SyncToNavigator(slotNameNav, var_s);
                    xmlqueryout.WriteString(slotNameNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1)) ? slotNameNav.Value : "");
                    // The sequence is reused for each slot, so each slot sees only its own stems.
                    // A slot without attribute 30 has no stems and writes no \mcc lines.
                    stemSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(stemSeq);
                    slotIdNav = SyncToNavigator(slotIdNav, var_s);
                    if (slotIdNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_stems = ma(xmlquery, var_s, slotIdNav.Value);
                        for (int stemIndex = 0; stemIndex < var_stems.Count; stemIndex++) {
                            stemSeq.AddClone(var_stems[stemIndex]);
                        }
                    }
                    int stemCount = ((System.Collections.Generic.ICollection<System.Xml.XPath.XPathNavigator>)stemSeq).Count;
                    for (int stemIndex = 0; stemIndex < stemCount; stemIndex++) {
                        System.Xml.XPath.XPathNavigator var_inflectionStem = ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)stemSeq)[stemIndex];
                        // Example: MSA id "m1" and a stem whose parent has attribute 30 "e7" give
                        // "\mcc m1 +/ {IrregInflForme7} ... ~_" on a new line. If the stem has no
                        // parent, or the parent lacks the attribute, the braces hold only
                        // "IrregInflForm".
                        xmlqueryout.WriteString("\n\\mcc ");
                        msaIdNav = SyncToNavigator(msaIdNav, var_inflMsa);
                        xmlqueryout.WriteString(msaIdNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1)) ? msaIdNav.Value : "");
                        xmlqueryout.WriteString(" +/ {");
                        xmlqueryout.WriteString("IrregInflForm");
                        stemParentNav = SyncToNavigator(stemParentNav, var_inflectionStem);
                        string parentId = "";
                        if (stemParentNav.MoveToParent()) {
                            stemParentIdNav = SyncToNavigator(stemParentIdNav, stemParentNav);
                            if (stemParentIdNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                                parentId = stemParentIdNav.Value;
                            }
                        }
                        xmlqueryout.WriteString(parentId);
                        xmlqueryout.WriteString("} ... ~_");
                    }
                }
            }
            // Uses the same two-pass pattern as WriteMsEnvFs. It first decides whether any child
            // named 69 of the MSA has a child named 70, then takes attribute 30 from the first
            // such child that carries it.
            bool hasInflectionFeatures = false;
            fsCheckIterator.Create(var_inflMsa, xmlquery.GetAtomizedName(69), xmlquery.GetAtomizedName(1));
            while (fsCheckIterator.MoveNext()) {
                fsCheckChildIterator.Create(fsCheckIterator.Current, xmlquery.GetAtomizedName(70), xmlquery.GetAtomizedName(1));
                if (fsCheckChildIterator.MoveNext()) {
                    hasInflectionFeatures = true;
                    break;
                }
            }
            if (hasInflectionFeatures) {
                xmlqueryout.WriteString("\n\\fd ");
                xmlqueryout.WriteString("InflectionFS");
                string featureId = "";
                bool found = false;
                fsIterator.Create(var_inflMsa, xmlquery.GetAtomizedName(69), xmlquery.GetAtomizedName(1));
                while (!found && fsIterator.MoveNext()) {
                    fsChildIterator.Create(fsIterator.Current, xmlquery.GetAtomizedName(70), xmlquery.GetAtomizedName(1));
                    while (fsChildIterator.MoveNext()) {
                        fsIdNav = SyncToNavigator(fsIdNav, fsChildIterator.Current);
                        if (fsIdNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                            featureId = fsIdNav.Value;
                            found = true;
                            break;
                        }
                    }
                }
                xmlqueryout.WriteString(featureId);
            }
            WriteInflAffixRemainingFields(xmlquery, var_entry, var_allos, var_lexEntry, var_Slot, var_sTypes, var_gloss, var_inflMsa);
        }
        
        /// <summary>
        /// Passes the remaining inflectional-affix data to ny, ni, nb and nn, in that order,
        /// building for each call the node sequences it takes as arguments.
        /// </summary>
        private static void WriteInflAffixRemainingFields(System.Xml.Xsl.Runtime.XmlQueryRuntime xmlquery, System.Xml.XPath.XPathNavigator var_entry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_allos, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_lexEntry, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> var_Slot, System.Xml.XPath.XPathNavigator var_sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> var_gloss, System.Xml.XPath.XPathNavigator var_inflMsa) {
            System.Xml.Xsl.Runtime.ElementContentIterator listIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence msaIdSeq = null;
            System.Xml.XPath.XPathNavigator msaIdNav = null;
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence featureSeq = null;
            System.Xml.Xsl.Runtime.ElementContentIterator fsIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.ElementContentIterator fsChildIterator = default (System.Xml.Xsl.Runtime.ElementContentIterator);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence fromPosSeq = null;
            System.Xml.XPath.XPathNavigator fromPosNav = null;
            System.Xml.Xsl.Runtime.XmlQueryOutput xmlqueryout = xmlquery.Output;
            // ny is called once per child named 108 of the MSA. Each call gets a freshly reused
            // sequence holding the MSA's attribute 30, or an empty sequence when that attribute is
            // missing.
            listIterator.Create(var_inflMsa, xmlquery.GetAtomizedName(108), xmlquery.GetAtomizedName(1));
            while (listIterator.MoveNext()) {
                System.Xml.XPath.XPathNavigator var_listNode = listIterator.Current;
                msaIdSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(msaIdSeq);
                msaIdNav = SyncToNavigator(msaIdNav, var_inflMsa);
                if (msaIdNav.MoveToAttribute(xmlquery.GetAtomizedName(30), xmlquery.GetAtomizedName(1))) {
                    msaIdSeq.AddClone(msaIdNav);
                }
                ny(xmlquery, var_listNode, var_sTypes, msaIdSeq);
            }
            ni(xmlquery, var_sTypes, var_lexEntry);
            nb(xmlquery, var_sTypes, var_allos);
            // Unlike the InflectionFS field, which takes a single id, this collects every child
            // named 70 of every child named 69 of the MSA, in document order.
            featureSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(featureSeq);
            fsIterator.Create(var_inflMsa, xmlquery.GetAtomizedName(69), xmlquery.GetAtomizedName(1));
            while (fsIterator.MoveNext()) {
                fsChildIterator.Create(fsIterator.Current, xmlquery.GetAtomizedName(70), xmlquery.GetAtomizedName(1));
                while (fsChildIterator.MoveNext()) {
                    featureSeq.AddClone(fsChildIterator.Current);
                }
            }
            fromPosSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(fromPosSeq);
            fromPosNav = SyncToNavigator(fromPosNav, var_inflMsa);
            // Unlike the check in WriteInflAffixWordClassAndFields, an attribute-7 value of "0" is
            // still passed on to nn here.
            if (fromPosNav.MoveToAttribute(xmlquery.GetAtomizedName(7), xmlquery.GetAtomizedName(1))) {
                fromPosSeq.AddClone(fromPosNav);
            }
            nn(xmlquery, var_entry, featureSeq, fromPosSeq);
        }
    }
}
