/*
 * Writes XML output for parts of speech. This covers a list item with a category name and an
 * optional linked morph count, template and filler sections for inflection, and subcategory
 * sections. Values read from input nodes are wrapped as text result-tree fragments before being
 * passed to the short-named helper routines. All markup goes to the streaming runtime.Output, so
 * every start call is paired with an end call inside the same method, and attributes are written
 * before element content. Slot lists are handled either in input order or sorted by an attribute
 * value, using a collation picked from a right-to-left flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.Data.SqlTypes;

public static partial class FxtM3MorphologySketch {

    /// <summary>
    /// Builds a single li for a part of speech. The name comes from the first matching child
    /// element of pos and the id from an attribute of pos. Either one becomes an empty string when
    /// it is absent.
    /// </summary>
    private static void WriteCategoryMorphCountItem(XmlQueryRuntime runtime, XPathNavigator context, XPathNavigator pos) {
        const string baseUri = "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl";
        XmlQueryOutput output = runtime.Output;

        ElementContentIterator names = default(ElementContentIterator);
        names.Create(pos, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
        XPathNavigator posName = runtime.TextRtfConstruction(names.MoveNext() ? names.Current.Value : "", baseUri);

        XPathNavigator idNav = null;
        // idNav is positioned on pos and then moved onto the attribute. When the attribute is
        // missing, posId is an empty text fragment.
        idNav = SyncToNavigator(idNav, pos);
        XPathNavigator posId = runtime.TextRtfConstruction(idNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNav.Value : "", baseUri);

        output.WriteStartElementLocalName("li");

        // The output of ca is diverted into its own fragment instead of going into the li.
        // EndRtfConstruction switches the writer back, and the fragment's string value is then
        // read as the count.
        runtime.StartRtfConstruction(baseUri, out output);
        ca(runtime, context, posId);
        XPathNavigator morphCount = runtime.EndRtfConstruction(out output);

        // Text that is not numeric converts to NaN, and NaN == 0 is false, so such text takes the
        // linked branch. For example, "0" writes only the name, while "3" writes a genericRef with
        // gref "aMorphsByCat.<id>" followed by " (3).".
        if (XsltConvert.ToDouble(morphCount.Value) == 0d) {
            bo(runtime, runtime.TextRtfConstruction(posName.Value, baseUri));
        } else {
            output.WriteStartElementLocalName("genericRef");
            output.WriteStartAttributeUnchecked("gref");
            output.WriteStringUnchecked("aMorphsByCat.");
            output.WriteStringUnchecked(posId.Value);
            output.WriteEndAttributeUnchecked();
            bo(runtime, runtime.TextRtfConstruction(posName.Value, baseUri));
            output.WriteEndElement();
            output.WriteStringUnchecked(" (");
            output.WriteStringUnchecked(morphCount.Value);
            output.WriteStringUnchecked(").");
        }

        output.WriteEndElement();
    }

    /// <summary>
    /// The flag is true as soon as any node returned by bVernRightToLeft has the value "1". It
    /// selects collation 1 instead of collation 0.
    /// </summary>
    private static void ApplyTemplatesToSortedSlots(XmlQueryRuntime runtime, IList<XPathNavigator> Slots) {
        bool rightToLeft = false;
        foreach (XPathNavigator flag in bVernRightToLeft(runtime)) {
            if (string.Equals(flag.Value, "1")) {
                rightToLeft = true;
                break;
            }
        }

        // Each slot is cloned into sortedSlots and gets exactly one string key, which is its
        // attribute value or "" when the attribute is absent. Because clones and keys are added in
        // the same order, SortByKeys can reorder the clones by their keys before eg runs on each
        // one.
        XmlQueryNodeSequence sortedSlots = XmlQueryNodeSequence.CreateOrReuse(null);
        XmlSortKeyAccumulator sortKeys = default(XmlSortKeyAccumulator);
        sortKeys.Create();
        XPathNavigator nameNav = null;
        foreach (XPathNavigator slot in Slots) {
            sortedSlots.AddClone(slot);
            // The collation depends only on rightToLeft, so every key in the sort uses the same
            // collation.
            XmlCollation collation = runtime.GetCollation(rightToLeft ? 1 : 0);
            nameNav = SyncToNavigator(nameNav, slot);
            sortKeys.AddStringSortKey(collation, nameNav.MoveToAttribute(runtime.GetAtomizedName(115), runtime.GetAtomizedName(1)) ? nameNav.Value : "");
            // Closes the key set for the slot just added, keeping the key sets aligned with the
            // cloned nodes.
            sortKeys.FinishSortKeys();
        }
        sortedSlots.SortByKeys(sortKeys.Keys);

        foreach (XPathNavigator slot in sortedSlots) {
            eg(runtime, slot);
        }
    }

    /// <summary>
    /// Applies eh to each slot in the order the list already has, with no sorting.
    /// </summary>
    private static void ApplyTemplatesToSlots(XmlQueryRuntime runtime, IList<XPathNavigator> Slots) {
        foreach (XPathNavigator slot in Slots) {
            eh(runtime, slot);
        }
    }

    private static void WriteInflectionTemplateSections(XmlQueryRuntime runtime, XPathNavigator context, IList<XPathNavigator> sPOSId, XPathNavigator sPOSName, XPathNavigator iSubcatLevel, XPathNavigator pos) {
        XmlQueryOutput output = runtime.Output;
        double level = XsltConvert.ToDouble(iSubcatLevel.Value);
        // Only the first node of sPOSId is used. An empty list gives the id suffix "".
        string firstPosId = sPOSId.Count > 0 ? sPOSId[0].Value : "";

        string sectionName = null;
        // Levels 0 to 3 map to section3 through section6. Any other value, including NaN from text
        // that is not numeric, falls through to the nested ul form.
        if (level == 0d) {
            sectionName = "section3";
        } else if (level == 1d) {
            sectionName = "section4";
        } else if (level == 2d) {
            sectionName = "section5";
        } else if (level == 3d) {
            sectionName = "section6";
        }

        // The section form writes two sibling sections with ids "sInflTemplate.<id>" and
        // "sInflFillers.<id>". The list form writes two li items, and only the filler item carries
        // an id.
        if (sectionName != null) {
            output.WriteStartElementLocalName(sectionName);
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sInflTemplate.");
            output.WriteStringUnchecked(firstPosId);
            output.WriteEndAttributeUnchecked();
            eb(runtime, context, context, iSubcatLevel);
            output.WriteEndElement();

            output.WriteStartElementLocalName(sectionName);
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sInflFillers.");
            output.WriteStringUnchecked(firstPosId);
            output.WriteEndAttributeUnchecked();
            dp(runtime, context, context, iSubcatLevel);
            output.WriteEndElement();
        } else {
            output.WriteStartElementLocalName("ul");
            output.WriteStartElementLocalName("li");
            eb(runtime, context, context, iSubcatLevel);
            output.WriteEndElement();
            output.WriteStartElementLocalName("li");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("sInflFillers.");
            output.WriteStringUnchecked(firstPosId);
            output.WriteEndAttributeUnchecked();
            dp(runtime, context, context, iSubcatLevel);
            output.WriteEndElement();
            output.WriteEndElement();
        }

        // Subcategories are written after the template and filler output in both layouts.
        WriteInflectionSubcategories(runtime, pos, iSubcatLevel, sPOSName, sPOSId);
    }

    /// <summary>
    /// For each child element of pos that has the reference attribute, the matching parts of speech
    /// are looked up and each one is written as a subcategory block. Children without the attribute
    /// are skipped.
    /// </summary>
    private static void WriteInflectionSubcategories(XmlQueryRuntime runtime, XPathNavigator pos, XPathNavigator iSubcatLevel, XPathNavigator sPOSName, IList<XPathNavigator> sPOSId) {
        const string baseUri = "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl";
        XmlQueryOutput output = runtime.Output;

        ElementContentIterator children = default(ElementContentIterator);
        children.Create(pos, runtime.GetAtomizedName(9), runtime.GetAtomizedName(1));
        XPathNavigator refNav = null;
        XPathNavigator idNav = null;

        while (children.MoveNext()) {
            refNav = SyncToNavigator(refNav, children.Current);
            if (!refNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1))) {
                continue;
            }

            IList<XPathNavigator> subcategories = LookupPartOfSpeech(runtime, children.Current, refNav.Value);
            foreach (XPathNavigator subcategory in subcategories) {
                // The level is read again for every subcategory. nextLevel is passed to ec as text
                // that is one higher than a level from 0 to 3. For example, level 2 gives section5
                // and "3", while any other level gives "5" together with the list form.
                double level = XsltConvert.ToDouble(iSubcatLevel.Value);
                idNav = SyncToNavigator(idNav, subcategory);
                string subcategoryId = idNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNav.Value : "";

                string sectionName = null;
                string nextLevel = "5";
                if (level == 0d) {
                    sectionName = "section3";
                    nextLevel = "1";
                } else if (level == 1d) {
                    sectionName = "section4";
                    nextLevel = "2";
                } else if (level == 2d) {
                    sectionName = "section5";
                    nextLevel = "3";
                } else if (level == 3d) {
                    sectionName = "section6";
                    nextLevel = "4";
                }

                if (sectionName != null) {
                    output.WriteStartElementLocalName(sectionName);
                    output.WriteStartAttributeUnchecked("id");
                    output.WriteStringUnchecked("sInflSubcats.");
                    output.WriteStringUnchecked(subcategoryId);
                    output.WriteEndAttributeUnchecked();
                    ec(runtime, subcategory, subcategory, runtime.TextRtfConstruction(nextLevel, baseUri));
                    output.WriteEndElement();
                } else {
                    output.WriteStartElementLocalName("ul");
                    output.WriteStartElementLocalName("li");
                    // Ends the li's attribute stage so the empty genericRef can be written
                    // directly inside it. The ec output then follows the reference within the same
                    // li.
                    output.StartElementContentUnchecked();
                    output.WriteStartElementUnchecked("genericRef");
                    output.WriteStartAttributeUnchecked("gref");
                    output.WriteStringUnchecked("sInflSubcats.");
                    output.WriteStringUnchecked(subcategoryId);
                    output.WriteEndAttributeUnchecked();
                    output.StartElementContentUnchecked();
                    output.WriteEndElementUnchecked("genericRef");
                    ec(runtime, subcategory, subcategory, runtime.TextRtfConstruction(nextLevel, baseUri));
                    output.WriteEndElement();
                    output.WriteEndElement();
                }
            }
        }
    }
}
