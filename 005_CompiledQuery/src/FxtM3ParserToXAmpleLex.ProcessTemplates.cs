public static partial class FxtM3ParserToXAmpleLex
{
    // Named templates

    private static void ProcessTemplateAffixMsaTemplate(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator thisNav) {
        // Writes one lexicon record for a node, but only when at least one of the slots linked to
        // the node's id has a flag attribute equal to "false". The fields are written in a fixed
        // order: \lx, glosses, \c, \wc, \a, \eType, an optional \fd, \mcc, then the irregular-form
        // fields. Every move to an attribute or parent is made on a local navigator returned by
        // SyncToNavigator, never on thisNav itself, so each later step can still start from
        // thisNav.
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence slots = default;
        System.Xml.XPath.XPathNavigator idNav = default;
        System.Xml.XPath.XPathNavigator slotNav = default;
        System.Xml.XPath.XPathNavigator lexParentNav = default;
        System.Xml.XPath.XPathNavigator lexValueNav = default;
        System.Xml.XPath.XPathNavigator morphNameIdNav = default;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence morphNameSeq = default;
        System.Xml.XPath.XPathNavigator wordClassNav = default;
        System.Xml.XPath.XPathNavigator formParentNav = default;
        System.Xml.XPath.XPathNavigator formValueNav = default;
        System.Xml.XPath.XPathNavigator prefixIdNav = default;
        System.Xml.XPath.XPathNavigator msfsCheckNav = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckChildIter = default;
        System.Xml.XPath.XPathNavigator msfsParentNav = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsChildIter = default;
        System.Xml.XPath.XPathNavigator msfsValueNav = default;
        System.Xml.XPath.XPathNavigator mccParentNav = default;
        System.Xml.XPath.XPathNavigator mccValueNav = default;

        // The slots sequence starts empty on every call. It is filled only when the node carries
        // the id attribute, so a node without that attribute ends up with no slots and returns
        // below without writing anything.
        slots = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(slots);
        idNav = SyncToNavigator(idNav, thisNav);
        if (idNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> found = LookupSlotsById(runtime, thisNav, idNav.Value);
            for (int i = 0; i < found.Count; i++) {
                // Clones are added because slotNav and the other navigators are moved later, and
                // the stored slot positions must not move with them.
                slots.AddClone(found[i]);
            }
        }

        // The scan stops at the first slot whose flag is exactly "false". A slot that lacks the
        // attribute, or has any other value such as "False", does not count. For example, slots
        // flagged "true" and then "false" set hasSlot on the second one.
        bool hasSlot = false;
        for (int i = 0; i < slots.Count; i++) {
            slotNav = SyncToNavigator(slotNav, slots[i]);
            if (slotNav.MoveToAttribute(runtime.GetAtomizedName(68), runtime.GetAtomizedName(1)) && string.Equals(slotNav.Value, "false")) {
                hasSlot = true;
                break;
            }
        }
        // Returning before any write means a node with no qualifying slot adds no text, not even
        // the \lx marker.
        if (!hasSlot) {
            return;
        }

        // The \lx value comes from an attribute on the parent element, not on this node. If there
        // is no parent or no attribute, "\lx " is followed by nothing.
        output.WriteString("\n\n\\lx ");
        string lexValue = "";
        lexParentNav = SyncToNavigator(lexParentNav, thisNav);
        if (lexParentNav.MoveToParent()) {
            lexValueNav = SyncToNavigator(lexValueNav, lexParentNav);
            if (lexValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                lexValue = lexValueNav.Value;
            }
        }
        output.WriteString(lexValue);

        // The output is redirected into a temporary fragment until EndRtfConstruction hands back
        // the main writer. The fragment holds the constant text followed by the node's id, so an
        // id of "123" gives "IrregInflFormInSlot123", and a missing id gives the constant alone.
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out output);
        output.WriteStringUnchecked("IrregInflFormInSlot");
        morphNameIdNav = SyncToNavigator(morphNameIdNav, thisNav);
        output.WriteStringUnchecked(!morphNameIdNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1)) ? "" : morphNameIdNav.Value);
        // morphName is kept as a raw fragment because it is needed twice. It goes to the gloss
        // fields wrapped in a one-node sequence, and later goes unwrapped to
        // ProcessTemplateIrregularFormFields.
        System.Xml.XPath.XPathNavigator morphName = runtime.EndRtfConstruction(out output);
        morphNameSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(morphNameSeq, morphName);
        ProcessTemplateTracingGlossesFields(runtime, thisNav, morphNameSeq);

        // \c always holds W/W. \wc repeats the same id attribute used for the morph name, and is
        // empty when that attribute is missing.
        output.WriteString("\n\\c W/W\n\\wc ");
        wordClassNav = SyncToNavigator(wordClassNav, thisNav);
        output.WriteString(!wordClassNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1)) ? "" : wordClassNav.Value);

        // The \a field wraps the parent's attribute in braces after a literal 0. It reads the same
        // parent attribute as \lx, so a missing parent gives "\a 0 {}".
        output.WriteString("\n\\a 0 {");
        string formValue = "";
        formParentNav = SyncToNavigator(formParentNav, thisNav);
        if (formParentNav.MoveToParent()) {
            formValueNav = SyncToNavigator(formValueNav, formParentNav);
            if (formValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                formValue = formValueNav.Value;
            }
        }
        output.WriteString(formValue);

        output.WriteString("}\n\\eType ");
        // isPrefix defaults to "N" and becomes "Y" only when the node has an id and
        // LookupPrefixSlotsById returns at least one node for it.
        string isPrefix = "N";
        prefixIdNav = SyncToNavigator(prefixIdNav, thisNav);
        if (prefixIdNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> prefixSlots = LookupPrefixSlotsById(runtime, thisNav, prefixIdNav.Value);
            if (prefixSlots.Count > 0) {
                isPrefix = "Y";
            }
        }
        // The flag is turned into a text fragment so it can be passed as a node to
        // ProcessTemplateIrregularFormFields. Only an exact "Y" yields "prefix"; a missing id or
        // an empty lookup yields "suffix".
        System.Xml.XPath.XPathNavigator prefixFlag = runtime.TextRtfConstruction(isPrefix, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
        output.WriteString(!string.Equals(prefixFlag.Value, "Y") ? "suffix" : "prefix");

        // This first pass only tests for existence. It succeeds as soon as any child of the parent
        // with the first element name has a child with the second name, and the value is read in a
        // separate pass below.
        bool hasMsfs = false;
        msfsCheckNav = SyncToNavigator(msfsCheckNav, thisNav);
        if (msfsCheckNav.MoveToParent()) {
            msfsCheckIter.Create(msfsCheckNav, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
            while (!hasMsfs && msfsCheckIter.MoveNext()) {
                msfsCheckChildIter.Create(msfsCheckIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                hasMsfs = msfsCheckChildIter.MoveNext();
            }
        }
        // The \fd line appears only when such a grandchild exists. "MSFS" and the value are
        // written with no space between them, so a value "abc" gives "\fd MSFSabc". If no
        // grandchild has the attribute, just "\fd MSFS" is written.
        if (hasMsfs) {
            output.WriteString("\n\\fd ");
            output.WriteString("MSFS");
            string msfsValue = "";
            msfsParentNav = SyncToNavigator(msfsParentNav, thisNav);
            if (msfsParentNav.MoveToParent()) {
                bool foundValue = false;
                msfsIter.Create(msfsParentNav, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
                // The inner break only leaves the grandchild loop, and foundValue is what stops
                // the outer loop. The result is the first attribute value in document order across
                // all the children.
                while (!foundValue && msfsIter.MoveNext()) {
                    msfsChildIter.Create(msfsIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                    while (msfsChildIter.MoveNext()) {
                        msfsValueNav = SyncToNavigator(msfsValueNav, msfsChildIter.Current);
                        if (msfsValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                            msfsValue = msfsValueNav.Value;
                            foundValue = true;
                            break;
                        }
                    }
                }
            }
            output.WriteString(msfsValue);
        }

        // \mcc is always written and again uses the parent's attribute, the same one read for \lx
        // and \a.
        output.WriteString("\n\\mcc ");
        string mccValue = "";
        mccParentNav = SyncToNavigator(mccParentNav, thisNav);
        if (mccParentNav.MoveToParent()) {
            mccValueNav = SyncToNavigator(mccValueNav, mccParentNav);
            if (mccValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                mccValue = mccValueNav.Value;
            }
        }
        output.WriteString(mccValue);
        // The trailing fields receive the prefix flag, the morph name and the slot list built
        // above, so they see the same data that decided this record.
        ProcessTemplateIrregularFormFields(runtime, thisNav, prefixFlag, morphName, slots);
    }

    /// <summary>
    /// Writes the \a allomorph field for thisNav and then hands the remaining fields to
    /// ProcessTemplateAllomorphFields. For the two allomorph element names the form text is cleaned
    /// and rewritten. For any other element the element's own name is written instead.
    /// </summary>
    private static void ProcessTemplateStemAllomorph(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator thisNav, string bAffix, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> sStemNamesUsed, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> sGuid, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> sAllosNotConditionedByFeatures) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.Xsl.Runtime.ElementContentIterator formIter = default;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence reduplicationSeq = default;
        System.Xml.XPath.XPathNavigator valueNav = default;

        output.WriteString("\n\\a ");
        string prefix = thisNav.Prefix;
        string localName = thisNav.LocalName;
        // The qualified name includes any namespace prefix. An element written as
        // "x:MoStemAllomorph" therefore fails both comparisons and takes the else branch, which
        // writes that prefixed name.
        string qualifiedName = prefix.Length != 0 ? string.Concat(prefix, ":", localName) : localName;
        if (string.Equals(qualifiedName, "MoStemAllomorph") || string.Equals(qualifiedName, "MoAffixAllomorph")) {
            formIter.Create(thisNav, runtime.GetAtomizedName(80), runtime.GetAtomizedName(1));
            // The form is the space-normalized text of the first child with the given name, or
            // empty if there is none. For example, "  ab  cd " becomes "ab cd".
            string form = System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(!formIter.MoveNext() ? "" : formIter.Current.Value);
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out output);
            // Only the first "[...]" is replaced, because the text is split at its first
            // occurrence: "ab[...]cd" becomes "ab<...>cd". In this branch spaces are kept. In the
            // other branch every space becomes a dot, so "ab cd" becomes "ab.cd".
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(form, "[...]")) {
                output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.SubstringBefore(form, "[...]"));
                output.WriteStringUnchecked("<...>");
                output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.SubstringAfter(form, "[...]"));
            }
            else {
                output.WriteStringUnchecked(System.Xml.Xsl.Runtime.XsltFunctions.Translate(form, " ", "."));
            }
            System.Xml.XPath.XPathNavigator formRtf = runtime.EndRtfConstruction(out output);
            // The four spellings are compared against the whole cleaned form, and any of them is
            // written as a single "0". A form that only contains one of them, such as "a^0", falls
            // through to the later checks.
            if (string.Equals(formRtf.Value, "^0") || string.Equals(formRtf.Value, "&0") || string.Equals(formRtf.Value, "*0") || string.Equals(formRtf.Value, "∅")) {
                output.WriteString("0");
            }
            else if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(formRtf.Value, "[")) {
                reduplicationSeq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(reduplicationSeq, runtime.TextRtfConstruction(formRtf.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl"));
                ProcessTemplateReduplicationForm(runtime, thisNav, reduplicationSeq);
            }
            else {
                output.WriteString(formRtf.Value);
            }
        }
        else {
            output.WriteString(qualifiedName);
        }

        // The braces hold thisNav's own attribute, and are empty when it is missing.
        output.WriteString(" {");
        valueNav = SyncToNavigator(valueNav, thisNav);
        output.WriteString(!valueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) ? "" : valueNav.Value);
        output.WriteString("}");
        // The arguments are passed in a different order from this method's parameters: the
        // feature-conditioning list comes first and bAffix last. Keep this mapping when editing
        // either signature.
        ProcessTemplateAllomorphFields(runtime, thisNav, sAllosNotConditionedByFeatures, sGuid, sStemNamesUsed, sTypes, bAffix);
    }

    /// <summary>
    /// Writes one \mcc line built only from the first item's value, repeated three times. An empty
    /// list gives blanks. For example, "X" produces "\mcc X +/ _ ... X +/ X ... _" followed by a
    /// newline, so unlike the other fields this one ends with a line break.
    /// </summary>
    private static void ProcessTemplateTracingReplacementFields(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> morphname) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        string firstMorphName = morphname.Count > 0 ? morphname[0].Value : "";
        output.WriteString("\n\\mcc ");
        output.WriteString(firstMorphName);
        output.WriteString(" +/ _ ... ");
        output.WriteString(firstMorphName);
        output.WriteString(" +/ ");
        output.WriteString(firstMorphName);
        output.WriteString(" ... _\n");
    }

    /// <summary>
    /// Writes a clitic record whose \wc, \eType, \o and \mp fields come from the clitic type
    /// string. It finishes by passing every input on to ProcessTemplateAllosNotConditnByFeatsRepl.
    /// </summary>
    private static void ProcessTemplatePhoneticProclNoProcessingOnLxField(
                    System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, 
                    System.Xml.XPath.XPathNavigator thisNav, 
                    System.Xml.XPath.XPathNavigator sTypes,
                    System.Xml.XPath.XPathNavigator sCliticType, 
                    System.Xml.XPath.XPathNavigator sCliticTypeGuid,
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> gloss, 
                    System.Xml.XPath.XPathNavigator stemMsa, 
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> lexEntry, 
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> allos) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.XPath.XPathNavigator lexNav = default;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence entries = default;
        System.Xml.XPath.XPathNavigator alloIdNav = default;
        System.Xml.XPath.XPathNavigator entryFlagNav = default;
        System.Xml.XPath.XPathNavigator morphTypeIdNav = default;
        System.Xml.XPath.XPathNavigator morphTypeGuidNav = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence typesSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence stemNamesSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence guidSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence allosSeq = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckChildIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsChildIter = default;
        System.Xml.XPath.XPathNavigator msfsValueNav = default;

        // \lx is written only when sTypes has a longer string value than sCliticType. For example,
        // a 17-character types string against "Proclitic" (9 characters) writes it, while equal
        // lengths skip it, and the glosses then follow with no new \lx.
        if (sTypes.Value.Length > sCliticType.Value.Length) {
            output.WriteString("\n\n\\lx ");
            lexNav = SyncToNavigator(lexNav, thisNav);
            output.WriteString(!lexNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) ? "" : lexNav.Value);
        }

        ProcessTemplateTracingGlossesFields(runtime, thisNav, gloss);
        output.WriteString("\n\\c W/W\n\\wc ");
        // Only an exact "Proclitic" yields proclitic and prefix. Any other value, including an
        // empty one, yields enclitic and suffix.
        output.WriteString(!string.Equals(sCliticType.Value, "Proclitic") ? "enclitic" : "proclitic");
        output.WriteString("\n\\eType ");
        output.WriteString(!string.Equals(sCliticType.Value, "Proclitic") ? "suffix" : "prefix");
        // The order value is -32000 for a proclitic and 32000 for everything else.
        output.WriteString("\n\\o ");
        if (string.Equals(sCliticType.Value, "Proclitic")) {
            output.WriteString("-");
        }
        output.WriteString("32000");

        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> alloNodes = System.Xml.Xsl.Runtime.XsltConvert.EnsureNodeSet(allos);
        for (int i = 0; i < alloNodes.Count; i++) {
            System.Xml.XPath.XPathNavigator allo = alloNodes[i];
            // entries is reset for every allomorph so that entries found for an earlier allomorph
            // are not processed again.
            entries = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(entries);
            alloIdNav = SyncToNavigator(alloIdNav, allo);
            if (alloIdNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> found = LookupEntriesById(runtime, allo, alloIdNav.Value);
                for (int j = 0; j < found.Count; j++) {
                    entries.AddClone(found[j]);
                }
            }
            for (int j = 0; j < entries.Count; j++) {
                System.Xml.XPath.XPathNavigator entry = entries[j];
                entryFlagNav = SyncToNavigator(entryFlagNav, entry);
                // An entry is skipped unless its flag attribute exists and is exactly "0".
                if (!entryFlagNav.MoveToAttribute(runtime.GetAtomizedName(81), runtime.GetAtomizedName(1)) || !string.Equals(entryFlagNav.Value, "0")) {
                    continue;
                }
                // The morph type guid is taken from the first looked-up morph type that carries
                // the guid attribute. It stays empty when the entry has no reference or no match
                // has the attribute.
                string morphTypeGuid = "";
                morphTypeIdNav = SyncToNavigator(morphTypeIdNav, entry);
                if (morphTypeIdNav.MoveToAttribute(runtime.GetAtomizedName(53), runtime.GetAtomizedName(1))) {
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> morphTypes = LookupMorphTypesById(runtime, entry, morphTypeIdNav.Value);
                    for (int k = 0; k < morphTypes.Count; k++) {
                        morphTypeGuidNav = SyncToNavigator(morphTypeGuidNav, morphTypes[k]);
                        if (morphTypeGuidNav.MoveToAttribute(runtime.GetAtomizedName(54), runtime.GetAtomizedName(1))) {
                            morphTypeGuid = morphTypeGuidNav.Value;
                            break;
                        }
                    }
                }
                // The guid is wrapped as a text fragment so it can be compared here and passed as
                // a node to ProcessTemplateAllomorphExtraFields.
                System.Xml.XPath.XPathNavigator morphType = runtime.TextRtfConstruction(morphTypeGuid, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
                if (string.Equals(morphType.Value, sCliticTypeGuid.Value)) {
                    // Each of the four list parameters receives a one-item sequence holding an
                    // empty string value, and the affix flag is fixed to "N". The allomorph field
                    // for a clitic therefore runs without type, stem-name, guid or conditioning
                    // data.
                    typesSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(typesSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    stemNamesSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(stemNamesSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    guidSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(guidSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    allosSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(allosSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    // The matched entry, not the allomorph, becomes thisNav for the \a field. The
                    // extra fields instead get the allomorph, the whole entries list and the morph
                    // type fragment.
                    ProcessTemplateStemAllomorph(runtime, entry, "N", typesSeq, stemNamesSeq, guidSeq, allosSeq);
                    ProcessTemplateAllomorphExtraFields(runtime, allo, entries, morphType);
                }
            }
        }

        // \mp holds the raw clitic type value, unlike \wc and \eType, which map it to fixed words.
        output.WriteString("\n\\mp ");
        output.WriteString(sCliticType.Value);

        // The same two-pass feature lookup used for affix records, except that it reads the
        // children of stemMsa directly rather than the parent of thisNav.
        bool hasMsfs = false;
        msfsCheckIter.Create(stemMsa, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
        while (!hasMsfs && msfsCheckIter.MoveNext()) {
            msfsCheckChildIter.Create(msfsCheckIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
            hasMsfs = msfsCheckChildIter.MoveNext();
        }
        // The first pass only proves a grandchild exists. The second pass takes the attribute from
        // the first grandchild that has one, so "MSFS" may be written with an empty value.
        if (hasMsfs) {
            output.WriteString("\n\\fd ");
            output.WriteString("MSFS");
            string msfsValue = "";
            bool foundValue = false;
            msfsIter.Create(stemMsa, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
            while (!foundValue && msfsIter.MoveNext()) {
                msfsChildIter.Create(msfsIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                while (msfsChildIter.MoveNext()) {
                    msfsValueNav = SyncToNavigator(msfsValueNav, msfsChildIter.Current);
                    if (msfsValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        msfsValue = msfsValueNav.Value;
                        foundValue = true;
                        break;
                    }
                }
            }
            output.WriteString(msfsValue);
        }

        // Every input, including the unchanged allomorph list, goes on to the remaining fields
        // after this record's own fields are written.
        ProcessTemplateAllosNotConditnByFeatsRepl(runtime, allos, lexEntry, stemMsa, gloss, sCliticTypeGuid, sCliticType, sTypes);
    }

    /// <summary>
    /// Writes a clitic record with fixed \c and \wc values. Whether \lx appears is decided by the
    /// caller's flag rather than by string lengths. There are no \eType, \o or \mp fields, a
    /// CliticPOS feature is added, and nothing further is delegated at the end.
    /// </summary>
    private static void ProcessTemplatePhoneticProclNoProcessingOnLxField(
                    System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, 
                    System.Xml.XPath.XPathNavigator thisNav, 
                    System.Xml.XPath.XPathNavigator sTypes, 
                    System.Xml.XPath.XPathNavigator sCliticTypeGuid, 
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> gloss, 
                    System.Xml.XPath.XPathNavigator stemMsa, 
                    string bOutputLxField, 
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> lexEntry, 
                    System.Collections.Generic.IList<System.Xml.XPath.XPathItem> allos) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        System.Xml.XPath.XPathNavigator lexNav = default;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence entries = default;
        System.Xml.XPath.XPathNavigator alloIdNav = default;
        System.Xml.XPath.XPathNavigator entryFlagNav = default;
        System.Xml.XPath.XPathNavigator morphTypeIdNav = default;
        System.Xml.XPath.XPathNavigator morphTypeGuidNav = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence typesSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence stemNamesSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence guidSeq = default;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence allosSeq = default;
        System.Xml.XPath.XPathNavigator posNav = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsCheckChildIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsIter = default;
        System.Xml.Xsl.Runtime.ElementContentIterator msfsChildIter = default;
        System.Xml.XPath.XPathNavigator msfsValueNav = default;

        // \lx is written only for an exact "Y". Any other value, including "y" or empty, leaves it
        // out.
        if (string.Equals(bOutputLxField, "Y")) {
            output.WriteString("\n\n\\lx ");
            lexNav = SyncToNavigator(lexNav, thisNav);
            output.WriteString(!lexNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) ? "" : lexNav.Value);
        }

        ProcessTemplateTracingGlossesFields(runtime, thisNav, gloss);
        // Both values are constant, so every record from this method has the same category and
        // word class whatever the clitic type.
        output.WriteString("\n\\c Prt\n\\wc clitic");

        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> alloNodes = System.Xml.Xsl.Runtime.XsltConvert.EnsureNodeSet(allos);
        for (int i = 0; i < alloNodes.Count; i++) {
            System.Xml.XPath.XPathNavigator allo = alloNodes[i];
            // entries is reset for each allomorph, and only entries whose flag is "0" and whose
            // morph type guid equals sCliticTypeGuid produce an allomorph field. This is the same
            // filtering as in the other method of this name.
            entries = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(entries);
            alloIdNav = SyncToNavigator(alloIdNav, allo);
            if (alloIdNav.MoveToAttribute(runtime.GetAtomizedName(39), runtime.GetAtomizedName(1))) {
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> found = LookupEntriesById(runtime, allo, alloIdNav.Value);
                for (int j = 0; j < found.Count; j++) {
                    entries.AddClone(found[j]);
                }
            }
            for (int j = 0; j < entries.Count; j++) {
                System.Xml.XPath.XPathNavigator entry = entries[j];
                entryFlagNav = SyncToNavigator(entryFlagNav, entry);
                if (!entryFlagNav.MoveToAttribute(runtime.GetAtomizedName(81), runtime.GetAtomizedName(1)) || !string.Equals(entryFlagNav.Value, "0")) {
                    continue;
                }
                string morphTypeGuid = "";
                morphTypeIdNav = SyncToNavigator(morphTypeIdNav, entry);
                if (morphTypeIdNav.MoveToAttribute(runtime.GetAtomizedName(53), runtime.GetAtomizedName(1))) {
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> morphTypes = LookupMorphTypesById(runtime, entry, morphTypeIdNav.Value);
                    for (int k = 0; k < morphTypes.Count; k++) {
                        morphTypeGuidNav = SyncToNavigator(morphTypeGuidNav, morphTypes[k]);
                        if (morphTypeGuidNav.MoveToAttribute(runtime.GetAtomizedName(54), runtime.GetAtomizedName(1))) {
                            morphTypeGuid = morphTypeGuidNav.Value;
                            break;
                        }
                    }
                }
                System.Xml.XPath.XPathNavigator morphType = runtime.TextRtfConstruction(morphTypeGuid, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
                if (string.Equals(morphType.Value, sCliticTypeGuid.Value)) {
                    typesSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(typesSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    stemNamesSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(stemNamesSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    guidSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(guidSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    allosSeq = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(allosSeq, (System.Xml.XPath.XPathItem)System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
                    ProcessTemplateStemAllomorph(runtime, entry, "N", typesSeq, stemNamesSeq, guidSeq, allosSeq);
                    ProcessTemplateAllomorphExtraFields(runtime, allo, entries, morphType);
                }
            }
        }

        // \fd CliticPOS is always written, with stemMsa's attribute appended with no space, so a
        // value "v" gives "\fd CliticPOSv". A missing attribute leaves just "CliticPOS".
        output.WriteString("\n\\fd ");
        output.WriteString("CliticPOS");
        posNav = SyncToNavigator(posNav, stemMsa);
        output.WriteString(!posNav.MoveToAttribute(runtime.GetAtomizedName(7), runtime.GetAtomizedName(1)) ? "" : posNav.Value);

        // The two-pass feature lookup on stemMsa's children is the same as in the other method of
        // this name. It can add a second \fd line after the CliticPOS line.
        bool hasMsfs = false;
        msfsCheckIter.Create(stemMsa, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
        while (!hasMsfs && msfsCheckIter.MoveNext()) {
            msfsCheckChildIter.Create(msfsCheckIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
            hasMsfs = msfsCheckChildIter.MoveNext();
        }
        if (hasMsfs) {
            output.WriteString("\n\\fd ");
            output.WriteString("MSFS");
            string msfsValue = "";
            bool foundValue = false;
            msfsIter.Create(stemMsa, runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
            while (!foundValue && msfsIter.MoveNext()) {
                msfsChildIter.Create(msfsIter.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
                while (msfsChildIter.MoveNext()) {
                    msfsValueNav = SyncToNavigator(msfsValueNav, msfsChildIter.Current);
                    if (msfsValueNav.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        msfsValue = msfsValueNav.Value;
                        foundValue = true;
                        break;
                    }
                }
            }
            // The record ends here, with no call for further fields after the feature value.
            output.WriteString(msfsValue);
        }
    }
}
