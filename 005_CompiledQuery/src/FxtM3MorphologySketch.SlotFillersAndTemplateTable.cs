public static partial class FxtM3MorphologySketch {

    /// <summary>
    /// Writes the section for the morphemes that fill one inflectional slot. Its depth follows
    /// iSubcatLevel: 0 gives section4, 1 gives section5, 2 gives section6, and any other value
    /// gives a bulleted list item. Each form writes the same id, title, description paragraph and
    /// filler content, so a change to one branch usually needs the same change in the other three.
    /// </summary>
    private static void WriteInflSlotFillersSection(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator context, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> slots, System.Xml.XPath.XPathNavigator sPOSName, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sPOSId, System.Xml.XPath.XPathNavigator iSubcatLevel, System.Xml.XPath.XPathNavigator pos) {
        // Every iterator, navigator and node sequence for all four layouts is declared here with a
        // default value and numbered 0 to 3 by branch. Only the set for the chosen level is used,
        // and each iterator gets Create before its first MoveNext, so no iterator is read in its
        // default state.
        System.Xml.XPath.XPathNavigator idNavigator0 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator titleIterator0 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionTest0 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionScan0 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionValue0 = default(System.Xml.Xsl.Runtime.ElementContentIterator), slotNameIterator0 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence idSequence0 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator idNode0 = default(System.Xml.XPath.XPathNavigator), idNavigator1 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator titleIterator1 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionTest1 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionScan1 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionValue1 = default(System.Xml.Xsl.Runtime.ElementContentIterator), slotNameIterator1 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence idSequence1 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator idNode1 = default(System.Xml.XPath.XPathNavigator), idNavigator2 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator titleIterator2 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionTest2 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionScan2 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionValue2 = default(System.Xml.Xsl.Runtime.ElementContentIterator), slotNameIterator2 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence idSequence2 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator idNode2 = default(System.Xml.XPath.XPathNavigator), idNavigator3 = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator titleIterator3 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionTest3 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionScan3 = default(System.Xml.Xsl.Runtime.ElementContentIterator), descriptionValue3 = default(System.Xml.Xsl.Runtime.ElementContentIterator), slotNameIterator3 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence idSequence3 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.XPath.XPathNavigator idNode3 = default(System.Xml.XPath.XPathNavigator);
        // All four layouts write through this one output object. Each branch closes, in reverse
        // order, every element it opens, so the caller gets back the same open element it had
        // before the call.
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // iSubcatLevel is converted to a number before comparing, so "0" and "0.0" both pick
        // section4. Text that is not a number becomes NaN, matches none of 0, 1 or 2, and falls
        // through to the list-item form.
        if ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(iSubcatLevel.Value) == 0.0)) {

            // <xsl:element name="section4">
            output.WriteStartElementLocalName("section4");

            // <xsl:attribute name="id">
            output.WriteStartAttributeUnchecked("id");
            // The id is this prefix followed by the context node's attribute value, so other
            // sections can link to it. If the attribute is missing, the id is the bare prefix, and
            // two such slots would share one id.
            output.WriteStringUnchecked("sInflSlotFillers.");
            // The id value is written through an alias of the same output, between the attribute
            // start and WriteEndAttributeUnchecked, so it joins the prefix inside one id
            // attribute.
            System.Xml.Xsl.Runtime.XmlQueryOutput idOutput0 = output;
            // MoveToAttribute is called on the navigator that SyncToNavigator returns for context,
            // not on context itself. The same attribute, under names 11 and 1, is looked up again
            // further down for dy, so the id text and the node passed to dy come from one
            // attribute.
            idNavigator0 = SyncToNavigator(idNavigator0, context);
            // Example: an attribute value of 42 gives id "sInflSlotFillers.42", and the same value
            // gives the same id at every depth, so a link built from that prefix and the value
            // reaches the section whatever its level.
            idOutput0.WriteStringUnchecked((idNavigator0.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNavigator0.Value : ""));
            output.WriteEndAttributeUnchecked();

            // <xsl:element name="secTitle">
            output.WriteStartElementLocalName("secTitle");
            System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime0 = runtime;
            System.Xml.Xsl.Runtime.XmlQueryRuntime rtfRuntime0 = runtime;
            // Only the first child element of context under name 38 is read. A slot with two such
            // children shows the first one's text and ignores the rest.
            titleIterator0.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
            // The slot name is wrapped as a text fragment before bo renders it as the title. A
            // slot with no name element passes an empty string, which gives an empty title.
            bo(titleRuntime0, rtfRuntime0.TextRtfConstruction((titleIterator0.MoveNext() ? titleIterator0.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
            // secTitle is closed before the paragraph opens, so whatever bo writes for the title
            // and the description paragraph become siblings inside section4.
            output.WriteEndElement();
            // The paragraph is opened with the unchecked writer and closed by
            // WriteEndElementUnchecked("p") further down. The two names must match, since neither
            // call checks them against each other.
            output.WriteStartElementUnchecked("p");
            // This iterator decides only whether to try the description at all. Example: a first
            // description value "Marks past time." passes the test, an empty value fails it, and a
            // slot with no description child fails it too, because the fallback is "".
            descriptionTest0.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
            // The flag records whether the description path wrote into the paragraph. It alone
            // decides whether the default sentence runs, so exactly one of the two fills the
            // paragraph.
            bool wroteDescription0 = false;
            // The description is tried only when the first description element has non-empty text.
            // An empty or absent first value always leads to the default sentence below.
            if (((descriptionTest0.MoveNext() ? descriptionTest0.Current.Value : "").Length > 0)) {
                // The scan uses a fresh iterator that starts at the first description child again,
                // so the "***" check also covers the value the length test has just read. Example:
                // a single value "***" passes the length test, the scan finds nothing to write,
                // and the default sentence follows.
                descriptionScan0.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                // The scan stops at the first description value other than the "***" marker and
                // writes one description at most. If every value is "***", nothing is written here
                // and the default sentence is used.
                while (descriptionScan0.MoveNext()) {
                    // string.Equals on two strings compares them ordinally and exactly, so only
                    // the three-character "***" is skipped. Values such as "** *" or "*** " count
                    // as real descriptions.
                    if (!string.Equals(descriptionScan0.Current.Value, "***")) {
                        // Element content must be started explicitly after attributes are written.
                        // Each path that writes text into the paragraph calls this exactly once,
                        // and only on the path it takes.
                        output.StartElementContentUnchecked();
                        System.Xml.Xsl.Runtime.XmlQueryOutput descriptionOutput0 = output;
                        // A third iterator is created from the start, independent of where the
                        // scan stands, to fetch the value that gets written.
                        descriptionValue0.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                        // This writes the first description element's value, read again from the
                        // start, not the value the scan stopped on.
                        descriptionOutput0.WriteStringUnchecked((descriptionValue0.MoveNext() ? descriptionValue0.Current.Value : ""));
                        // Setting the flag before the break stops the default sentence from also
                        // writing into the paragraph.
                        wroteDescription0 = true;
                        // The break ends the scan after the first write, so
                        // StartElementContentUnchecked runs once even when several description
                        // values qualify.
                        break;
                    }
                }
            }
            // Default text used when no description was written. Example: for a slot named "Tense"
            // it reads "These are the morphemes in the Tense slot."
            if (!wroteDescription0) {
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("These are the morphemes in the ");
                System.Xml.Xsl.Runtime.XmlQueryOutput slotOutput0 = output;
                // The slot name is read again with a new iterator under the same name used for the
                // title, so the title and the sentence show the same text. Example: a slot with no
                // name child gives "These are the morphemes in the  slot." with two spaces.
                slotNameIterator0.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                slotOutput0.WriteStringUnchecked((slotNameIterator0.MoveNext() ? slotNameIterator0.Current.Value : ""));
                output.WriteStringUnchecked(" slot.");
            }
            // Reached on both paths, after either the description or the default sentence, so the
            // paragraph is always closed and never left empty.
            output.WriteEndElementUnchecked("p");
            System.Xml.Xsl.Runtime.XmlQueryRuntime fillerRuntime0 = runtime;
            // Collects at most one node, the context's id attribute, for dy. If the attribute is
            // absent, dy gets an empty sequence.
            idSequence0 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(idSequence0);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence idTarget0 = idSequence0;
            // A separate navigator is synced to context here, apart from idNavigator0, and is
            // moved to the same attribute that produced the id text. The id in the heading and the
            // node handed to dy therefore always agree.
            idNode0 = SyncToNavigator(idNode0, context);
            if (idNode0.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                // Only on a successful move does the sequence get a node, so dy sees either one
                // attribute node or an empty sequence, never more than one.
                idTarget0.AddClone(idNode0);
                idTarget0 = idSequence0;
            }
            // The filler content is written inside the open section, before it is closed on the
            // next line.
            dy(fillerRuntime0, idSequence0);
            // Closes section4 only after dy returns, so all the filler content sits inside the
            // section, after its title and paragraph.
            output.WriteEndElement();

            // </xsl:element>
        }
        else {
            // Level 1 has the same layout as level 0, one heading level deeper.
            if ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(iSubcatLevel.Value) == 1.0)) {

                // <xsl:element name="section5">
                output.WriteStartElementLocalName("section5");

                // <xsl:attribute name="id">
                output.WriteStartAttributeUnchecked("id");
                // Same prefix and attribute as level 0, so links to a slot's filler section
                // resolve the same way at depth 1.
                output.WriteStringUnchecked("sInflSlotFillers.");
                System.Xml.Xsl.Runtime.XmlQueryOutput idOutput1 = output;
                idNavigator1 = SyncToNavigator(idNavigator1, context);
                idOutput1.WriteStringUnchecked((idNavigator1.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNavigator1.Value : ""));
                output.WriteEndAttributeUnchecked();

                // <xsl:element name="secTitle">
                output.WriteStartElementLocalName("secTitle");
                System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime1 = runtime;
                System.Xml.Xsl.Runtime.XmlQueryRuntime rtfRuntime1 = runtime;
                titleIterator1.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                // The title goes through bo exactly as at level 0, read from the first child under
                // name 38.
                bo(titleRuntime1, rtfRuntime1.TextRtfConstruction((titleIterator1.MoveNext() ? titleIterator1.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
                output.WriteEndElement();
                output.WriteStartElementUnchecked("p");
                descriptionTest1.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                bool wroteDescription1 = false;
                // Same rule as level 0: only a non-empty first description value leads to the
                // "***" scan.
                if (((descriptionTest1.MoveNext() ? descriptionTest1.Current.Value : "").Length > 0)) {
                    descriptionScan1.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                    while (descriptionScan1.MoveNext()) {
                        if (!string.Equals(descriptionScan1.Current.Value, "***")) {
                            output.StartElementContentUnchecked();
                            System.Xml.Xsl.Runtime.XmlQueryOutput descriptionOutput1 = output;
                            descriptionValue1.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                            descriptionOutput1.WriteStringUnchecked((descriptionValue1.MoveNext() ? descriptionValue1.Current.Value : ""));
                            wroteDescription1 = true;
                            break;
                        }
                    }
                }
                // At this level the default sentence carries no surrounding whitespace, unlike
                // levels 2 and the list form.
                if (!wroteDescription1) {
                    output.StartElementContentUnchecked();
                    output.WriteStringUnchecked("These are the morphemes in the ");
                    System.Xml.Xsl.Runtime.XmlQueryOutput slotOutput1 = output;
                    slotNameIterator1.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    slotOutput1.WriteStringUnchecked((slotNameIterator1.MoveNext() ? slotNameIterator1.Current.Value : ""));
                    output.WriteStringUnchecked(" slot.");
                }
                output.WriteEndElementUnchecked("p");
                System.Xml.Xsl.Runtime.XmlQueryRuntime fillerRuntime1 = runtime;
                idSequence1 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(idSequence1);
                System.Xml.Xsl.Runtime.XmlQueryNodeSequence idTarget1 = idSequence1;
                idNode1 = SyncToNavigator(idNode1, context);
                if (idNode1.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    idTarget1.AddClone(idNode1);
                    idTarget1 = idSequence1;
                }
                // dy writes into the open section5, after the paragraph.
                dy(fillerRuntime1, idSequence1);
                // Closes section5. This is the only end call left once the paragraph is closed.
                output.WriteEndElement();

                // </xsl:element>
            }
            else {
                // Level 2 has the same layout again. Its default sentence carries a leading
                // newline and tabs, plus trailing ones, which go into the output as written.
                if ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(iSubcatLevel.Value) == 2.0)) {

                    // <xsl:element name="section6">
                    output.WriteStartElementLocalName("section6");

                    // <xsl:attribute name="id">
                    output.WriteStartAttributeUnchecked("id");
                    // Same id prefix and attribute lookup as the shallower levels.
                    output.WriteStringUnchecked("sInflSlotFillers.");
                    System.Xml.Xsl.Runtime.XmlQueryOutput idOutput2 = output;
                    idNavigator2 = SyncToNavigator(idNavigator2, context);
                    idOutput2.WriteStringUnchecked((idNavigator2.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNavigator2.Value : ""));
                    output.WriteEndAttributeUnchecked();

                    // <xsl:element name="secTitle">
                    output.WriteStartElementLocalName("secTitle");
                    System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime2 = runtime;
                    System.Xml.Xsl.Runtime.XmlQueryRuntime rtfRuntime2 = runtime;
                    titleIterator2.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    // Title through bo, read from the first child under name 38, as at levels 0
                    // and 1.
                    bo(titleRuntime2, rtfRuntime2.TextRtfConstruction((titleIterator2.MoveNext() ? titleIterator2.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
                    output.WriteEndElement();
                    output.WriteStartElementUnchecked("p");
                    descriptionTest2.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                    bool wroteDescription2 = false;
                    // The description test, "***" scan and first-value write repeat the level 0
                    // rules unchanged.
                    if (((descriptionTest2.MoveNext() ? descriptionTest2.Current.Value : "").Length > 0)) {
                        descriptionScan2.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                        while (descriptionScan2.MoveNext()) {
                            if (!string.Equals(descriptionScan2.Current.Value, "***")) {
                                output.StartElementContentUnchecked();
                                System.Xml.Xsl.Runtime.XmlQueryOutput descriptionOutput2 = output;
                                descriptionValue2.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                                descriptionOutput2.WriteStringUnchecked((descriptionValue2.MoveNext() ? descriptionValue2.Current.Value : ""));
                                wroteDescription2 = true;
                                break;
                            }
                        }
                    }
                    if (!wroteDescription2) {
                        output.StartElementContentUnchecked();
                        // The leading newline and tabs come before "These are", so the paragraph
                        // text does not start with the word. Anything that compares or trims this
                        // text has to allow for that whitespace.
                        output.WriteStringUnchecked("\n\t\t\t\t\t\t\t\t\t\t\tThese are the morphemes in the ");
                        System.Xml.Xsl.Runtime.XmlQueryOutput slotOutput2 = output;
                        slotNameIterator2.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                        slotOutput2.WriteStringUnchecked((slotNameIterator2.MoveNext() ? slotNameIterator2.Current.Value : ""));
                        // The trailing newline and tabs also become part of the paragraph text,
                        // after "slot.".
                        output.WriteStringUnchecked(" slot.\n\t\t\t\t\t\t\t\t\t\t");
                    }
                    output.WriteEndElementUnchecked("p");
                    System.Xml.Xsl.Runtime.XmlQueryRuntime fillerRuntime2 = runtime;
                    idSequence2 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(idSequence2);
                    System.Xml.Xsl.Runtime.XmlQueryNodeSequence idTarget2 = idSequence2;
                    idNode2 = SyncToNavigator(idNode2, context);
                    if (idNode2.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        idTarget2.AddClone(idNode2);
                        idTarget2 = idSequence2;
                    }
                    // The filler content from dy goes inside section6.
                    dy(fillerRuntime2, idSequence2);
                    // Closes section6, matching the start at the top of this branch.
                    output.WriteEndElement();

                    // </xsl:element>
                }
                else {

                    // <xsl:element name="ul">
                    output.WriteStartElementLocalName("ul");

                    // <xsl:element name="li">
                    output.WriteStartElementLocalName("li");

                    // <xsl:attribute name="id">
                    output.WriteStartAttributeUnchecked("id");
                    // In this form the id goes on the li, not on the ul, so a link to the slot
                    // lands on the list item.
                    output.WriteStringUnchecked("sInflSlotFillers.");
                    System.Xml.Xsl.Runtime.XmlQueryOutput idOutput3 = output;
                    idNavigator3 = SyncToNavigator(idNavigator3, context);
                    idOutput3.WriteStringUnchecked((idNavigator3.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? idNavigator3.Value : ""));
                    output.WriteEndAttributeUnchecked();

                    // <xsl:element name="p">
                    output.WriteStartElementLocalName("p");
                    System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime3 = runtime;
                    System.Xml.Xsl.Runtime.XmlQueryRuntime rtfRuntime3 = runtime;
                    titleIterator3.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    bo(titleRuntime3, rtfRuntime3.TextRtfConstruction((titleIterator3.MoveNext() ? titleIterator3.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
                    // Closes the title paragraph before the description paragraph opens, so the
                    // two never nest.
                    output.WriteEndElement();
                    output.WriteStartElementUnchecked("p");
                    descriptionTest3.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                    bool wroteDescription3 = false;
                    // The same description rules as the section forms decide between the
                    // description and the default sentence.
                    if (((descriptionTest3.MoveNext() ? descriptionTest3.Current.Value : "").Length > 0)) {
                        descriptionScan3.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                        while (descriptionScan3.MoveNext()) {
                            if (!string.Equals(descriptionScan3.Current.Value, "***")) {
                                output.StartElementContentUnchecked();
                                System.Xml.Xsl.Runtime.XmlQueryOutput descriptionOutput3 = output;
                                descriptionValue3.Create(context, runtime.GetAtomizedName(100), runtime.GetAtomizedName(1));
                                descriptionOutput3.WriteStringUnchecked((descriptionValue3.MoveNext() ? descriptionValue3.Current.Value : ""));
                                wroteDescription3 = true;
                                break;
                            }
                        }
                    }
                    if (!wroteDescription3) {
                        output.StartElementContentUnchecked();
                        // Like level 2, this default text keeps its literal newline and tab
                        // whitespace.
                        output.WriteStringUnchecked("\n\t\t\t\t\t\t\t\t\t\t\t\tThese are the morphemes in the ");
                        System.Xml.Xsl.Runtime.XmlQueryOutput slotOutput3 = output;
                        slotNameIterator3.Create(context, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                        slotOutput3.WriteStringUnchecked((slotNameIterator3.MoveNext() ? slotNameIterator3.Current.Value : ""));
                        // The trailing whitespace stays inside the paragraph text, as at level 2.
                        output.WriteStringUnchecked(" slot.\n\t\t\t\t\t\t\t\t\t\t\t");
                    }
                    output.WriteEndElementUnchecked("p");
                    System.Xml.Xsl.Runtime.XmlQueryRuntime fillerRuntime3 = runtime;
                    idSequence3 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(idSequence3);
                    System.Xml.Xsl.Runtime.XmlQueryNodeSequence idTarget3 = idSequence3;
                    idNode3 = SyncToNavigator(idNode3, context);
                    if (idNode3.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        idTarget3.AddClone(idNode3);
                        idTarget3 = idSequence3;
                    }
                    // dy writes into the li, after both paragraphs.
                    dy(fillerRuntime3, idSequence3);
                    // This is the first of two closes: this one ends the li and the next ends the
                    // ul, in reverse order of opening.
                    output.WriteEndElement();

                    // </xsl:element>

                    // </xsl:element>
                    output.WriteEndElement();
                }
            }
        }
    }

    /// <summary>
    /// Writes a two-row stem table. The first row holds headers around a "Stem" heading, and the
    /// second holds cells around an empty stem cell. Columns are mirrored when the vernacular
    /// script runs right to left.
    /// </summary>
    private static void WriteTemplateStemTable(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator context, System.Xml.XPath.XPathNavigator iSubcatLevel) {
        // Eight sequence and iterator pairs, one for each run of cells. Pairs 1 to 4 serve the
        // left-to-right rows and pairs 5 to 8 the right-to-left rows, so only four are used in any
        // call.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes1 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator1 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes2 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator2 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes3 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator3 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes4 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator4 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes5 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator5 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes6 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator6 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes7 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator7 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellNodes8 = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.ElementContentIterator cellIterator8 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;

        // <xsl:element name="table">
        output.WriteStartElementLocalName("table");

        // <xsl:attribute name="border">
        output.WriteStartAttributeUnchecked("border");
        // The border and type attributes are written right after the table starts and before any
        // row, since attributes must come before element content.
        output.WriteStringUnchecked("1");
        output.WriteEndAttributeUnchecked();

        // <xsl:attribute name="type">
        output.WriteStartAttributeUnchecked("type");
        // The type value is the same in both orientations. Only the order of the cell runs in each
        // row changes.
        output.WriteStringUnchecked("tLeftOffset");
        output.WriteEndAttributeUnchecked();
        int index;
        // Right-to-left applies if any returned value is exactly "1". Example: values "0" and "1"
        // give right-to-left, and an empty list gives left-to-right.
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> vernRightToLeft = bVernRightToLeft(runtime);
        bool isRightToLeft = false;
        // The loop stops at the first "1". The result depends on whether any value matches, not on
        // the order of the values.
        for (index = 0; index < vernRightToLeft.Count; index++) {
            if (string.Equals(vernRightToLeft[index].Value, "1")) {
                isRightToLeft = true;
                break;
            }
        }
        // In left-to-right order, the 104 children come before the stem column and the 103
        // children after it.
        if (!isRightToLeft) {

            // <xsl:element name="tr">
            output.WriteStartElementLocalName("tr");
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime1 = runtime;
            // Each run collects all matching children of context, in document order, before ei or
            // ef is called. With no children under name 104, an empty sequence is still passed and
            // the row still gets its Stem header.
            cellNodes1 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes1);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget1 = cellNodes1;
            cellIterator1.Create(context, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
            while (cellIterator1.MoveNext()) {
                cellTarget1.AddClone(cellIterator1.Current);
                cellTarget1 = cellNodes1;
            }
            // ei writes header cells and ef writes body cells. Both rows must use the same child
            // order, or headers and cells will not line up.
            ei(rowRuntime1, cellNodes1);

            // <xsl:element name="th">
            output.WriteStartElementLocalName("th");
            // The Stem header sits between what ei writes for the sequence under name 104 and what
            // it writes for the one under name 103. That middle position must match the empty td
            // in the next row.
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Stem");
            output.WriteEndElement();
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime2 = runtime;
            cellNodes2 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes2);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget2 = cellNodes2;
            // The run after the stem column uses children under name 103, collected the same way
            // as the run before it.
            cellIterator2.Create(context, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
            while (cellIterator2.MoveNext()) {
                cellTarget2.AddClone(cellIterator2.Current);
                cellTarget2 = cellNodes2;
            }
            ei(rowRuntime2, cellNodes2);

            // </xsl:element>
            output.WriteEndElement();

            // <xsl:element name="tr">
            output.WriteStartElementLocalName("tr");
            // The second row rebuilds the sequence under name 104 with its own iterator, in the
            // same child order as the header row, so the columns stay aligned.
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime3 = runtime;
            cellNodes3 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes3);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget3 = cellNodes3;
            cellIterator3.Create(context, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
            while (cellIterator3.MoveNext()) {
                cellTarget3.AddClone(cellIterator3.Current);
                cellTarget3 = cellNodes3;
            }
            // ef receives the same nodes that ei received for this side of the stem, in the same
            // order.
            ef(rowRuntime3, cellNodes3);

            // <xsl:element name="td">
            output.WriteStartElementLocalName("td");
            output.StartElementContentUnchecked();
            // Written raw so the entity reaches the output as a reference instead of escaped text.
            // This keeps the empty stem cell from collapsing, so whatever reads the output must
            // accept that entity.
            output.WriteRawUnchecked("&nbsp;");
            output.WriteEndElement();
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime4 = runtime;
            cellNodes4 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes4);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget4 = cellNodes4;
            // The sequence under name 103 is collected again for the body row, matching the header
            // row's run after the stem.
            cellIterator4.Create(context, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
            while (cellIterator4.MoveNext()) {
                cellTarget4.AddClone(cellIterator4.Current);
                cellTarget4 = cellNodes4;
            }
            ef(rowRuntime4, cellNodes4);

            // </xsl:element>
            output.WriteEndElement();
        }
        else {

            // <xsl:element name="tr">
            output.WriteStartElementLocalName("tr");
            // Right-to-left mirrors the left-to-right rows. Example: the header row becomes ei
            // over the sequence under name 103, then Stem, then ei over the sequence under name
            // 104.
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime5 = runtime;
            cellNodes5 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes5);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget5 = cellNodes5;
            cellIterator5.Create(context, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
            while (cellIterator5.MoveNext()) {
                cellTarget5.AddClone(cellIterator5.Current);
                cellTarget5 = cellNodes5;
            }
            // The sequence under name 103 is handed to ei first, so its columns end up left of the
            // Stem header.
            ei(rowRuntime5, cellNodes5);

            // <xsl:element name="th">
            output.WriteStartElementLocalName("th");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("Stem");
            output.WriteEndElement();
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime6 = runtime;
            cellNodes6 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes6);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget6 = cellNodes6;
            // The run after the stem column uses children under name 104 here, the reverse of the
            // left-to-right row.
            cellIterator6.Create(context, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
            while (cellIterator6.MoveNext()) {
                cellTarget6.AddClone(cellIterator6.Current);
                cellTarget6 = cellNodes6;
            }
            ei(rowRuntime6, cellNodes6);

            // </xsl:element>
            output.WriteEndElement();

            // <xsl:element name="tr">
            output.WriteStartElementLocalName("tr");
            // The body row keeps the mirrored order, starting again with the sequence under name
            // 103 so it lines up with the mirrored header row.
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime7 = runtime;
            cellNodes7 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes7);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget7 = cellNodes7;
            cellIterator7.Create(context, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
            while (cellIterator7.MoveNext()) {
                cellTarget7.AddClone(cellIterator7.Current);
                cellTarget7 = cellNodes7;
            }
            ef(rowRuntime7, cellNodes7);

            // <xsl:element name="td">
            output.WriteStartElementLocalName("td");
            output.StartElementContentUnchecked();
            // The same raw entity fills the stem cell in the mirrored row, at the position of the
            // Stem header above it.
            output.WriteRawUnchecked("&nbsp;");
            output.WriteEndElement();
            System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime8 = runtime;
            cellNodes8 = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(cellNodes8);
            System.Xml.Xsl.Runtime.XmlQueryNodeSequence cellTarget8 = cellNodes8;
            // The sequence under name 104 closes the mirrored body row, just as it closes the
            // mirrored header row.
            cellIterator8.Create(context, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
            while (cellIterator8.MoveNext()) {
                cellTarget8.AddClone(cellIterator8.Current);
                cellTarget8 = cellNodes8;
            }
            // This last run completes the second row. The row and then the table are closed after
            // it, in reverse order of opening.
            ef(rowRuntime8, cellNodes8);

            // </xsl:element>
            output.WriteEndElement();
        }

        // </xsl:element>
        output.WriteEndElement();
    }
}
