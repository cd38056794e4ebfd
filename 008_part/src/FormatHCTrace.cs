/*
 * Turns an XML trace into nested HTML tables and sentences by writing start tags, attributes, text
 * and end tags to the runtime's XmlQueryOutput. WriteOuterTable starts at the document root and
 * makes one row per matching element. WriteOuterTableRow fills each row with a bordered table
 * whose cells are drawn by WriteSuccessfulStep. WriteTraceStep draws one step table and hands its
 * later rows to aj, and WriteExceptionFeaturesReason writes a sentence. All of them share the one
 * output writer, so every attribute must be written before content starts in its element, and end
 * tags must mirror the opening order. The vernacular RTL parameter is compared with "Y" again and
 * again to choose text alignment and direction.
 */
#pragma warning disable 169, 162, 219, 618, 1570, 2002

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;

public static partial class FormatHCTrace {

    /// <summary>
    /// Renders one trace step as a clickable "interblock" table: its id, a row with the rule name,
    /// a row with the rule text or "Compound rule", then the rows written by aj. The opening text
    /// of the colour style comes before WriteStepColor, so WriteStepColor must supply the colour
    /// value.
    /// </summary>
    private static void WriteTraceStep(XmlQueryRuntime runtime, XPathNavigator context, String curTemplate) {
        // The navigators and sequences start as null, so the first SyncToNavigator or
        // CreateOrReuse call creates them; the iterators are structs, and Create resets each one
        // before its loop.
        XmlQueryItemSequence yesValue = null;
        ElementContentIterator iter1 = default(ElementContentIterator);
        XPathNavigator typeAttr = null;
        ElementContentIterator iter2 = default(ElementContentIterator);
        XPathNavigator idAttr = null;
        ElementContentIterator iter3 = default(ElementContentIterator);
        XPathNavigator compoundIdAttr = null;
        XmlQueryItemSequence yesValue0 = null;
        ElementContentIterator iter4 = default(ElementContentIterator);
        XPathNavigator typeAttr0 = null;
        ElementContentIterator iter5 = default(ElementContentIterator);
        ElementContentIterator iter6 = default(ElementContentIterator);
        XmlQueryItemSequence yesValue1 = null;
        ElementContentIterator iter7 = default(ElementContentIterator);
        XPathNavigator typeAttr1 = null;
        ElementContentIterator iter8 = default(ElementContentIterator);
        ElementContentIterator iter9 = default(ElementContentIterator);
        ElementContentIterator iter10 = default(ElementContentIterator);
        // Every write below goes to this one writer, so the order of the calls is the order of the
        // markup produced.
        XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("span");
        output.WriteStartAttributeUnchecked("class");
        output.WriteStringUnchecked("interblock");
        output.WriteEndAttributeUnchecked();
        output.WriteStartElementLocalName("table");
        output.WriteStartAttributeUnchecked("cellpadding");
        output.WriteStringUnchecked("0");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("cellspacing");
        output.WriteStringUnchecked("0");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("style");
        // The style value is built from several pieces inside one open attribute, which stays open
        // until the end-attribute call after the alignment check.
        output.WriteStringUnchecked("cursor:pointer;color:");
        // WriteStepColor writes the colour value into the open style attribute. It has to come
        // before the optional text-align text so the declarations end up in order.
        WriteStepColor(runtime, context);
        XsltLibrary runtimeXsltFunctions = runtime.XsltFunctions;
        // Code 0 with the parameter and the atomic "Y" makes this an equality test, so right
        // alignment is added only when the vernacular RTL parameter equals Y.
        double equalOperator = 0;
        IList<XPathItem> vernacularRtl = prmVernacularRTL(runtime);
        yesValue = XmlQueryItemSequence.CreateOrReuse(yesValue, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        bool cond1 = runtimeXsltFunctions.EqualityOperator(equalOperator, vernacularRtl, yesValue);
        if (cond1) {
            // The leading "; " separates this declaration from the colour value that was just
            // written.
            output.WriteStringUnchecked("; text-align:right;");
        }
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("id");
        // This scans the name-22 children for the first one whose attribute 23 is exactly
        // "compound" and stops there; if there is no such child, isCompound stays false.
        bool isCompound = false;
        iter1.Create(context, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
        while (iter1.MoveNext()) {
            typeAttr = SyncToNavigator(typeAttr, iter1.Current);
            if (typeAttr.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) && string.Equals(typeAttr.Value, "compound")) {
                isCompound = true;
                break;
            }
        }
        // If no matching attribute is found, the id attribute is still written, with an empty
        // value.
        String idValue = "";
        if (isCompound) {
            // In the compound case the id comes from the first name-22 child that has attribute
            // 35, which need not be the same child that carried "compound".
            iter3.Create(context, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
            while (iter3.MoveNext()) {
                compoundIdAttr = SyncToNavigator(compoundIdAttr, iter3.Current);
                if (compoundIdAttr.MoveToAttribute(runtime.GetAtomizedName(35), runtime.GetAtomizedName(1))) {
                    idValue = compoundIdAttr.Value;
                    break;
                }
            }
        } else {
            // Otherwise the id comes from the first name-34 child that has attribute 35.
            iter2.Create(context, runtime.GetAtomizedName(34), runtime.GetAtomizedName(1));
            while (iter2.MoveNext()) {
                idAttr = SyncToNavigator(idAttr, iter2.Current);
                if (idAttr.MoveToAttribute(runtime.GetAtomizedName(35), runtime.GetAtomizedName(1))) {
                    idValue = idAttr.Value;
                    break;
                }
            }
        }
        output.WriteStringUnchecked(idValue);
        output.WriteEndAttributeUnchecked();
        String prefix = context.Prefix;
        String localName = context.LocalName;
        // The qualified name is rebuilt as prefix:local before the comparison, so a prefixed
        // element with this local name does not match the unprefixed literal.
        Boolean cond2 = string.Equals(prefix.Length > 0 ? prefix + ":" + localName : localName, "WordSynthesisTrace");
        if (cond2) {
            // The extra explanatory row is written only for this element name, and it comes before
            // the rule-name row.
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("tr");
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("td");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Have found an analysis; now working on synthesizing that analysis.");
            output.WriteEndElementUnchecked("td");
            output.WriteEndElementUnchecked("tr");
        }
        // This row holds the rule name, or an empty cell for compound steps.
        output.WriteStartElementLocalName("tr");
        output.WriteStartElementLocalName("td");
        output.WriteStartAttributeUnchecked("style");
        XsltLibrary runtimeXsltFunctions0 = runtime.XsltFunctions;
        double equalOperator0 = 0;
        IList<XPathItem> vernacularRtl0 = prmVernacularRTL(runtime);
        yesValue0 = XmlQueryItemSequence.CreateOrReuse(yesValue0, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond3 = runtimeXsltFunctions0.EqualityOperator(equalOperator0, vernacularRtl0, yesValue0);
        // After the optional "direction:rtl", q is called while the same style attribute is still
        // open, so anything it writes joins this value.
        if (cond3) {
            output.WriteStringUnchecked("direction:rtl");
        }
        q(runtime);
        output.WriteEndAttributeUnchecked();
        // The compound test is repeated with a fresh iterator; for the same context node it gives
        // the same answer as the first scan.
        bool isCompound0 = false;
        iter4.Create(context, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
        while (iter4.MoveNext()) {
            typeAttr0 = SyncToNavigator(typeAttr0, iter4.Current);
            if (typeAttr0.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) && string.Equals(typeAttr0.Value, "compound")) {
                isCompound0 = true;
                break;
            }
        }
        // For compound steps no content is started and no text is written, so the cell closes
        // empty.
        if (!isCompound0) {
            output.StartElementContentUnchecked();
            String ruleName = "";
            // The name is the text of the first name-36 child under the first name-34 child that
            // has one; it stays empty if no child matches.
            iter5.Create(context, runtime.GetAtomizedName(34), runtime.GetAtomizedName(1));
            while (iter5.MoveNext()) {
                iter6.Create(iter5.Current, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
                if (iter6.MoveNext()) {
                    ruleName = iter6.Current.Value;
                    break;
                }
            }
            output.WriteStringUnchecked(ruleName);
        }
        // These two end calls close the td and then the tr that were opened by the checked start
        // calls.
        output.WriteEndElement();
        output.WriteEndElement();
        output.WriteStartElementUnchecked("tr");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("td");
        output.WriteStartAttributeUnchecked("style");
        XsltLibrary runtimeXsltFunctions1 = runtime.XsltFunctions;
        double equalOperator1 = 0;
        IList<XPathItem> vernacularRtl1 = prmVernacularRTL(runtime);
        yesValue1 = XmlQueryItemSequence.CreateOrReuse(yesValue1, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond4 = runtimeXsltFunctions1.EqualityOperator(equalOperator1, vernacularRtl1, yesValue1);
        if (cond4) {
            output.WriteStringUnchecked("direction:rtl");
        }
        q(runtime);
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        bool isCompound1 = false;
        iter7.Create(context, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
        while (iter7.MoveNext()) {
            typeAttr1 = SyncToNavigator(typeAttr1, iter7.Current);
            if (typeAttr1.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) && string.Equals(typeAttr1.Value, "compound")) {
                isCompound1 = true;
                break;
            }
        }
        // A compound step shows the fixed text "Compound rule". Otherwise the search goes name-34,
        // then name-37, then name-38. The break leaves the inner loop, and found stops the outer
        // loop, so only the first match in document order is used.
        String ruleText;
        if (isCompound1) {
            ruleText = "Compound rule";
        } else {
            ruleText = "";
            bool found = false;
            iter8.Create(context, runtime.GetAtomizedName(34), runtime.GetAtomizedName(1));
            while (!found && iter8.MoveNext()) {
                iter9.Create(iter8.Current, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
                while (iter9.MoveNext()) {
                    iter10.Create(iter9.Current, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    if (iter10.MoveNext()) {
                        ruleText = iter10.Current.Value;
                        found = true;
                        break;
                    }
                }
            }
        }
        output.WriteStringUnchecked(ruleText);
        output.WriteEndElementUnchecked("td");
        output.WriteEndElementUnchecked("tr");
        // aj is given the step and curTemplate and adds its rows inside the still-open table,
        // after the rule-text row.
        aj(runtime, context, curTemplate);
        // These close the table and then the span, in the reverse of the order they were opened.
        output.WriteEndElement();
        output.WriteEndElement();
    }

    /// <summary>
    /// Renders a successful step as an "interblock" span holding a table. The id comes from the
    /// step's own attribute 35. The rows show the name-36 text, the name-38 text under the first
    /// name-37 child that has one, and a gloss from name-39 or a non-breaking space. A last row
    /// passes every name-37 child to t.
    /// </summary>
    private static void WriteSuccessfulStep(XmlQueryRuntime runtime, XPathNavigator context) {
        XmlQueryItemSequence yesValue = null;
        XPathNavigator idAttr = null;
        XmlQueryItemSequence yesValue0 = null;
        ElementContentIterator iter1 = default(ElementContentIterator);
        XmlQueryItemSequence yesValue1 = null;
        ElementContentIterator iter2 = default(ElementContentIterator);
        ElementContentIterator iter3 = default(ElementContentIterator);
        XmlQueryItemSequence yesValue2 = null;
        ElementContentIterator iter4 = default(ElementContentIterator);
        ElementContentIterator iter5 = default(ElementContentIterator);
        ElementContentIterator iter6 = default(ElementContentIterator);
        ElementContentIterator iter7 = default(ElementContentIterator);
        XmlQueryItemSequence yesValue3 = null;
        XmlQueryNodeSequence nestedSteps = null;
        ElementContentIterator iter8 = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("span");
        output.WriteStartAttributeUnchecked("class");
        output.WriteStringUnchecked("interblock");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("table");
        output.WriteStartAttributeUnchecked("cellpadding");
        output.WriteStringUnchecked("0");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("cellspacing");
        output.WriteStringUnchecked("0");
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("style");
        output.WriteStringUnchecked("cursor:pointer;color:");
        // Here the colour value comes straight from sSuccessColor instead of from a helper that
        // writes into the attribute.
        output.WriteStringUnchecked(sSuccessColor(runtime).Value);
        XsltLibrary runtimeXsltFunctions = runtime.XsltFunctions;
        double equalOperator = 0;
        IList<XPathItem> vernacularRtl = prmVernacularRTL(runtime);
        yesValue = XmlQueryItemSequence.CreateOrReuse(yesValue, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond1 = runtimeXsltFunctions.EqualityOperator(equalOperator, vernacularRtl, yesValue);
        if (cond1) {
            output.WriteStringUnchecked("; text-align:right;");
        }
        output.WriteEndAttributeUnchecked();
        output.WriteStartAttributeUnchecked("id");
        // The id is read from the context node itself, not from a child, and is empty when
        // attribute 35 is missing.
        idAttr = SyncToNavigator(idAttr, context);
        output.WriteStringUnchecked(idAttr.MoveToAttribute(runtime.GetAtomizedName(35), runtime.GetAtomizedName(1)) ? idAttr.Value : "");
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("tr");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("td");
        output.WriteStartAttributeUnchecked("style");
        XsltLibrary runtimeXsltFunctions0 = runtime.XsltFunctions;
        double equalOperator0 = 0;
        IList<XPathItem> vernacularRtl0 = prmVernacularRTL(runtime);
        yesValue0 = XmlQueryItemSequence.CreateOrReuse(yesValue0, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond2 = runtimeXsltFunctions0.EqualityOperator(equalOperator0, vernacularRtl0, yesValue0);
        if (cond2) {
            output.WriteStringUnchecked("direction:rtl");
        }
        q(runtime);
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        // Only the first name-36 child is used; if there is none, the cell is empty.
        iter1.Create(context, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
        output.WriteStringUnchecked(iter1.MoveNext() ? iter1.Current.Value : "");
        output.WriteEndElementUnchecked("td");
        output.WriteEndElementUnchecked("tr");
        output.WriteStartElementUnchecked("tr");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("td");
        output.WriteStartAttributeUnchecked("style");
        XsltLibrary runtimeXsltFunctions1 = runtime.XsltFunctions;
        double equalOperator1 = 0;
        IList<XPathItem> vernacularRtl1 = prmVernacularRTL(runtime);
        yesValue1 = XmlQueryItemSequence.CreateOrReuse(yesValue1, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond3 = runtimeXsltFunctions1.EqualityOperator(equalOperator1, vernacularRtl1, yesValue1);
        if (cond3) {
            output.WriteStringUnchecked("direction:rtl");
        }
        q(runtime);
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        // The form is the name-38 text of the first name-37 child that has a name-38 child; later
        // name-37 children are not searched after a match.
        String formValue = "";
        iter2.Create(context, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
        while (iter2.MoveNext()) {
            iter3.Create(iter2.Current, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
            if (iter3.MoveNext()) {
                formValue = iter3.Current.Value;
                break;
            }
        }
        output.WriteStringUnchecked(formValue);
        output.WriteEndElementUnchecked("td");
        output.WriteEndElementUnchecked("tr");
        output.WriteStartElementUnchecked("tr");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("td");
        output.WriteStartAttributeUnchecked("style");
        XsltLibrary runtimeXsltFunctions2 = runtime.XsltFunctions;
        double equalOperator2 = 0;
        IList<XPathItem> vernacularRtl2 = prmVernacularRTL(runtime);
        yesValue2 = XmlQueryItemSequence.CreateOrReuse(yesValue2, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond4 = runtimeXsltFunctions2.EqualityOperator(equalOperator2, vernacularRtl2, yesValue2);
        // In RTL mode this row uses direction:ltr, not rtl, and it calls o where the other rows
        // call q.
        if (cond4) {
            output.WriteStringUnchecked("direction:ltr");
        }
        o(runtime);
        output.WriteEndAttributeUnchecked();
        output.StartElementContentUnchecked();
        // The gloss is the name-39 text of the first name-37 child that has one. An empty string,
        // whether found or missing, takes the non-breaking-space branch.
        String firstGloss = "";
        iter4.Create(context, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
        while (iter4.MoveNext()) {
            iter5.Create(iter4.Current, runtime.GetAtomizedName(39), runtime.GetAtomizedName(1));
            if (iter5.MoveNext()) {
                firstGloss = iter5.Current.Value;
                break;
            }
        }
        if (firstGloss.Length > 0) {
            // The same search is run again to produce the value to write; it reaches the same
            // node, so glossValue equals firstGloss.
            String glossValue = "";
            iter6.Create(context, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
            while (iter6.MoveNext()) {
                iter7.Create(iter6.Current, runtime.GetAtomizedName(39), runtime.GetAtomizedName(1));
                if (iter7.MoveNext()) {
                    glossValue = iter7.Current.Value;
                    break;
                }
            }
            output.WriteStringUnchecked(glossValue);
        } else {
            // A non-breaking space is written so the gloss cell is never left without text.
            output.WriteStringUnchecked("\u00A0");
        }
        output.WriteEndElementUnchecked("td");
        output.WriteEndElementUnchecked("tr");
        output.WriteStartElementUnchecked("tr");
        // This cell gets a style attribute only in RTL mode, and neither q nor o is called for it.
        output.WriteStartElementLocalName("td");
        XsltLibrary runtimeXsltFunctions3 = runtime.XsltFunctions;
        double equalOperator3 = 0;
        IList<XPathItem> vernacularRtl3 = prmVernacularRTL(runtime);
        yesValue3 = XmlQueryItemSequence.CreateOrReuse(yesValue3, XmlILStorageConverter.StringToAtomicValue("Y", 1, runtime));
        Boolean cond5 = runtimeXsltFunctions3.EqualityOperator(equalOperator3, vernacularRtl3, yesValue3);
        if (cond5) {
            output.WriteStartAttributeUnchecked("style");
            output.WriteStringUnchecked("direction:ltr");
            output.WriteEndAttributeUnchecked();
        }
        // Every name-37 child is cloned into one sequence in document order and handed to t in a
        // single call, so t receives them together.
        nestedSteps = XmlQueryNodeSequence.CreateOrReuse(nestedSteps);
        iter8.Create(context, runtime.GetAtomizedName(37), runtime.GetAtomizedName(1));
        while (iter8.MoveNext()) {
            nestedSteps.AddClone(iter8.Current);
        }
        t(runtime, nestedSteps);
        // These close the td, tr, table and span in the reverse of the order they were opened.
        output.WriteEndElement();
        output.WriteEndElementUnchecked("tr");
        output.WriteEndElementUnchecked("table");
        output.WriteEndElement();
    }

    /// <summary>
    /// Writes the sentence explaining why a rule did not apply because of exception features. The
    /// first part lists the stem's features, or says it has none. The second part lists the
    /// features the rule needs, with WriteListSeparator placing separators and a closing ".".
    /// </summary>
    private static void WriteExceptionFeaturesReason(XmlQueryRuntime runtime, XPathNavigator reason) {
        ElementContentIterator iter1 = default(ElementContentIterator);
        NodeKindContentIterator iter2 = default(NodeKindContentIterator);
        XmlQueryNodeSequence stemFeatures = null;
        ElementContentIterator iter3 = default(ElementContentIterator);
        XmlQueryItemSequence andSeparator = null;
        XmlQueryNodeSequence requiredFeatures = null;
        ElementContentIterator iter4 = default(ElementContentIterator);
        XmlQueryNodeSequence separator = null;
        ElementContentIterator iter5 = default(ElementContentIterator);
        ElementContentIterator iter6 = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        // hasFeatures is true when any name-45 child has at least one element child; name-45
        // children that hold only text count as no features.
        bool hasFeatures = false;
        iter1.Create(reason, runtime.GetAtomizedName(45), runtime.GetAtomizedName(1));
        while (iter1.MoveNext()) {
            iter2.Create(iter1.Current, XPathNodeType.Element);
            if (iter2.MoveNext()) {
                hasFeatures = true;
                break;
            }
        }
        if (!hasFeatures) {
            output.WriteString("The stem does not have any ");
            output.WriteString("exception features");
            // The comma ends the first clause, so the fixed " but this rule only applies" clause
            // can follow in either branch.
            output.WriteString(",");
        } else {
            output.WriteString("The stem has the following ");
            output.WriteString("exception features");
            output.WriteString(": ");
            stemFeatures = XmlQueryNodeSequence.CreateOrReuse(stemFeatures);
            iter3.Create(reason, runtime.GetAtomizedName(45), runtime.GetAtomizedName(1));
            while (iter3.MoveNext()) {
                stemFeatures.AddClone(iter3.Current);
            }
            // position is the 1-based count passed to WriteListSeparator, while index is the
            // 0-based offset into the sequence.
            int position = 0;
            int index = -1;
            // The value written for each item is the string value of the name-45 child itself,
            // followed at once by its separator.
            while (++index < stemFeatures.Count) {
                XPathNavigator stemFeature = stemFeatures[index];
                position++;
                output.WriteString(stemFeature.Value);
                // WriteListSeparator gets the 1-based position, the total and the separators
                // " and " and ",". For example, with 3 features it is called with (1,3), (2,3) and
                // (3,3), which lets it choose the separator for each position.
                WriteListSeparator(runtime, (double)position, XsltConvert.ToDouble(stemFeatures.Count), andSeparator = XmlQueryItemSequence.CreateOrReuse(andSeparator, XmlILStorageConverter.StringToAtomicValue(" and ", 1, runtime)), ",");
            }
        }
        // This clause is written in every case, after either form of the first clause.
        output.WriteString(" but this rule only applies when the stem has at least one of the following ");
        output.WriteString("exception features");
        output.WriteString(": ");
        requiredFeatures = XmlQueryNodeSequence.CreateOrReuse(requiredFeatures);
        // The required features are the name-46 children, collected in document order; if there
        // are none, the sentence ends after ": ".
        iter4.Create(reason, runtime.GetAtomizedName(46), runtime.GetAtomizedName(1));
        while (iter4.MoveNext()) {
            requiredFeatures.AddClone(iter4.Current);
        }
        // Example: with two required features, each gets its value followed by WriteListSeparator,
        // called with (1,2) and then (2,2), and "." is the closing text.
        int position0 = 0;
        int index0 = -1;
        while (++index0 < requiredFeatures.Count) {
            XPathNavigator requiredFeature = requiredFeatures[index0];
            position0++;
            output.WriteString(requiredFeature.Value);
            // StartRtfConstruction replaces output with a fragment writer, so the separator text
            // below goes into a fragment and not into the page. EndRtfConstruction gives back the
            // page writer; without it, later writes would stay in the fragment. The string passed
            // is only the base URI for the fragment.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl", out output);
            // The check of the name-44 child elements depends only on reason, yet it is run again
            // for every feature; the first child whose value is "required" wins.
            bool isRequired = false;
            iter5.Create(reason, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
            while (iter5.MoveNext()) {
                if (string.Equals(iter5.Current.Value, "required")) {
                    isRequired = true;
                    break;
                }
            }
            // If attribute 44 is "required", the separator is " and "; if it is "excluded", the
            // separator is " or ". Any other value gives an empty fragment, so WriteListSeparator
            // gets no joining word.
            if (isRequired) {
                output.WriteStringUnchecked(" and ");
            } else {
                bool isExcluded = false;
                iter6.Create(reason, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
                while (iter6.MoveNext()) {
                    if (string.Equals(iter6.Current.Value, "excluded")) {
                        isExcluded = true;
                        break;
                    }
                }
                if (isExcluded) {
                    output.WriteStringUnchecked(" or ");
                }
            }
            // The finished fragment is wrapped as a node sequence, which is reused, and passed to
            // WriteListSeparator as its joining text.
            separator = XmlQueryNodeSequence.CreateOrReuse(separator, runtime.EndRtfConstruction(out output));
            WriteListSeparator(runtime, (double)position0, XsltConvert.ToDouble(requiredFeatures.Count), separator, ".");
        }
    }

    /// <summary>
    /// Builds the outer borderless table. It starts from the document root, takes every name-31
    /// child of each name-0 root element, and renders each one as a row through WriteOuterTableRow,
    /// whatever the context node was.
    /// </summary>
    private static void WriteOuterTable(XmlQueryRuntime runtime, XPathNavigator context) {
        XPathNavigator root = null;
        ElementContentIterator iter1 = default(ElementContentIterator);
        ElementContentIterator iter2 = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        output.WriteStartElementLocalName("table");
        output.WriteStartAttributeUnchecked("border");
        output.WriteStringUnchecked("0");
        output.WriteEndAttributeUnchecked();
        // The navigator is moved to the document root, so the row search always starts at the top
        // of the document, wherever the context node was.
        root = SyncToNavigator(root, context);
        root.MoveToRoot();
        // The search has two levels: name-0 elements directly under the root, then their name-31
        // children. Each match becomes one row, in document order.
        iter1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
        while (iter1.MoveNext()) {
            iter2.Create(iter1.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
            while (iter2.MoveNext()) {
                WriteOuterTableRow(runtime, iter2.Current);
            }
        }
        // This closes the borderless table; if nothing matched, the table is left empty.
        output.WriteEndElement();
    }

    /// <summary>
    /// Renders one row containing a bordered table with one top-aligned cell for each name-47
    /// child, each drawn by WriteSuccessfulStep. With no such children the inner row is empty.
    /// </summary>
    private static void WriteOuterTableRow(XmlQueryRuntime runtime, XPathNavigator context) {
        ElementContentIterator iter1 = default(ElementContentIterator);
        XmlQueryOutput output = runtime.Output;
        // The nesting is tr, then td, then a table with border 1, then one tr; the closing calls
        // at the end must mirror this order.
        output.WriteStartElementLocalName("tr");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("td");
        output.StartElementContentUnchecked();
        output.WriteStartElementUnchecked("table");
        output.WriteStartAttributeUnchecked("border");
        output.WriteStringUnchecked("1");
        output.WriteEndAttributeUnchecked();
        output.WriteStartElementLocalName("tr");
        // Each name-47 child gets its own cell in the single inner row, so the steps appear side
        // by side.
        iter1.Create(context, runtime.GetAtomizedName(47), runtime.GetAtomizedName(1));
        while (iter1.MoveNext()) {
            output.WriteStartElementLocalName("td");
            // Top alignment keeps steps of different heights lined up at the top of the row.
            output.WriteStartAttributeUnchecked("valign");
            output.WriteStringUnchecked("top");
            output.WriteEndAttributeUnchecked();
            // WriteSuccessfulStep writes the whole cell content, and the end call after it closes
            // the td.
            WriteSuccessfulStep(runtime, iter1.Current);
            output.WriteEndElement();
        }
        // The closing order is the inner tr, the bordered table, the td and then the outer tr.
        output.WriteEndElement();
        output.WriteEndElementUnchecked("table");
        output.WriteEndElementUnchecked("td");
        output.WriteEndElement();
    }
}
