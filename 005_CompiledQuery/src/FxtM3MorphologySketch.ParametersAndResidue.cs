[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class FxtM3MorphologySketch {
    // Parameter variable "prmIMaxMorphsInAppendices"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmIMaxMorphsInAppendices(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(0)) {
            param = runtime.ExternalContext.GetParameter("prmIMaxMorphsInAppendices", "");
            if (param != null)
                runtime.SetGlobalValue(0, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(0, seqTmp = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqTmp, runtime.TextRtfConstruction("-1", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl")));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(0);
    }


    // Parameter variable "prmSMaxMorphsInAppendices"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmSMaxMorphsInAppendices(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(1)) {
            param = runtime.ExternalContext.GetParameter("prmSMaxMorphsInAppendices", "");
            if (param != null)
                runtime.SetGlobalValue(1, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(1, seqTmp = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seqTmp, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(1);
    }


    // Parameter variable "prmSDateTime"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmSDateTime(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(2)) {
            param = runtime.ExternalContext.GetParameter("prmSDateTime", "");
            if (param != null)
                runtime.SetGlobalValue(2, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(2, seqTmp = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seqTmp, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(2);
    }


    // Parameter variable "prmSUnclassifiedTextToUse"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmSUnclassifiedTextToUse(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(3)) {
            param = runtime.ExternalContext.GetParameter("prmSUnclassifiedTextToUse", "");
            if (param != null)
                runtime.SetGlobalValue(3, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(3, seqTmp = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqTmp, runtime.TextRtfConstruction("???", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl")));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(3);
    }


    // Parameter variable "prmVernacularFontSize"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmVernacularFontSize(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(4)) {
            param = runtime.ExternalContext.GetParameter("prmVernacularFontSize", "");
            if (param != null)
                runtime.SetGlobalValue(4, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(4, seqTmp = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seqTmp, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(4);
    }


    // Parameter variable "prmGlossFontSize"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> prmGlossFontSize(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryItemSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(5)) {
            param = runtime.ExternalContext.GetParameter("prmGlossFontSize", "");
            if (param != null)
                runtime.SetGlobalValue(5, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(5, seqTmp = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(seqTmp, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(5);
    }


    // Parameter variable "sWordWorksTransformPath"
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathItem> sWordWorksTransformPath(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        object param;
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seqTmp = null;
        // Initialize parameter on first lookup
        if (!runtime.IsGlobalComputed(6)) {
            param = runtime.ExternalContext.GetParameter("sWordWorksTransformPath", "");
            if (param != null)
                runtime.SetGlobalValue(6, runtime.ChangeTypeXsltResult(0, param));
            else {
                runtime.SetGlobalValue(6, seqTmp = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seqTmp, runtime.TextRtfConstruction("C:/fw/DistFiles/Language Explorer/Transforms", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl")));
            }
        }

        return (System.Collections.Generic.IList<System.Xml.XPath.XPathItem>) runtime.GetGlobalValue(6);
    }


    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> UnmarkedStems(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence seq = null;
        if (!runtime.IsGlobalComputed(50)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 50;
            seq = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(seq);
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> itDoc = LexEntries(runtime);
            for (int i = 0; i < itDoc.Count; i++) {
                System.Xml.XPath.XPathNavigator vLoop = itDoc[i];
                // Only entries with an unmarked stem analysis
                if (!HasUnmarkedStemMsa(runtime, vLoop))
                    continue;
                // Skip clitics and phrases
                if (HasReferencedValue(runtime, vLoop, sEnclitic(runtime).Value)
                    || HasReferencedValue(runtime, vLoop, sProclitic(runtime).Value)
                    || HasReferencedValue(runtime, vLoop, sPhrase(runtime).Value)
                    || HasReferencedValue(runtime, vLoop, sDiscontiguousPhrase(runtime).Value))
                    continue;
                seq.AddClone(vLoop);
            }
            vrtf.SetGlobalValue(seqGID, seq);
        }
        return (System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>) runtime.GetGlobalValue(50);
    }


    private static bool HasUnmarkedStemMsa(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator entry) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence morphs = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null);
        System.Xml.Xsl.Runtime.ElementContentIterator iter = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator node = null;
        iter.Create(entry, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
        while (iter.MoveNext()) {
            node = SyncToNavigator(node, iter.Current);
            if (!node.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
                continue;
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> targets = LookupMsa(runtime, entry, node.Value);
            for (int i = 0; i < targets.Count; i++)
                morphs.AddClone(targets[i]);
        }

        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sorted = runtime.DocOrderDistinct(morphs);
        System.Xml.XPath.XPathNavigator attr = null;
        for (int i = 0; i < sorted.Count; i++) {
            System.Xml.XPath.XPathNavigator morph = sorted[i];
            string prefix = morph.Prefix;
            string local = morph.LocalName;
            if (string.Equals(prefix.Length != 0 ? string.Concat(prefix, ":", local) : local, "MoStemMsa")) {
                attr = SyncToNavigator(attr, morph);
                if (attr.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)) && string.Equals(attr.Value, "0"))
                    return true;
            }
        }
        return false;
    }


    private static bool HasReferencedValue(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator entry, string value) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence refs = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(null);
        System.Xml.Xsl.Runtime.ElementContentIterator iter = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator node = null;
        iter.Create(entry, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
        while (iter.MoveNext()) {
            node = SyncToNavigator(node, iter.Current);
            if (!node.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1)))
                continue;
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> targets = w(runtime, entry, node.Value);
            for (int i = 0; i < targets.Count; i++)
                refs.AddClone(targets[i]);
        }

        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sorted = runtime.DocOrderDistinct(refs);
        System.Xml.XPath.XPathNavigator attr = null;
        for (int i = 0; i < sorted.Count; i++) {
            attr = SyncToNavigator(attr, sorted[i]);
            if (attr.MoveToAttribute(runtime.GetAtomizedName(62), runtime.GetAtomizedName(1)) && string.Equals(attr.Value, value))
                return true;
        }
        return false;
    }


    private static System.Xml.XPath.XPathNavigator sUnusedExceptionFeatures(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(51)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 51;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bi(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(51);
    }


    private static System.Xml.XPath.XPathNavigator sUnusedInflectionClassesStems(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(52)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 52;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bk(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(52);
    }


    private static System.Xml.XPath.XPathNavigator sUnusedInflectionClassesAffixes(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(53)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 53;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bj(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(53);
    }


    private static System.Xml.XPath.XPathNavigator sUnusedStemNamesStems(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(54)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 54;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bn(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(54);
    }


    private static System.Xml.XPath.XPathNavigator sStemNamesWithoutFeatureSets(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(55)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 55;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bh(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(55);
    }


    private static System.Xml.XPath.XPathNavigator sUnusedStemNamesAffixes(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(56)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 56;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bm(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(56);
    }


    private static System.Xml.XPath.XPathNavigator sUnusedSlots(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(57)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vrtf = runtime;
            // Initialize variable
            int seqGID = 57;
            System.Xml.Xsl.Runtime.XmlQueryOutput vcall;
            // Start RTF construction
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl", out vcall);
            bl(runtime);
            vrtf.SetGlobalValue(seqGID, runtime.EndRtfConstruction(out vcall));
        }
        return (System.Xml.XPath.XPathNavigator) runtime.GetGlobalValue(57);
    }


    private static bool ShowResidue(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        if (!runtime.IsGlobalComputed(58)) {
            System.Xml.Xsl.Runtime.XmlQueryRuntime vcall = runtime;
            // Initialize variable
            int seqGID = 58;
            bool hasResidue =
                MoMorphAdhocProhibs(runtime).Count > 0
                || MoAlloAdhocProhibs(runtime).Count > 0
                || MoAdhocProhibGrs(runtime).Count > 0
                || UnmarkedAffixes(runtime).Count > 0
                || UnderspecifiedDerivationalAffixes(runtime).Count > 0
                || UnderspecifiedInflectionalAffixes(runtime).Count > 0
                || UnmarkedStems(runtime).Count > 0
                || sUnusedExceptionFeatures(runtime).Value.Length > 0
                || sUnusedInflectionClassesStems(runtime).Value.Length > 0
                || sUnusedInflectionClassesAffixes(runtime).Value.Length > 0
                || sUnusedStemNamesStems(runtime).Value.Length > 0
                || sUnusedStemNamesAffixes(runtime).Value.Length > 0
                || sStemNamesWithoutFeatureSets(runtime).Value.Length > 0
                || sUnusedSlots(runtime).Value.Length > 0;
            vcall.SetGlobalValue(seqGID, hasResidue);
        }
        return (bool) runtime.GetGlobalValue(58);
    }
}
