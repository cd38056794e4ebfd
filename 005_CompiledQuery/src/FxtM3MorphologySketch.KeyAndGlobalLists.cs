/*
 * Resolves named lookups and a set of cached node lists for the morphology query. `key` compares a
 * qualified name against a fixed chain of names. It calls the matching lookup with the runtime,
 * context node and string argument, then writes every returned node to the runtime's output. It
 * reports the undefined-key error when no name matches. Each list method walks element children
 * down from the root of the default data source. It stores its result in a numbered global slot of
 * the runtime, so later calls skip the walk. `POSes` reads the list built by `PartsOfSpeech` and
 * so triggers that walk first if it has not run yet.
 */
#pragma warning disable 1591
using System;
using System.CodeDom.Compiler;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Collections.Generic;
using System.Xml.XPath;
public static partial class FxtM3MorphologySketch {
    
    
    /// <summary>
    /// Works as a dispatcher: `index` picks the lookup, `p` and `input` are passed through to it
    /// unchanged, and `name` is used only in the error raised when `index` matches nothing. Results
    /// are streamed into `runtime.Output` rather than returned, so the caller sees them as written
    /// items. Every branch has the same shape: call the lookup, convert its navigator list to an
    /// item list, then write each item in list order.
    /// </summary>
    private static void key(XmlQueryRuntime runtime, string name, System.Xml.XmlQualifiedName index, string p, System.Xml.XPath.XPathNavigator input) {
        // All branches write to this one output, so items appear in the order the chosen lookup
        // returned them.
        XmlQueryOutput seq = runtime.Output;
        // `XmlQualifiedName.Equals` compares both local name and namespace, and every name in the
        // chain has an empty namespace. An index such as `{urn:x}StemNamesID` therefore matches no
        // branch and falls through to the undefined-key error. The branch tests run in order and
        // stop at the first match, so each call costs at most one lookup plus up to twenty-four
        // comparisons.
        if(index.Equals(new XmlQualifiedName("StemNamesID", ""))) {
            // The loop index starts at -1 and is raised before each read, so the first item read
            // is at index 0.
            int stemNames_2i = -1;
            // The lookup returns navigators; `NavigatorsToItems` turns them into `XPathItem`s
            // because `WriteItem` takes items, not navigators.
            IList<XPathItem> stemNames_2_copy = XmlILStorageConverter.NavigatorsToItems(StemNamesID(runtime, input, p));
            // The loop runs while the index is below `Count - 1`. With 3 items the index goes
            // -1→0, 0→1, 1→2, and then 2 < 2 fails, so exactly three writes happen. With an empty
            // list, -1 < -1 is false, so nothing is written and no error is raised.
            for (
            ; (stemNames_2i < (stemNames_2_copy.Count - 1)); 
            ) {
                // The increment sits in the loop body rather than in the for header, so the bound
                // check always sees the index of the last item already written.
                stemNames_2i = (stemNames_2i + 1);
                XPathItem stemNames_2 = stemNames_2_copy[stemNames_2i];
                // Each item is written as soon as it is read. A lookup result of N items always
                // produces N writes, duplicates included, since no filtering happens here.
                seq.WriteItem(stemNames_2);
            }
        } else {
            // Reached only when `index` was not `StemNamesID`. The same call, convert and write
            // pattern repeats with `SlotsID` as the lookup.
            if(index.Equals(new XmlQualifiedName("SlotsID", ""))) {
                int slots_3i = -1;
                IList<XPathItem> slots_3_copy = XmlILStorageConverter.NavigatorsToItems(SlotsID(runtime, input, p));
                for (
                ; (slots_3i < (slots_3_copy.Count - 1)); 
                ) {
                    slots_3i = (slots_3i + 1);
                    XPathItem slots_3 = slots_3_copy[slots_3i];
                    seq.WriteItem(slots_3);
                }
            } else {
                // `SensesMsa` has no `ID` suffix, so this branch matches only that exact local
                // name, and the lookup called has the same name.
                if(index.Equals(new XmlQualifiedName("SensesMsa", ""))) {
                    int sensesMsa_4i = -1;
                    IList<XPathItem> sensesMsa_4_copy = XmlILStorageConverter.NavigatorsToItems(SensesMsa(runtime, input, p));
                    for (
                    ; (sensesMsa_4i < (sensesMsa_4_copy.Count - 1)); 
                    ) {
                        sensesMsa_4i = (sensesMsa_4i + 1);
                        XPathItem sensesMsa_4 = sensesMsa_4_copy[sensesMsa_4i];
                        seq.WriteItem(sensesMsa_4);
                    }
                } else {
                    // `SensesID` is a different name from `SensesMsa` above. Both sit in the
                    // chain, and whichever one `index` equals selects its own lookup.
                    if(index.Equals(new XmlQualifiedName("SensesID", ""))) {
                        int senses_5i = -1;
                        IList<XPathItem> senses_5_copy = XmlILStorageConverter.NavigatorsToItems(SensesID(runtime, input, p));
                        for (
                        ; (senses_5i < (senses_5_copy.Count - 1)); 
                        ) {
                            senses_5i = (senses_5i + 1);
                            XPathItem senses_5 = senses_5_copy[senses_5i];
                            seq.WriteItem(senses_5);
                        }
                    } else {
                        // Like every branch, this one passes `input` and `p` through untouched.
                        // What a match means for `PhonRuleFeatsID` is decided entirely inside that
                        // lookup.
                        if(index.Equals(new XmlQualifiedName("PhonRuleFeatsID", ""))) {
                            int phonRuleFeats_6i = -1;
                            IList<XPathItem> phonRuleFeats_6_copy = XmlILStorageConverter.NavigatorsToItems(PhonRuleFeatsID(runtime, input, p));
                            for (
                            ; (phonRuleFeats_6i < (phonRuleFeats_6_copy.Count - 1)); 
                            ) {
                                phonRuleFeats_6i = (phonRuleFeats_6i + 1);
                                XPathItem phonRuleFeats_6 = phonRuleFeats_6_copy[phonRuleFeats_6i];
                                seq.WriteItem(phonRuleFeats_6);
                            }
                        } else {
                            if(index.Equals(new XmlQualifiedName("PhonemesID", ""))) {
                                int phonemes_7i = -1;
                                IList<XPathItem> phonemes_7_copy = XmlILStorageConverter.NavigatorsToItems(PhonemesID(runtime, input, p));
                                for (
                                ; (phonemes_7i < (phonemes_7_copy.Count - 1)); 
                                ) {
                                    phonemes_7i = (phonemes_7i + 1);
                                    XPathItem phonemes_7 = phonemes_7_copy[phonemes_7i];
                                    seq.WriteItem(phonemes_7);
                                }
                            } else {
                                if(index.Equals(new XmlQualifiedName("PhFeatureConstraintsID", ""))) {
                                    int phFeatureConstraints_8i = -1;
                                    IList<XPathItem> phFeatureConstraints_8_copy = XmlILStorageConverter.NavigatorsToItems(PhFeatureConstraintsID(runtime, input, p));
                                    for (
                                    ; (phFeatureConstraints_8i < (phFeatureConstraints_8_copy.Count - 1)); 
                                    ) {
                                        phFeatureConstraints_8i = (phFeatureConstraints_8i + 1);
                                        XPathItem phFeatureConstraints_8 = phFeatureConstraints_8_copy[phFeatureConstraints_8i];
                                        seq.WriteItem(phFeatureConstraints_8);
                                    }
                                } else {
                                    if(index.Equals(new XmlQualifiedName("PhEnvironmentsID", ""))) {
                                        int phEnvironments_9i = -1;
                                        IList<XPathItem> phEnvironments_9_copy = XmlILStorageConverter.NavigatorsToItems(PhEnvironmentsID(runtime, input, p));
                                        for (
                                        ; (phEnvironments_9i < (phEnvironments_9_copy.Count - 1)); 
                                        ) {
                                            phEnvironments_9i = (phEnvironments_9i + 1);
                                            XPathItem phEnvironments_9 = phEnvironments_9_copy[phEnvironments_9i];
                                            seq.WriteItem(phEnvironments_9);
                                        }
                                    } else {
                                        // The `POSID` branch calls `POSID`, which is a different
                                        // method from the cached `POSes` and `PartsOfSpeech` lists
                                        // further down.
                                        if(index.Equals(new XmlQualifiedName("POSID", ""))) {
                                            int pOSID_10i = -1;
                                            IList<XPathItem> pOSID_10_copy = XmlILStorageConverter.NavigatorsToItems(POSID(runtime, input, p));
                                            for (
                                            ; (pOSID_10i < (pOSID_10_copy.Count - 1)); 
                                            ) {
                                                pOSID_10i = (pOSID_10i + 1);
                                                XPathItem pOSID_10 = pOSID_10_copy[pOSID_10i];
                                                seq.WriteItem(pOSID_10);
                                            }
                                        } else {
                                            if(index.Equals(new XmlQualifiedName("NaturalClassesID", ""))) {
                                                int naturalClasses_11i = -1;
                                                IList<XPathItem> naturalClasses_11_copy = XmlILStorageConverter.NavigatorsToItems(NaturalClassesID(runtime, input, p));
                                                for (
                                                ; (naturalClasses_11i < (naturalClasses_11_copy.Count - 1)); 
                                                ) {
                                                    naturalClasses_11i = (naturalClasses_11i + 1);
                                                    XPathItem naturalClasses_11 = naturalClasses_11_copy[naturalClasses_11i];
                                                    seq.WriteItem(naturalClasses_11);
                                                }
                                            } else {
                                                // The `MsaID` branch calls `MsaID`. It is separate
                                                // from `MorphoSyntaxAnalyses`, the cached list
                                                // defined later.
                                                if(index.Equals(new XmlQualifiedName("MsaID", ""))) {
                                                    int msa_12i = -1;
                                                    IList<XPathItem> msa_12_copy = XmlILStorageConverter.NavigatorsToItems(MsaID(runtime, input, p));
                                                    for (
                                                    ; (msa_12i < (msa_12_copy.Count - 1)); 
                                                    ) {
                                                        msa_12i = (msa_12i + 1);
                                                        XPathItem msa_12 = msa_12_copy[msa_12i];
                                                        seq.WriteItem(msa_12);
                                                    }
                                                } else {
                                                    // The `MorphTypeID` branch calls `MorphTypeID`, not
                                                    // the cached `MoMorphTypes` list below.
                                                    if(index.Equals(new XmlQualifiedName("MorphTypeID", ""))) {
                                                        int morphType_13i = -1;
                                                        IList<XPathItem> morphType_13_copy = XmlILStorageConverter.NavigatorsToItems(MorphTypeID(runtime, input, p));
                                                        for (
                                                        ; (morphType_13i < (morphType_13_copy.Count - 1)); 
                                                        ) {
                                                            morphType_13i = (morphType_13i + 1);
                                                            XPathItem morphType_13 = morphType_13_copy[morphType_13i];
                                                            seq.WriteItem(morphType_13);
                                                        }
                                                    } else {
                                                        // The `MoFormsID` branch calls `MoFormsID`. As with
                                                        // every branch, its result passes through
                                                        // `NavigatorsToItems` before it is written.
                                                        if(index.Equals(new XmlQualifiedName("MoFormsID", ""))) {
                                                            int moForms_14i = -1;
                                                            IList<XPathItem> moForms_14_copy = XmlILStorageConverter.NavigatorsToItems(MoFormsID(runtime, input, p));
                                                            for (
                                                            ; (moForms_14i < (moForms_14_copy.Count - 1)); 
                                                            ) {
                                                                moForms_14i = (moForms_14i + 1);
                                                                XPathItem moForms_14 = moForms_14_copy[moForms_14i];
                                                                seq.WriteItem(moForms_14);
                                                            }
                                                        } else {
                                                            // `LexEntrySense` and `LexEntryMsa` carry no `ID`
                                                            // suffix, and each is matched by its exact name.
                                                            if(index.Equals(new XmlQualifiedName("LexEntrySense", ""))) {
                                                                int lexEntrySense_15i = -1;
                                                                IList<XPathItem> lexEntrySense_15_copy = XmlILStorageConverter.NavigatorsToItems(LexEntrySense(runtime, input, p));
                                                                for (
                                                                ; (lexEntrySense_15i < (lexEntrySense_15_copy.Count - 1)); 
                                                                ) {
                                                                    lexEntrySense_15i = (lexEntrySense_15i + 1);
                                                                    XPathItem lexEntrySense_15 = lexEntrySense_15_copy[lexEntrySense_15i];
                                                                    seq.WriteItem(lexEntrySense_15);
                                                                }
                                                            } else {
                                                                if(index.Equals(new XmlQualifiedName("LexEntryMsa", ""))) {
                                                                    int lexEntryMsa_16i = -1;
                                                                    IList<XPathItem> lexEntryMsa_16_copy = XmlILStorageConverter.NavigatorsToItems(LexEntryMsa(runtime, input, p));
                                                                    for (
                                                                    ; (lexEntryMsa_16i < (lexEntryMsa_16_copy.Count - 1)); 
                                                                    ) {
                                                                        lexEntryMsa_16i = (lexEntryMsa_16i + 1);
                                                                        XPathItem lexEntryMsa_16 = lexEntryMsa_16_copy[lexEntryMsa_16i];
                                                                        seq.WriteItem(lexEntryMsa_16);
                                                                    }
                                                                } else {
                                                                    // The `LexAllos` name maps to a lookup of the same
                                                                    // name, like `SensesMsa`.
                                                                    if(index.Equals(new XmlQualifiedName("LexAllos", ""))) {
                                                                        int lexAllos_17i = -1;
                                                                        IList<XPathItem> lexAllos_17_copy = XmlILStorageConverter.NavigatorsToItems(LexAllos(runtime, input, p));
                                                                        for (
                                                                        ; (lexAllos_17i < (lexAllos_17_copy.Count - 1)); 
                                                                        ) {
                                                                            lexAllos_17i = (lexAllos_17i + 1);
                                                                            XPathItem lexAllos_17 = lexAllos_17_copy[lexAllos_17i];
                                                                            seq.WriteItem(lexAllos_17);
                                                                        }
                                                                    } else {
                                                                        if(index.Equals(new XmlQualifiedName("InflAffixMsaID", ""))) {
                                                                            int inflAffixMsa_18i = -1;
                                                                            IList<XPathItem> inflAffixMsa_18_copy = XmlILStorageConverter.NavigatorsToItems(InflAffixMsaID(runtime, input, p));
                                                                            for (
                                                                            ; (inflAffixMsa_18i < (inflAffixMsa_18_copy.Count - 1)); 
                                                                            ) {
                                                                                inflAffixMsa_18i = (inflAffixMsa_18i + 1);
                                                                                XPathItem inflAffixMsa_18 = inflAffixMsa_18_copy[inflAffixMsa_18i];
                                                                                seq.WriteItem(inflAffixMsa_18);
                                                                            }
                                                                        } else {
                                                                            if(index.Equals(new XmlQualifiedName("InflectionClassesID", ""))) {
                                                                                int inflectionClasses_19i = -1;
                                                                                IList<XPathItem> inflectionClasses_19_copy = XmlILStorageConverter.NavigatorsToItems(InflectionClassesID(runtime, input, p));
                                                                                for (
                                                                                ; (inflectionClasses_19i < (inflectionClasses_19_copy.Count - 1)); 
                                                                                ) {
                                                                                    inflectionClasses_19i = (inflectionClasses_19i + 1);
                                                                                    XPathItem inflectionClasses_19 = inflectionClasses_19_copy[inflectionClasses_19i];
                                                                                    seq.WriteItem(inflectionClasses_19);
                                                                                }
                                                                            } else {
                                                                                if(index.Equals(new XmlQualifiedName("InflectableFeatsID", ""))) {
                                                                                    int inflectableFeats_20i = -1;
                                                                                    IList<XPathItem> inflectableFeats_20_copy = XmlILStorageConverter.NavigatorsToItems(InflectableFeatsID(runtime, input, p));
                                                                                    for (
                                                                                    ; (inflectableFeats_20i < (inflectableFeats_20_copy.Count - 1)); 
                                                                                    ) {
                                                                                        inflectableFeats_20i = (inflectableFeats_20i + 1);
                                                                                        XPathItem inflectableFeats_20 = inflectableFeats_20_copy[inflectableFeats_20i];
                                                                                        seq.WriteItem(inflectableFeats_20);
                                                                                    }
                                                                                } else {
                                                                                    if(index.Equals(new XmlQualifiedName("ExceptionFeaturesID", ""))) {
                                                                                        int exceptionFeatures_21i = -1;
                                                                                        IList<XPathItem> exceptionFeatures_21_copy = XmlILStorageConverter.NavigatorsToItems(ExceptionFeaturesID(runtime, input, p));
                                                                                        for (
                                                                                        ; (exceptionFeatures_21i < (exceptionFeatures_21_copy.Count - 1)); 
                                                                                        ) {
                                                                                            exceptionFeatures_21i = (exceptionFeatures_21i + 1);
                                                                                            XPathItem exceptionFeatures_21 = exceptionFeatures_21_copy[exceptionFeatures_21i];
                                                                                            seq.WriteItem(exceptionFeatures_21);
                                                                                        }
                                                                                    } else {
                                                                                        // The four `Fs…` names are tested one after another.
                                                                                        // The first one equal to `index` wins, so the order
                                                                                        // matters only for how many comparisons run before a
                                                                                        // match.
                                                                                        if(index.Equals(new XmlQualifiedName("FsSymFeatValsID", ""))) {
                                                                                            int fsSymFeatVals_22i = -1;
                                                                                            IList<XPathItem> fsSymFeatVals_22_copy = XmlILStorageConverter.NavigatorsToItems(FsSymFeatValsID(runtime, input, p));
                                                                                            for (
                                                                                            ; (fsSymFeatVals_22i < (fsSymFeatVals_22_copy.Count - 1)); 
                                                                                            ) {
                                                                                                fsSymFeatVals_22i = (fsSymFeatVals_22i + 1);
                                                                                                XPathItem fsSymFeatVals_22 = fsSymFeatVals_22_copy[fsSymFeatVals_22i];
                                                                                                seq.WriteItem(fsSymFeatVals_22);
                                                                                            }
                                                                                        } else {
                                                                                            if(index.Equals(new XmlQualifiedName("FsFeatStrucsID", ""))) {
                                                                                                int fsFeatStrucs_23i = -1;
                                                                                                IList<XPathItem> fsFeatStrucs_23_copy = XmlILStorageConverter.NavigatorsToItems(FsFeatStrucsID(runtime, input, p));
                                                                                                for (
                                                                                                ; (fsFeatStrucs_23i < (fsFeatStrucs_23_copy.Count - 1)); 
                                                                                                ) {
                                                                                                    fsFeatStrucs_23i = (fsFeatStrucs_23i + 1);
                                                                                                    XPathItem fsFeatStrucs_23 = fsFeatStrucs_23_copy[fsFeatStrucs_23i];
                                                                                                    seq.WriteItem(fsFeatStrucs_23);
                                                                                                }
                                                                                            } else {
                                                                                                if(index.Equals(new XmlQualifiedName("FsComplexFeaturesID", ""))) {
                                                                                                    int fsComplexFeatures_24i = -1;
                                                                                                    IList<XPathItem> fsComplexFeatures_24_copy = XmlILStorageConverter.NavigatorsToItems(FsComplexFeaturesID(runtime, input, p));
                                                                                                    for (
                                                                                                    ; (fsComplexFeatures_24i < (fsComplexFeatures_24_copy.Count - 1)); 
                                                                                                    ) {
                                                                                                        fsComplexFeatures_24i = (fsComplexFeatures_24i + 1);
                                                                                                        XPathItem fsComplexFeatures_24 = fsComplexFeatures_24_copy[fsComplexFeatures_24i];
                                                                                                        seq.WriteItem(fsComplexFeatures_24);
                                                                                                    }
                                                                                                } else {
                                                                                                    if(index.Equals(new XmlQualifiedName("FsClosedFeaturesID", ""))) {
                                                                                                        int fsClosedFeatures_25i = -1;
                                                                                                        IList<XPathItem> fsClosedFeatures_25_copy = XmlILStorageConverter.NavigatorsToItems(FsClosedFeaturesID(runtime, input, p));
                                                                                                        for (
                                                                                                        ; (fsClosedFeatures_25i < (fsClosedFeatures_25_copy.Count - 1)); 
                                                                                                        ) {
                                                                                                            fsClosedFeatures_25i = (fsClosedFeatures_25i + 1);
                                                                                                            XPathItem fsClosedFeatures_25 = fsClosedFeatures_25_copy[fsClosedFeatures_25i];
                                                                                                            seq.WriteItem(fsClosedFeatures_25);
                                                                                                        }
                                                                                                    } else {
                                                                                                        if(index.Equals(new XmlQualifiedName("ContextsID", ""))) {
                                                                                                            int contexts_26i = -1;
                                                                                                            IList<XPathItem> contexts_26_copy = XmlILStorageConverter.NavigatorsToItems(ContextsID(runtime, input, p));
                                                                                                            for (
                                                                                                            ; (contexts_26i < (contexts_26_copy.Count - 1)); 
                                                                                                            ) {
                                                                                                                contexts_26i = (contexts_26i + 1);
                                                                                                                XPathItem contexts_26 = contexts_26_copy[contexts_26i];
                                                                                                                seq.WriteItem(contexts_26);
                                                                                                            }
                                                                                                        } else {
                                                                                                            if(index.Equals(new XmlQualifiedName("BoundaryMarkersID", ""))) {
                                                                                                                int boundaryMarkers_27i = -1;
                                                                                                                IList<XPathItem> boundaryMarkers_27_copy = XmlILStorageConverter.NavigatorsToItems(BoundaryMarkersID(runtime, input, p));
                                                                                                                for (
                                                                                                                ; (boundaryMarkers_27i < (boundaryMarkers_27_copy.Count - 1)); 
                                                                                                                ) {
                                                                                                                    boundaryMarkers_27i = (boundaryMarkers_27i + 1);
                                                                                                                    XPathItem boundaryMarkers_27 = boundaryMarkers_27_copy[boundaryMarkers_27i];
                                                                                                                    seq.WriteItem(boundaryMarkers_27);
                                                                                                                }
                                                                                                            } else {
                                                                                                                // `BearableFeaturesID` is the last name in the chain
                                                                                                                // that maps to a same-named lookup. The next branch
                                                                                                                // is the only one where the name and the method
                                                                                                                // differ.
                                                                                                                if(index.Equals(new XmlQualifiedName("BearableFeaturesID", ""))) {
                                                                                                                    int bearableFeatures_28i = -1;
                                                                                                                    IList<XPathItem> bearableFeatures_28_copy = XmlILStorageConverter.NavigatorsToItems(BearableFeaturesID(runtime, input, p));
                                                                                                                    for (
                                                                                                                    ; (bearableFeatures_28i < (bearableFeatures_28_copy.Count - 1)); 
                                                                                                                    ) {
                                                                                                                        bearableFeatures_28i = (bearableFeatures_28i + 1);
                                                                                                                        XPathItem bearableFeatures_28 = bearableFeatures_28_copy[bearableFeatures_28i];
                                                                                                                        seq.WriteItem(bearableFeatures_28);
                                                                                                                    }
                                                                                                                } else {
                                                                                                                    // The name `AdhocGroup` is matched here, but the
                                                                                                                    // lookup called is `GroupForCommon`. Renaming either
                                                                                                                    // side means updating this pairing by hand.
                                                                                                                    if(index.Equals(new XmlQualifiedName("AdhocGroup", ""))) {
                                                                                                                        // Same -1 start and pre-increment loop as the other
                                                                                                                        // branches, so an empty `GroupForCommon` result
                                                                                                                        // writes nothing.
                                                                                                                        int groupForCommon_29i = -1;
                                                                                                                        IList<XPathItem> groupForCommon_29_copy = XmlILStorageConverter.NavigatorsToItems(GroupForCommon(runtime, input, p));
                                                                                                                        for (
                                                                                                                        ; (groupForCommon_29i < (groupForCommon_29_copy.Count - 1)); 
                                                                                                                        ) {
                                                                                                                            groupForCommon_29i = (groupForCommon_29i + 1);
                                                                                                                            XPathItem groupForCommon_29 = groupForCommon_29_copy[groupForCommon_29i];
                                                                                                                            seq.WriteItem(groupForCommon_29);
                                                                                                                        }
                                                                                                                    } else {
                                                                                                                        // Reached only when `index` equals none of the
                                                                                                                        // twenty-four names in the chain, including when it
                                                                                                                        // carries a non-empty namespace.
                                                                                                                        IList<string> msgParams10;
                                                                                                                        // `CreateOrReuse` is given null, so it builds a new
                                                                                                                        // one-element sequence holding `name`, which is the
                                                                                                                        // message argument. The error text therefore shows
                                                                                                                        // the caller-supplied `name`, not `index`.
                                                                                                                        msgParams10 = XmlQuerySequence<string>.CreateOrReuse(null, name);
                                                                                                                        // `ThrowException` raises the formatted
                                                                                                                        // undefined-key message. No output is written before
                                                                                                                        // it, because the match test happens before any
                                                                                                                        // lookup runs.
                                                                                                                        runtime.ThrowException(runtime.XsltFunctions.FormatMessage("Xslt_UndefinedKey", msgParams10));
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds, on first call, the list of one attribute taken from elements four child steps below
    /// the document root. The first three steps use atomized names 0, 2 and 3, and the fourth uses
    /// name 4. The attribute has atomized name 5, and name 1 is the namespace at every step. The
    /// list is stored in global slot 7, and each later call returns that stored list.
    /// </summary>
    private static IList<XPathNavigator> bVernRightToLeft(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        // Each step of the path has its own `ElementContentIterator` struct. Re-running `Create`
        // for every parent node resets it, so one variable serves all parents at that depth.
        ElementContentIterator bVernRightToLeft_0_iter = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator bVernRightToLeft_1_iter = default(ElementContentIterator);
        ElementContentIterator bVernRightToLeft_2_iter = default(ElementContentIterator);
        ElementContentIterator bVernRightToLeft_3_iter = default(ElementContentIterator);
        // A single navigator reused for every candidate element. That is why each attribute found
        // is added as a clone rather than as this navigator.
        XPathNavigator attr = null;
        // `IsGlobalComputed(7)` is true once slot 7 has been set, so the whole walk below runs at
        // most once per runtime. Later calls go straight to the return.
        if (!runtime.IsGlobalComputed(7)) {
            // `seq` is always null here, so `CreateOrReuse` yields a fresh sequence rather than
            // reusing one.
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            // `parent` is null on entry, so it is synchronized from the default data source. The
            // next line moves it to the document root, whatever node the data source pointed at.
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            // `root` is set from `parent` and moved to the root again, so the walk always starts
            // at the document root rather than at any current node of the data source.
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            // First step: element children of the document root whose name is atomized name 0 in
            // namespace name 1. With no such element the outer loop never runs, and an empty list
            // is stored.
            bVernRightToLeft_0_iter.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (bVernRightToLeft_0_iter.MoveNext()) {
                XPathNavigator node_5 = bVernRightToLeft_0_iter.Current;
                // Second step: for each element from the first step, its element children named by
                // atomized name 2. `Create` resets the iterator for each new parent.
                bVernRightToLeft_1_iter.Create(node_5, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
                while (bVernRightToLeft_1_iter.MoveNext()) {
                    XPathNavigator child = bVernRightToLeft_1_iter.Current;
                    // Third step picks children by atomized name 3. This is the only step where
                    // this method differs from `bGlossRightToLeft`, which uses name 6 here.
                    bVernRightToLeft_2_iter.Create(child, runtime.GetAtomizedName(3), runtime.GetAtomizedName(1));
                    while (bVernRightToLeft_2_iter.MoveNext()) {
                        XPathNavigator node_4 = bVernRightToLeft_2_iter.Current;
                        // Fourth step picks children by atomized name 4 under each third-step
                        // element.
                        bVernRightToLeft_3_iter.Create(node_4, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
                        while (bVernRightToLeft_3_iter.MoveNext()) {
                            // `attr` is moved onto the current fourth-step element before the
                            // attribute is tried, so a failed `MoveToAttribute` on one element
                            // does not affect the next.
                            attr = SyncToNavigator(attr, bVernRightToLeft_3_iter.Current);
                            // `MoveToAttribute` returns false when the element lacks this
                            // attribute, and such elements add nothing. Three matching elements
                            // where one lacks the attribute give a list of two.
                            if (attr.MoveToAttribute(runtime.GetAtomizedName(5), runtime.GetAtomizedName(1))) {
                                // A clone is stored because `attr` is moved again on the next
                                // iteration. Storing `attr` itself would leave every entry
                                // pointing wherever the navigator last stopped.
                                seq.AddClone(attr);
                            }
                        }
                    }
                }
            }
            // Stores the finished list, possibly empty, in slot 7. From then on
            // `IsGlobalComputed(7)` is true, and the list is not rebuilt for this runtime.
            runtime.SetGlobalValue(7, seq);
        }
        // Reads slot 7 on both the first and later calls. The cast holds because only
        // `XmlQueryNodeSequence` values are stored in that slot.
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(7)));
    }
    
    /// <summary>
    /// Same four-step path and attribute lookup as `bVernRightToLeft`, except the third step uses
    /// atomized name 6 instead of 3. The result is cached in global slot 8. Since the two share no
    /// slot, computing one never computes the other.
    /// </summary>
    private static IList<XPathNavigator> bGlossRightToLeft(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        ElementContentIterator iter_9 = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator iter_10 = default(ElementContentIterator);
        ElementContentIterator iter_11 = default(ElementContentIterator);
        ElementContentIterator iter_12 = default(ElementContentIterator);
        XPathNavigator attr = null;
        // Slot 8 guards this method alone, so the walk runs only on the first call per runtime.
        if (!runtime.IsGlobalComputed(8)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            // The first two steps (names 0 then 2) repeat those of `bVernRightToLeft`, and each
            // method walks them again independently.
            iter_9.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (iter_9.MoveNext()) {
                XPathNavigator node_8 = iter_9.Current;
                iter_10.Create(node_8, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
                while (iter_10.MoveNext()) {
                    XPathNavigator child = iter_10.Current;
                    // Third step, with atomized name 6. This is where the gloss variant's path
                    // departs from the vernacular one.
                    iter_11.Create(child, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
                    while (iter_11.MoveNext()) {
                        XPathNavigator node_7 = iter_11.Current;
                        // Fourth step, with atomized name 4, the same as in `bVernRightToLeft`.
                        iter_12.Create(node_7, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
                        while (iter_12.MoveNext()) {
                            // The shared `attr` navigator is moved onto each fourth-step element
                            // in turn, and the clone below keeps each attribute found from being
                            // overwritten.
                            attr = SyncToNavigator(attr, iter_12.Current);
                            // Elements without attribute name 5 are skipped silently, so the list
                            // may be shorter than the number of fourth-step elements, or empty.
                            if (attr.MoveToAttribute(runtime.GetAtomizedName(5), runtime.GetAtomizedName(1))) {
                                seq.AddClone(attr);
                            }
                        }
                    }
                }
            }
            // Caches the sequence in slot 8. Later calls return this same list, not a new walk.
            runtime.SetGlobalValue(8, seq);
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(8)));
    }
    
    /// <summary>
    /// Collects, once per runtime, every element two child steps below the root: atomized name 0,
    /// then name 7. The nodes themselves are kept, not any attribute. The list lives in global slot
    /// 9, and `POSes` builds on it.
    /// </summary>
    private static IList<XPathNavigator> PartsOfSpeech(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        ElementContentIterator iter_13 = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator POSes_10_iter = default(ElementContentIterator);
        // Slot 9 is set at the end of this block, so a second call goes directly to the return.
        if (!runtime.IsGlobalComputed(9)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            // First step from the document root, by atomized name 0, the same first step used by
            // every list method here.
            iter_13.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (iter_13.MoveNext()) {
                XPathNavigator node_12 = iter_13.Current;
                // Second step: children named by atomized name 7 under each first-step element,
                // and each of these is taken as-is.
                POSes_10_iter.Create(node_12, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
                while (POSes_10_iter.MoveNext()) {
                    XPathNavigator child = POSes_10_iter.Current;
                    // Each matched element is cloned into the list in document order, child by
                    // child under each first-step element, without any check for duplicates.
                    seq.AddClone(child);
                }
            }
            // Stores the list in slot 9. `POSes` reads it through this method, so it sees the same
            // cached list.
            runtime.SetGlobalValue(9, seq);
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(9)));
    }
    
    /// <summary>
    /// Lists, once per runtime, the descendants of every node in `PartsOfSpeech` that pass runtime
    /// name filter 0. It caches the result in global slot 10. The call to `PartsOfSpeech` fills
    /// slot 9 first if needed, so one call here can run two walks.
    /// </summary>
    private static IList<XPathNavigator> POSes(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        IList<XPathNavigator> POSes_12_copy;
        DescendantIterator POSes_12_iter = default(DescendantIterator);
        // Slot 10 is independent of slot 9. Clearing or setting one does not affect the other.
        if (!runtime.IsGlobalComputed(10)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            int POSes_12i;
            // Returns the cached list from slot 9, building it first if this is the first use in
            // the runtime.
            POSes_12_copy = PartsOfSpeech(runtime);
            // Same -1 start and pre-increment pattern as in `key`. For a `PartsOfSpeech` list of 2
            // nodes, the index takes 0 and 1, and an empty list skips the loop.
            for (POSes_12i = -1; POSes_12i < POSes_12_copy.Count - 1; ) {
                POSes_12i = POSes_12i + 1;
                XPathNavigator child = POSes_12_copy[POSes_12i];
                // `DescendantIterator.Create` is given `false` for its or-self flag, so the node
                // from `PartsOfSpeech` itself is not included, only nodes below it that pass
                // filter 0.
                POSes_12_iter.Create(child, runtime.GetNameFilter(0), false);
                while (POSes_12_iter.MoveNext()) {
                    XPathNavigator node_12 = POSes_12_iter.Current;
                    // Descendants are cloned in document order under each `PartsOfSpeech` node.
                    // The list has no de-duplication step, so a node reached from two starting
                    // nodes would appear twice.
                    seq.AddClone(node_12);
                }
            }
            // Stores the descendant list in slot 10 for every later call in this runtime.
            runtime.SetGlobalValue(10, seq);
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(10)));
    }
    
    /// <summary>
    /// Collects, once per runtime, the elements reached by three child steps from the root, using
    /// atomized names 0, 14 and 15. It caches them in global slot 13. The path shares its first two
    /// steps with `LexEntries`.
    /// </summary>
    private static IList<XPathNavigator> MorphoSyntaxAnalyses(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        ElementContentIterator iter_15 = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator iter_16 = default(ElementContentIterator);
        ElementContentIterator MorphoSyntaxAnalyses_16_iter = default(ElementContentIterator);
        // Slot 13 guards this walk. It is independent of slot 14, used by `LexEntries`, even
        // though the two paths overlap.
        if (!runtime.IsGlobalComputed(13)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            iter_15.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (iter_15.MoveNext()) {
                XPathNavigator node_16 = iter_15.Current;
                // Second step: children named by atomized name 14, the same second step
                // `LexEntries` takes.
                iter_16.Create(node_16, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (iter_16.MoveNext()) {
                    XPathNavigator child = iter_16.Current;
                    // Third step: children with atomized name 15. Each one found is the node
                    // stored, with no attribute lookup.
                    MorphoSyntaxAnalyses_16_iter.Create(child, runtime.GetAtomizedName(15), runtime.GetAtomizedName(1));
                    while (MorphoSyntaxAnalyses_16_iter.MoveNext()) {
                        XPathNavigator analysis = MorphoSyntaxAnalyses_16_iter.Current;
                        // Each element is cloned into the list, in document order within each
                        // parent.
                        seq.AddClone(analysis);
                    }
                }
            }
            // Caches the three-step result in slot 13. An empty result is cached too, so a
            // document without these elements is not re-walked.
            runtime.SetGlobalValue(13, seq);
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(13)));
    }
    
    /// <summary>
    /// Collects, once per runtime, elements four child steps below the root, using atomized names
    /// 0, 14, 16 and 17. It caches them in global slot 14. Its first two steps are the same as
    /// those of `MorphoSyntaxAnalyses`.
    /// </summary>
    private static IList<XPathNavigator> LexEntries(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        ElementContentIterator iter_19 = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator iter_20 = default(ElementContentIterator);
        ElementContentIterator iter_21 = default(ElementContentIterator);
        ElementContentIterator LexEntries_20_iter = default(ElementContentIterator);
        // Slot 14 is set only after the full walk, so an exception during the walk leaves it unset
        // and the next call walks again.
        if (!runtime.IsGlobalComputed(14)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            iter_19.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (iter_19.MoveNext()) {
                XPathNavigator node_18 = iter_19.Current;
                // Second step, by atomized name 14, shared with `MorphoSyntaxAnalyses`. Each
                // method repeats it on its own.
                iter_20.Create(node_18, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (iter_20.MoveNext()) {
                    XPathNavigator child = iter_20.Current;
                    // Third step: children with atomized name 16 under each second-step element.
                    iter_21.Create(child, runtime.GetAtomizedName(16), runtime.GetAtomizedName(1));
                    while (iter_21.MoveNext()) {
                        XPathNavigator grandChild = iter_21.Current;
                        // Fourth step: children with atomized name 17. These elements themselves
                        // form the list.
                        LexEntries_20_iter.Create(grandChild, runtime.GetAtomizedName(17), runtime.GetAtomizedName(1));
                        while (LexEntries_20_iter.MoveNext()) {
                            XPathNavigator entry = LexEntries_20_iter.Current;
                            // Cloned in the order the nested loops visit them, which is document
                            // order at each level.
                            seq.AddClone(entry);
                        }
                    }
                }
            }
            // Stores the four-step list in slot 14 for all later calls in this runtime.
            runtime.SetGlobalValue(14, seq);
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(14)));
    }
    
    /// <summary>
    /// Collects, once per runtime, the elements reached by atomized names 0, 18 and 19 from the
    /// root. It caches them in global slot 15. This path shares only its first step with the other
    /// lists here.
    /// </summary>
    private static IList<XPathNavigator> MoMorphTypes(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        XmlQueryNodeSequence seq = null;
        ElementContentIterator iter_22 = default(ElementContentIterator);
        XPathNavigator root = null;
        XPathNavigator parent = null;
        ElementContentIterator iter_23 = default(ElementContentIterator);
        ElementContentIterator MoMorphTypes_21_iter = default(ElementContentIterator);
        // Slot 15 is checked before any navigation, so repeat calls cost only the cache lookup and
        // the cast.
        if (!runtime.IsGlobalComputed(15)) {
            seq = XmlQueryNodeSequence.CreateOrReuse(seq);
            parent = SyncToNavigator(parent, runtime.ExternalContext.DefaultDataSource);
            parent.MoveToRoot();
            root = SyncToNavigator(root, parent);
            root.MoveToRoot();
            iter_22.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (iter_22.MoveNext()) {
                XPathNavigator node_21 = iter_22.Current;
                // Second step by atomized name 18. This branch of the tree is separate from the
                // name 14 branch walked by the two lists above.
                iter_23.Create(node_21, runtime.GetAtomizedName(18), runtime.GetAtomizedName(1));
                while (iter_23.MoveNext()) {
                    XPathNavigator child = iter_23.Current;
                    // Third step by atomized name 19. Each matching child becomes one entry in the
                    // list.
                    MoMorphTypes_21_iter.Create(child, runtime.GetAtomizedName(19), runtime.GetAtomizedName(1));
                    while (MoMorphTypes_21_iter.MoveNext()) {
                        XPathNavigator morphType = MoMorphTypes_21_iter.Current;
                        // Cloned so that each entry is independent of the iterator's current
                        // position.
                        seq.AddClone(morphType);
                    }
                }
            }
            // Caches the list in slot 15. From here on `IsGlobalComputed(15)` is true for this
            // runtime.
            runtime.SetGlobalValue(15, seq);
        }
        // The cast succeeds because slot 15 only ever receives the `XmlQueryNodeSequence` built
        // above.
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(15)));
    }
}
