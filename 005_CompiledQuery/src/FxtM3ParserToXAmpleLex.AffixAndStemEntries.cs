public static partial class FxtM3ParserToXAmpleLex {
    private static void WriteCompoundRulesForSlot(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq0 = null;
        System.Xml.XPath.XPathNavigator nav0 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq1 = null;
        System.Xml.Xsl.Runtime.ElementContentIterator iter0 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator navigator0 = null;
        System.Xml.Xsl.Runtime.ElementContentIterator iter1 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator navigator1 = null;
        System.Xml.XPath.XPathNavigator navigator2 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq2 = null;
        System.Xml.XPath.XPathNavigator navigator17 = null;
        System.Xml.XPath.XPathNavigator navigator18 = null;
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge4 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge5 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.ElementContentIterator iter7 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator navigator19 = null;
        System.Xml.XPath.XPathNavigator navigator20 = null;
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge6 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge7 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.ElementContentIterator iter8 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator navigator21 = null;
        System.Xml.XPath.XPathNavigator navigator22 = null;
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        // If there are no compound rules, nothing is written at all, not even the surrounding
        // bars. CompoundRules is called again later, so the early test and the later loop read the
        // same list.
        if ((CompoundRules(_rt).Count == 0)) {
            return;
        }
        // seq0 holds at most one node: the input's attribute, if it has one. When that attribute
        // is missing, seq0 stays empty, no template can match below, and the method returns at the
        // seq1 check.
        seq0 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq0);
        nav0 = SyncToNavigator(nav0, _input);
        if (nav0.MoveToAttribute(_rt.GetAtomizedName(30), _rt.GetAtomizedName(1))) {
            seq0.AddClone(nav0);
        }
        seq1 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq1);
        // A template is kept when two things hold. First, a child of either of two element kinds
        // must carry a reference attribute equal to the input's attribute value. Second, the
        // template's own flag attribute must be exactly "false".
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets0 = AllAffixTemplates(_rt);
        for (int _iterposition0 = 0; _iterposition0 < _rets0.Count; _iterposition0++) {
            System.Xml.XPath.XPathNavigator nav1 = _rets0[_iterposition0];
            // slotMatches ends both child scans at the first hit, so each template is added at
            // most once.
            bool slotMatches = false;
            iter0.Create(nav1, _rt.GetAtomizedName(9), _rt.GetAtomizedName(1));
            while (!slotMatches && iter0.MoveNext()) {
                navigator0 = SyncToNavigator(navigator0, iter0.Current);
                if (navigator0.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                    for (int _mergepos0 = 0; !slotMatches && _mergepos0 < seq0.Count; _mergepos0++) {
                        // string.Equals is an exact ordinal comparison, so "12" does not match "12
                        // " or "012".
                        slotMatches = string.Equals(navigator0.Value, seq0[_mergepos0].Value);
                    }
                }
            }
            // The second child-element kind is scanned only when the first kind gave no match.
            if (!slotMatches) {
                iter1.Create(nav1, _rt.GetAtomizedName(10), _rt.GetAtomizedName(1));
                while (!slotMatches && iter1.MoveNext()) {
                    navigator1 = SyncToNavigator(navigator1, iter1.Current);
                    if (navigator1.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                        for (int _mergepos1 = 0; !slotMatches && _mergepos1 < seq0.Count; _mergepos1++) {
                            slotMatches = string.Equals(navigator1.Value, seq0[_mergepos1].Value);
                        }
                    }
                }
            }
            if (!slotMatches) {
                continue;
            }
            navigator2 = SyncToNavigator(navigator2, nav1);
            // A template that lacks the flag attribute is excluded, the same as one whose flag is
            // not "false".
            if (navigator2.MoveToAttribute(_rt.GetAtomizedName(82), _rt.GetAtomizedName(1))) {
                if (string.Equals(navigator2.Value, "false")) {
                    // seq1 keeps the templates in the order AllAffixTemplates returned them.
                    seq1.AddClone(nav1);
                }
            }
        }
        // Compound rules exist but no template matched, so the method stops without writing
        // anything.
        if ((seq1.Count == 0)) {
            return;
        }
        // A temporary tree starts here. Until EndRtfConstruction, _output points into that tree
        // rather than the real output, so the bar-delimited text can be captured as a value.
        _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
        // The bars bracket the text that ob writes for every kept template. With two templates the
        // captured value is "|", then the text for each template, then "|".
        _output.WriteStringUnchecked("|");
        for (int _iterposition5 = 0; _iterposition5 < seq1.Count; _iterposition5++) {
            System.Xml.XPath.XPathNavigator templateNoLoc = seq1[_iterposition5];
            // seq2 is reused for each template. It holds the template's grandparent if there is
            // one, and is empty otherwise.
            seq2 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq2);
            navigator17 = SyncToNavigator(navigator17, templateNoLoc);
            if (navigator17.MoveToParent()) {
                navigator18 = SyncToNavigator(navigator18, navigator17);
                if (navigator18.MoveToParent()) {
                    seq2.AddClone(navigator18);
                }
            }
            ob(_rt, templateNoLoc, seq2);
        }
        _output.WriteStringUnchecked("|");
        // _tmpRet0 is built once and passed unchanged to every oa call for every compound rule
        // below. EndRtfConstruction also hands back the outer writer through _output.
        System.Xml.XPath.XPathNavigator _tmpRet0 = _rt.EndRtfConstruction(out _output);
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets1 = CompoundRules(_rt);
        for (int _iterposition6 = 0; _iterposition6 < _rets1.Count; _iterposition6++) {
            System.Xml.XPath.XPathNavigator compoundRuleNoLoc = _rets1[_iterposition6];
            // Each rule's first attempt is written into its own temporary tree, so its text can be
            // tested before anything reaches the real output.
            _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
            // Both merges are recreated for each rule, so lookups from one rule never carry into
            // the next.
            _tmpMerge4.Create(_rt);
            _tmpMerge5.Create(_rt);
            // References from the first child list of the rule are resolved through LookupMsa, and
            // the resulting nodes' attribute values are then resolved through LookupPartOfSpeech;
            // both merges keep document order and drop duplicates.
            iter7.Create(compoundRuleNoLoc, _rt.GetAtomizedName(83), _rt.GetAtomizedName(1));
            while (iter7.MoveNext()) {
                navigator19 = SyncToNavigator(navigator19, iter7.Current);
                // Children without the reference attribute add nothing to the merge.
                if (navigator19.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                    _tmpMerge5.AddSequence(LookupMsa(_rt, compoundRuleNoLoc, navigator19.Value));
                }
            }
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _mergesrc6 = _tmpMerge5.MergeSequences();
            for (int _mergepos6 = 0; _mergepos6 < _mergesrc6.Count; _mergepos6++) {
                navigator20 = SyncToNavigator(navigator20, _mergesrc6[_mergepos6]);
                // Only MSA nodes that have this attribute feed LookupPartOfSpeech. Others are
                // dropped silently.
                if (navigator20.MoveToAttribute(_rt.GetAtomizedName(7), _rt.GetAtomizedName(1))) {
                    _tmpMerge4.AddSequence(LookupPartOfSpeech(_rt, compoundRuleNoLoc, navigator20.Value));
                }
            }
            oa(_rt, compoundRuleNoLoc, _tmpMerge4.MergeSequences(), _tmpRet0);
            // After this call, _output is the real writer again. _tmpRet2 holds the text the first
            // attempt produced.
            System.Xml.XPath.XPathNavigator _tmpRet2 = _rt.EndRtfConstruction(out _output);
            // The test looks for "Y" anywhere in the text. When it is found, the first attempt's
            // text is copied to the output as is. Otherwise that text is discarded and the rule is
            // redone from its second child list.
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(_tmpRet2.Value, "Y")) {
                _output.WriteStringUnchecked(_tmpRet2.Value);
            }
            else {
                // The fallback repeats the MSA then part-of-speech resolution, but uses a
                // different child-element kind of the same rule.
                _tmpMerge6.Create(_rt);
                _tmpMerge7.Create(_rt);
                iter8.Create(compoundRuleNoLoc, _rt.GetAtomizedName(84), _rt.GetAtomizedName(1));
                while (iter8.MoveNext()) {
                    navigator21 = SyncToNavigator(navigator21, iter8.Current);
                    if (navigator21.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                        _tmpMerge7.AddSequence(LookupMsa(_rt, compoundRuleNoLoc, navigator21.Value));
                    }
                }
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _mergesrc7 = _tmpMerge7.MergeSequences();
                for (int _mergepos7 = 0; _mergepos7 < _mergesrc7.Count; _mergepos7++) {
                    navigator22 = SyncToNavigator(navigator22, _mergesrc7[_mergepos7]);
                    if (navigator22.MoveToAttribute(_rt.GetAtomizedName(7), _rt.GetAtomizedName(1))) {
                        _tmpMerge6.AddSequence(LookupPartOfSpeech(_rt, compoundRuleNoLoc, navigator22.Value));
                    }
                }
                // Unlike the first attempt, this call writes straight to the real output with no
                // test of what it produced.
                oa(_rt, compoundRuleNoLoc, _tmpMerge6.MergeSequences(), _tmpRet0);
            }
        }
    }

    /// <summary>
    /// Writes a derivational affix entry in a fixed order. The gloss and category lines come first,
    /// then a "\o" line, then a "\wc" class chosen from sTypes and bCircumfix. After that come the
    /// output of ni and nb, an optional "\fd" line, and finally ot.
    /// </summary>
    private static void WriteDerivAffixEntry(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input, System.Xml.XPath.XPathNavigator derivMsa, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> gloss, System.Xml.XPath.XPathNavigator sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> bCircumfix, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> lexEntry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> allos) {
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seq8 = null;
        System.Xml.XPath.XPathNavigator navigator0 = null;
        System.Xml.XPath.XPathNavigator navigator1 = null;
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        WriteGlossField(_rt, _input, gloss);
        WriteDerivAffixCategories(_rt, _input, derivMsa);
        _output.WriteString("\n\\o ");
        // These are substring tests on the whole sTypes value. For example, "infix" gives "\o -1"
        // and "suffix" gives "\o 1".
        if ((System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "prefix") || System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "infix"))) {
            _output.WriteString("-");
        }
        _output.WriteString("1");
        _output.WriteString("\n\\wc ");
        System.Xml.Xsl.Runtime.XsltLibrary _xsltLib = _rt.XsltFunctions;
        double equalsOperator = 0;
        seq8 = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seq8, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("Y", 2, _rt));
        // bCircumfix is compared with the atomic string "Y" under XPath comparison rules. An empty
        // bCircumfix gives false and takes the non-circumfix branch.
        if (_xsltLib.EqualityOperator(equalsOperator, bCircumfix, seq8)) {
            // Test order matters. "prefix" is checked before "suffix", so a value containing both
            // gets the prefix class. An infix is given the same class as a prefix.
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "prefix")) {
                _output.WriteString("derivCircumPfx");
            }
            else {
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "suffix")) {
                    _output.WriteString("derivCircumSfx");
                }
                else {
                    // A circumfix whose type matches none of the three tests, such as a clitic,
                    // leaves the "\wc" value empty.
                    if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "infix")) {
                        _output.WriteString("derivCircumPfx");
                    }
                }
            }
        }
        else {
            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "prefix")) {
                _output.WriteString("derivPfx");
            }
            else {
                if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "suffix")) {
                    _output.WriteString("derivSfx");
                }
                else {
                    if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "infix")) {
                        _output.WriteString("derivPfx");
                    }
                    else {
                        // Clitic classes are reached only for non-circumfix entries that are not
                        // prefix, suffix or infix. If nothing matches, "\wc " is followed by
                        // nothing.
                        if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "proclitic")) {
                            _output.WriteString("proclitic");
                        }
                        else {
                            if (System.Xml.Xsl.Runtime.XsltFunctions.Contains(sTypes.Value, "enclitic")) {
                                _output.WriteString("enclitic");
                            }
                        }
                    }
                }
            }
        }
        // ni and nb write after the class, using sTypes with the lexical entry and with the
        // allomorphs respectively.
        ni(_rt, sTypes, lexEntry);
        nb(_rt, sTypes, allos);
        navigator0 = SyncToNavigator(navigator0, derivMsa);
        // This is the same from-category attribute that WriteDerivAffixCategories reads. The line
        // is skipped when the attribute is missing or equals "0".
        if (navigator0.MoveToAttribute(_rt.GetAtomizedName(87), _rt.GetAtomizedName(1))) {
            if (!string.Equals(navigator0.Value, "0")) {
                _output.WriteString("\n\\fd ");
                _output.WriteString("FromPOS");
                // A second navigator re-reads the same attribute, which was already found above.
                // For example, a value of "57" writes "\fd FromPOS57".
                navigator1 = SyncToNavigator(navigator1, derivMsa);
                _output.WriteString((navigator1.MoveToAttribute(_rt.GetAtomizedName(87), _rt.GetAtomizedName(1)) ? navigator1.Value : ""));
            }
        }
        // ot runs last, so whatever it writes follows the optional "\fd" line.
        ot(_rt, allos, lexEntry, bCircumfix, sTypes, gloss, derivMsa);
    }
    /// <summary>
    /// Writes "\c from/to" for a derivational MSA. When bSuffixingOnly is "N", the value is always
    /// "W/W". Otherwise each side is "W" if its attribute is missing, or else "pos" followed by
    /// what mp writes for the looked-up parts of speech.
    /// </summary>
    private static void WriteDerivAffixCategories(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input, System.Xml.XPath.XPathNavigator derivMsa) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq15 = null;
        System.Xml.XPath.XPathNavigator navigator4 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq16 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq17 = null;
        System.Xml.XPath.XPathNavigator navigator5 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq18 = null;
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        _output.WriteString("\n\\c ");
        // This is an exact comparison, so only the value "N" selects the fixed "W/W" form.
        if (string.Equals(bSuffixingOnly(_rt).Value, "N")) {
            _output.WriteString("W/W");
        }
        else {
            // seq15 and seq16 each hold at most one attribute node: the from category and the to
            // category.
            seq15 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq15);
            navigator4 = SyncToNavigator(navigator4, derivMsa);
            if (navigator4.MoveToAttribute(_rt.GetAtomizedName(87), _rt.GetAtomizedName(1))) {
                seq15.AddClone(navigator4);
            }
            seq16 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq16);
            navigator5 = SyncToNavigator(navigator5, derivMsa);
            if (navigator5.MoveToAttribute(_rt.GetAtomizedName(88), _rt.GetAtomizedName(1))) {
                seq16.AddClone(navigator5);
            }
            string _tmpOutput0;
            // When the from attribute is missing, that side is "W". If both are missing, the line
            // reads "\c W/W", the same as the suffixing-only case. Unlike WriteDerivAffixEntry, a
            // value of "0" is not treated specially here.
            if ((seq15.Count == 0)) {
                _tmpOutput0 = "W";
            }
            else {
                // The temporary tree captures "pos" plus mp's output as a single string.
                // EndRtfConstruction then restores the outer writer before the WriteString call
                // further down.
                _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
                _output.WriteStringUnchecked("pos");
                seq17 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq17);
                for (int _iterposition7 = 0; _iterposition7 < seq15.Count; _iterposition7++) {
                    System.Xml.XPath.XPathNavigator catFromId = seq15[_iterposition7];
                    // Each lookup result is cloned into seq17 in the order it was returned,
                    // without merging or removing duplicates.
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets2 = LookupPartOfSpeech(_rt, _input, catFromId.Value);
                    for (int _iterposition8 = 0; _iterposition8 < _rets2.Count; _iterposition8++) {
                        seq17.AddClone(_rets2[_iterposition8]);
                    }
                }
                mp(_rt, _input, seq17);
                _tmpOutput0 = _rt.EndRtfConstruction(out _output).Value;
            }
            _output.WriteString(_tmpOutput0);
            // The slash separates the from side and the to side, and is written whichever way each
            // side was produced.
            _output.WriteString("/");
            string _tmpOutput1;
            // The to side follows the same rules as the from side: "W" when the attribute is
            // missing, or otherwise a captured "pos" string.
            if ((seq16.Count == 0)) {
                _tmpOutput1 = "W";
            }
            else {
                _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
                _output.WriteStringUnchecked("pos");
                seq18 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq18);
                for (int _iterposition9 = 0; _iterposition9 < seq16.Count; _iterposition9++) {
                    System.Xml.XPath.XPathNavigator catToId = seq16[_iterposition9];
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets3 = LookupPartOfSpeech(_rt, _input, catToId.Value);
                    for (int _iterposition10 = 0; _iterposition10 < _rets3.Count; _iterposition10++) {
                        seq18.AddClone(_rets3[_iterposition10]);
                    }
                }
                mp(_rt, _input, seq18);
                _tmpOutput1 = _rt.EndRtfConstruction(out _output).Value;
            }
            _output.WriteString(_tmpOutput1);
        }
    }
    /// <summary>
    /// Writes one inflectional affix entry: gloss, a "\\c" line from the category attribute, then
    /// an order marker whose value WriteInflAffixOrder fills in.
    /// </summary>
    private static void WriteInflAffixEntry(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input, System.Xml.XPath.XPathNavigator inflMsa, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> gloss, System.Xml.XPath.XPathNavigator sTypes, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> Slot, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> lexEntry, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> allos) {
        // seq25 stays empty when the MSA has no category attribute, and WriteInflAffixCategories
        // then writes "W/W".
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq25 = null;
        System.Xml.XPath.XPathNavigator navigator6 = null;
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        WriteGlossField(_rt, _input, gloss);
        seq25 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq25);
        navigator6 = SyncToNavigator(navigator6, inflMsa);
        if (navigator6.MoveToAttribute(_rt.GetAtomizedName(7), _rt.GetAtomizedName(1))) {
            seq25.AddClone(navigator6);
        }
        WriteInflAffixCategories(_rt, _input, seq25);
        _output.WriteString("\n\\o ");
        // WriteInflAffixOrder receives every remaining argument, so it writes everything that
        // follows the "\o " marker.
        WriteInflAffixOrder(_rt, _input, allos, lexEntry, Slot, sTypes, gloss, inflMsa);
    }
    /// <summary>
    /// Writes "\c X/X" for an inflectional MSA, with the same category text on both sides of the
    /// slash.
    /// </summary>
    private static void WriteInflAffixCategories(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> posid) {
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge8 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        _output.WriteString("\n\\c ");
        if (string.Equals(bSuffixingOnly(_rt).Value, "N")) {
            _output.WriteString("W/W");
        }
        else {
            // An empty posid gives the same "W/W" as the suffixing-only case.
            if ((posid.Count == 0)) {
                _output.WriteString("W/W");
            }
            else {
                _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
                _output.WriteStringUnchecked("pos");
                // The merge combines the lookups for every posid value in document order and
                // removes duplicates, so mp sees each part-of-speech node once.
                _tmpMerge8.Create(_rt);
                for (int _mergepos10 = 0; _mergepos10 < posid.Count; _mergepos10++) {
                    System.Xml.XPath.XPathNavigator posNoLoc = posid[_mergepos10];
                    _tmpMerge8.AddSequence(LookupPartOfSpeech(_rt, _input, posNoLoc.Value));
                }
                mp(_rt, _input, _tmpMerge8.MergeSequences());
                // The captured text is computed once and then written twice. For example, a
                // captured text T produces "\c T/T".
                System.Xml.XPath.XPathNavigator _tmpRet5 = _rt.EndRtfConstruction(out _output);
                _output.WriteString(_tmpRet5.Value);
                _output.WriteString("/");
                _output.WriteString(_tmpRet5.Value);
            }
        }
    }
    /// <summary>
    /// For each allomorph reference in allos, finds the allomorph nodes and keeps those whose flag
    /// attribute is "0" and whose morph-type name is one of six stem kinds. For each kept
    /// allomorph, it builds a sorted, de-duplicated stem-name list and passes it to nd, and then
    /// calls nr.
    /// </summary>
    private static void WriteStemAllomorphEntries(System.Xml.Xsl.Runtime.XmlQueryRuntime _rt, System.Xml.XPath.XPathNavigator _input, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> allos) {
        System.Xml.XPath.XPathNavigator navigator7 = null;
        System.Xml.XPath.XPathNavigator navigator8 = null;
        System.Xml.XPath.XPathNavigator navigator9 = null;
        System.Xml.XPath.XPathNavigator navigator10 = null;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seq27 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq28 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq29 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq30 = null;
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator _tmpAccu1 = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.DodSequenceMerge _tmpMerge9 = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.XPath.XPathNavigator navigator13 = null;
        System.Xml.XPath.XPathNavigator navigator14 = null;
        System.Xml.XPath.XPathNavigator navigator15 = null;
        System.Xml.XPath.XPathNavigator navigator16 = null;
        System.Xml.XPath.XPathNavigator navigator17 = null;
        System.Xml.XPath.XPathNavigator navigator18 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq31 = null;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seq32 = null;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq33 = null;
        System.Xml.Xsl.Runtime.XmlQueryOutput _output = _rt.Output;
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets4 = System.Xml.Xsl.Runtime.XsltConvert.EnsureNodeSet(allos);
        for (int _iterposition12 = 0; _iterposition12 < _rets4.Count; _iterposition12++) {
            System.Xml.XPath.XPathNavigator allos_NoLoc = _rets4[_iterposition12];
            navigator7 = SyncToNavigator(navigator7, allos_NoLoc);
            // References without the reference attribute are skipped and produce no entry.
            if (!navigator7.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                continue;
            }
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets5 = LookupAllomorph(_rt, allos_NoLoc, navigator7.Value);
            for (int _iterposition13 = 0; _iterposition13 < _rets5.Count; _iterposition13++) {
                System.Xml.XPath.XPathNavigator alloNode = _rets5[_iterposition13];
                navigator8 = SyncToNavigator(navigator8, alloNode);
                // An allomorph is skipped when the flag attribute is missing or is not exactly
                // "0".
                if (!navigator8.MoveToAttribute(_rt.GetAtomizedName(81), _rt.GetAtomizedName(1))) {
                    continue;
                }
                if (!string.Equals(navigator8.Value, "0")) {
                    continue;
                }
                string _tmpConstr0 = "";
                navigator9 = SyncToNavigator(navigator9, alloNode);
                if (navigator9.MoveToAttribute(_rt.GetAtomizedName(53), _rt.GetAtomizedName(1))) {
                    // Only the first morph-type node that has a name attribute supplies the name,
                    // because of the break below. _tmpConstr0 stays empty when there is no
                    // morph-type reference.
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _rets6 = LookupMorphType(_rt, alloNode, navigator9.Value);
                    for (int _iterposition14 = 0; _iterposition14 < _rets6.Count; _iterposition14++) {
                        navigator10 = SyncToNavigator(navigator10, _rets6[_iterposition14]);
                        if (navigator10.MoveToAttribute(_rt.GetAtomizedName(54), _rt.GetAtomizedName(1))) {
                            _tmpConstr0 = navigator10.Value;
                            break;
                        }
                    }
                }
                // The name is wrapped as a text tree so it can be compared below and passed on as
                // a node in seq31 and to nr.
                System.Xml.XPath.XPathNavigator thisAlloName = _rt.TextRtfConstruction(_tmpConstr0, @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
                // The allomorph is kept only when its morph-type name exactly equals one of sRoot,
                // sStem, sBoundRoot, sBoundStem, sParticle or sPhrase.
                if (!string.Equals(thisAlloName.Value, sRoot(_rt).Value)
                    && !string.Equals(thisAlloName.Value, sStem(_rt).Value)
                    && !string.Equals(thisAlloName.Value, sBoundRoot(_rt).Value)
                    && !string.Equals(thisAlloName.Value, sBoundStem(_rt).Value)
                    && !string.Equals(thisAlloName.Value, sParticle(_rt).Value)
                    && !string.Equals(thisAlloName.Value, sPhrase(_rt).Value)) {
                    continue;
                }
                // seq27 holds a single empty string item, which is passed to nd.
                seq27 = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seq27, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, _rt));
                // Two temporary trees are nested on purpose: the inner one collects the stem-name
                // list and the outer one collects what WriteDistinctListItems writes from it.
                _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
                _rt.StartRtfConstruction(@"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl", out _output);
                // The sequence, sort keys and merge are reset for each kept allomorph.
                seq30 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq30);
                _tmpAccu1.Create();
                _tmpMerge9.Create(_rt);
                // The stem-name list is drawn from every allomorph in allos, not only alloNode. It
                // therefore comes out the same for each kept allomorph of the entry, even though
                // it is rebuilt each time.
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _mergesrc8 = System.Xml.Xsl.Runtime.XsltConvert.EnsureNodeSet(allos);
                for (int _mergepos11 = 0; _mergepos11 < _mergesrc8.Count; _mergepos11++) {
                    navigator13 = SyncToNavigator(navigator13, _mergesrc8[_mergepos11]);
                    if (navigator13.MoveToAttribute(_rt.GetAtomizedName(39), _rt.GetAtomizedName(1))) {
                        // This lookup uses _input as its context, whereas the outer lookup uses
                        // allos_NoLoc.
                        _tmpMerge9.AddSequence(LookupAllomorph(_rt, _input, navigator13.Value));
                    }
                }
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> _mergesrc9 = _tmpMerge9.MergeSequences();
                for (int _mergepos12 = 0; _mergepos12 < _mergesrc9.Count; _mergepos12++) {
                    System.Xml.XPath.XPathNavigator docOrderMergeSeq6 = _mergesrc9[_mergepos12];
                    navigator14 = SyncToNavigator(navigator14, docOrderMergeSeq6);
                    // A node joins the stem-name list only when four things hold: its flag is "0",
                    // its morph-type reference differs from sDiscontiguousPhrase, and it has a
                    // stem-name attribute that is not "0".
                    if (navigator14.MoveToAttribute(_rt.GetAtomizedName(81), _rt.GetAtomizedName(1))) {
                        if (string.Equals(navigator14.Value, "0")) {
                            navigator15 = SyncToNavigator(navigator15, docOrderMergeSeq6);
                            if (navigator15.MoveToAttribute(_rt.GetAtomizedName(53), _rt.GetAtomizedName(1))) {
                                if (!string.Equals(navigator15.Value, sDiscontiguousPhrase(_rt).Value)) {
                                    navigator16 = SyncToNavigator(navigator16, docOrderMergeSeq6);
                                    if (navigator16.MoveToAttribute(_rt.GetAtomizedName(95), _rt.GetAtomizedName(1))) {
                                        if (!string.Equals(navigator16.Value, "0")) {
                                            seq30.AddClone(docOrderMergeSeq6);
                                            // One sort key is added and finished for each node
                                            // added to seq30. This keeps the key list aligned with
                                            // seq30 so that SortByKeys can reorder the nodes.
                                            System.Xml.Xsl.Runtime.XmlCollation _tmpCollation0 = _rt.GetCollation(0);
                                            navigator17 = SyncToNavigator(navigator17, docOrderMergeSeq6);
                                            _tmpAccu1.AddStringSortKey(_tmpCollation0, (navigator17.MoveToAttribute(_rt.GetAtomizedName(95), _rt.GetAtomizedName(1)) ? navigator17.Value : ""));
                                            _tmpAccu1.FinishSortKeys();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Nodes are ordered by their stem-name attribute under the runtime's collation.
                seq30.SortByKeys(_tmpAccu1.Keys);
                for (int _iterposition16 = 0; _iterposition16 < seq30.Count; _iterposition16++) {
                    System.Xml.XPath.XPathNavigator stemNameNode = seq30[_iterposition16];
                    // Each node writes "StemName", its attribute value and a semicolon. For
                    // example, sorted values A and B produce "StemNameA;StemNameB;".
                    _output.WriteStringUnchecked("StemName");
                    navigator18 = SyncToNavigator(navigator18, stemNameNode);
                    _output.WriteStringUnchecked((navigator18.MoveToAttribute(_rt.GetAtomizedName(95), _rt.GetAtomizedName(1)) ? navigator18.Value : ""));
                    _output.WriteStringUnchecked(";");
                }
                // Ending the inner tree makes _output point to the outer temporary tree, so
                // WriteDistinctListItems writes into that tree.
                seq29 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq29, _rt.EndRtfConstruction(out _output));
                WriteDistinctListItems(_rt, seq29);
                // Ending the outer tree restores the real output writer. seq28 holds the
                // de-duplicated list that is passed to nd.
                seq28 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq28, _rt.EndRtfConstruction(out _output));
                seq31 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq31, thisAlloName);
                seq32 = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seq32, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 2, _rt));
                // nd receives the allomorph node, the flag "N", the empty string item, the
                // stem-name list, the morph-type name and a second empty string item.
                nd(_rt, alloNode, "N", seq27, seq28, seq31, seq32);
                seq33 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq33, allos_NoLoc);
                // nr runs after nd for each kept allomorph. It receives the original reference
                // node and the morph-type name.
                nr(_rt, allos_NoLoc, seq33, thisAlloName);
            }
        }
    }
}
