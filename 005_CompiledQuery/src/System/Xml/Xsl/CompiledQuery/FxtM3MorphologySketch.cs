/*
 * Writes morphology-sketch markup through the XSLT runtime's XmlQueryOutput writer, emitting
 * elements, attributes and text in the exact order the calls are made. The two appendix writers
 * title an appendix from a language-name node and list part-of-speech or morph-type nodes in order
 * of a collated string key. The category appendix then opens a section per part of speech, counts
 * the lexical entries whose msa lookups reach that category, and, when there are any, writes a
 * numbered table of those entries. The remaining methods write single pieces of an entry: a
 * position phrase, a three-row table, and an attaches-to cell.
 */
#pragma warning disable 1591

namespace System.Xml.Xsl.CompiledQuery
{
    public static partial class FxtM3MorphologySketch
    {
        /// <summary>
        /// Emits appendix "aMorphsByCat": a title, a ul built by calling ee on each part of speech,
        /// then one section2 per part of speech in the same sorted order. Each section shows a
        /// count and a table only when at least one lexical entry matches its category. An entry
        /// matches when an msa child that carries the lookup attribute resolves through LookupMsa
        /// to a node whose attribute equals the category id. Every entry is tested twice per
        /// category, once to count and once to build rows, so the cost grows with categories times
        /// entries.
        /// </summary>
        private static void WriteMorphsByCategoryAppendix(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator sLangName)
        {
            // All working iterators, sequences and navigators start as defaults here so that
            // CreateOrReuse, Create and SyncToNavigator can reuse them on every pass of the loops
            // below.
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence indexPosSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator indexPosSortKeys = default(global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator indexPosNameIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence posSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator posSortKeys = default(global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator posNameIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator posCategoryNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator posIdNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator posTitleIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.DodSequenceMerge countMerge = default(global::System.Xml.Xsl.Runtime.DodSequenceMerge);
            global::System.Xml.Xsl.Runtime.ElementContentIterator countMsaIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator countMsaNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator countPosNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence entrySequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator entrySortKeys = default(global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
            global::System.Xml.Xsl.Runtime.DodSequenceMerge entryMerge = default(global::System.Xml.Xsl.Runtime.DodSequenceMerge);
            global::System.Xml.Xsl.Runtime.ElementContentIterator entryMsaIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator entryMsaNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator entryPosNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator entrySortIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence msaSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            global::System.Xml.Xsl.Runtime.ElementContentIterator msaIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator msaNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator msaPosNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
            output.WriteStartElementLocalName("appendix");
            // The id attribute must be written before StartElementContentUnchecked ends the
            // attribute phase; after that only child content is allowed.
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("aMorphsByCat");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(" morphemes by category");
            output.WriteEndElementUnchecked("secTitle");
            // bc receives a text fragment holding "category"; the type appendix passes
            // "morphological type" in the same position.
            bc(runtime, runtime.TextRtfConstruction("category", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
            output.WriteStartElementLocalName("ul");
            // Nodes and sort keys are built in parallel: each AddClone is paired with exactly one
            // AddStringSortKey and FinishSortKeys, so key i belongs to node i when SortByKeys
            // reorders the sequence.
            indexPosSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(indexPosSequence);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence indexPosTarget = indexPosSequence;
            indexPosSortKeys.Create();
            int indexPosIndex;
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> indexPoses = POSes(runtime);
            indexPosIndex = -1;
            global::System.Xml.XPath.XPathNavigator indexPos;
            // Index starts at -1 and is incremented before the bound check, so an empty POSes list
            // exits on the first pass and leaves the ul empty.
            while (true)
            {
                indexPosIndex++;
                if (indexPosIndex >= indexPoses.Count)
                    break;
                indexPos = indexPoses[indexPosIndex];
                indexPosTarget.AddClone(indexPos);
                global::System.Xml.Xsl.Runtime.XmlCollation indexPosCollation = runtime.GetCollation(0);
                indexPosNameIterator.Create(indexPos, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                // A part of speech without the selected child element gets the empty string as its
                // key instead of failing, so it is still listed.
                indexPosSortKeys.AddStringSortKey(indexPosCollation, !indexPosNameIterator.MoveNext() ? "" : indexPosNameIterator.Current.Value);
                indexPosSortKeys.FinishSortKeys();
                indexPosTarget = indexPosSequence;
            }
            indexPosSequence.SortByKeys(indexPosSortKeys.Keys);
            int indexItem = -1;
            global::System.Xml.XPath.XPathNavigator sortedIndexPos;
            while (true)
            {
                indexItem++;
                if (indexItem >= indexPosSequence.Count)
                    break;
                sortedIndexPos = indexPosSequence[indexItem];
                // ee receives the sorted node in both argument positions.
                ee(runtime, sortedIndexPos, sortedIndexPos);
            }
            // Closes the ul opened before the index loop.
            output.WriteEndElement();
            // The part-of-speech list is fetched and sorted again with the same collation and key
            // as the index list, so the sections come out in the same order as the index entries.
            posSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(posSequence);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence posTarget = posSequence;
            posSortKeys.Create();
            int posIndex;
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> poses = POSes(runtime);
            posIndex = -1;
            global::System.Xml.XPath.XPathNavigator pos;
            while (true)
            {
                posIndex++;
                if (posIndex >= poses.Count)
                    break;
                pos = poses[posIndex];
                posTarget.AddClone(pos);
                global::System.Xml.Xsl.Runtime.XmlCollation posCollation = runtime.GetCollation(0);
                posNameIterator.Create(pos, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                posSortKeys.AddStringSortKey(posCollation, !posNameIterator.MoveNext() ? "" : posNameIterator.Current.Value);
                posSortKeys.FinishSortKeys();
                posTarget = posSequence;
            }
            posSequence.SortByKeys(posSortKeys.Keys);
            int posItem = -1;
            while (true)
            {
                posItem++;
                if (posItem >= posSequence.Count)
                    break;
                global::System.Xml.XPath.XPathNavigator category = posSequence[posItem];
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime categoryRuntime = runtime;
                posCategoryNav = SyncToNavigator(posCategoryNav, category);
                // categoryId holds the category's id attribute, or "" if it has none. The match
                // tests below compare it to an attribute of POS nodes reached from entries, so
                // with an empty id only nodes whose attribute is present and empty would match.
                global::System.Xml.XPath.XPathNavigator categoryId = categoryRuntime.TextRtfConstruction(!posCategoryNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : posCategoryNav.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                // The section id joins "aMorphsByCat." and the category id, e.g. an id of "p7"
                // gives "aMorphsByCat.p7"; a missing id gives just "aMorphsByCat.".
                output.WriteStartElementUnchecked("section2");
                output.WriteStartAttributeUnchecked("type");
                output.WriteStringUnchecked("tH2");
                output.WriteEndAttributeUnchecked();
                output.WriteStartAttributeUnchecked("id");
                output.WriteStringUnchecked("aMorphsByCat.");
                global::System.Xml.Xsl.Runtime.XmlQueryOutput idOutput = output;
                // The id attribute is read again on its own navigator, because MoveToAttribute
                // leaves a navigator on the attribute and posCategoryNav was already moved.
                posIdNav = SyncToNavigator(posIdNav, category);
                idOutput.WriteStringUnchecked(!posIdNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : posIdNav.Value);
                output.WriteEndAttributeUnchecked();
                output.WriteStartElementLocalName("secTitle");
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime = runtime;
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime titleRtfRuntime = runtime;
                posTitleIterator.Create(category, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                // The title text comes from the category's first selected child element, or ""
                // when absent, and is handed to bo as a text fragment inside secTitle.
                bo(titleRuntime, titleRtfRuntime.TextRtfConstruction(!posTitleIterator.MoveNext() ? "" : posTitleIterator.Current.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
                output.WriteEndElement();
                // Counting pass: entryCount ends as the number of lexical entries with at least
                // one msa lookup result whose attribute equals categoryId.
                int entryCount = 0;
                int countIndex;
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> countEntries = LexEntries(runtime);
                countIndex = -1;
                global::System.Xml.XPath.XPathNavigator countEntry;
                int countMergedIndex;
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> countMerged;
                global::System.Xml.XPath.XPathNavigator countMergedItem;
                while (true)
                {
                    countIndex++;
                    if (countIndex >= countEntries.Count)
                        break;
                    countEntry = countEntries[countIndex];
                    // The merge is recreated for every entry so that lookup results from the
                    // previous entry do not carry over.
                    countMerge.Create(runtime);
                    countMsaIterator.Create(countEntry, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
                    while (true)
                    {
                        if (!countMsaIterator.MoveNext())
                            break;
                        countMsaNav = SyncToNavigator(countMsaNav, countMsaIterator.Current);
                        // Msa children without the lookup attribute add nothing to the merge.
                        if (countMsaNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
                        {
                            // LookupMsa results for all of the entry's msas are combined by
                            // DodSequenceMerge into one document-ordered list before the category
                            // test.
                            countMerge.AddSequence(LookupMsa(runtime, countEntry, countMsaNav.Value));
                        }
                    }
                    countMerged = countMerge.MergeSequences();
                    countMergedIndex = -1;
                    bool countMatched = false;
                    while (true)
                    {
                        countMergedIndex++;
                        if (countMergedIndex >= countMerged.Count)
                            break;
                        countMergedItem = countMerged[countMergedIndex];
                        countPosNav = SyncToNavigator(countPosNav, countMergedItem);
                        // The break stops at the first hit, so an entry counts once however many
                        // of its msas match; an entry with three msas, two of them in this
                        // category, adds 1.
                        if (countPosNav.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)) && string.Equals(countPosNav.Value, categoryId.Value))
                        {
                            countMatched = true;
                            break;
                        }
                    }
                    if (countMatched)
                        entryCount = entryCount + 1;
                }
                double entryCountValue = System.Xml.Xsl.Runtime.XsltConvert.ToDouble(entryCount);
                if (entryCountValue > 0)
                {
                    output.WriteStartElementLocalName("p");
                    // bd receives "subsection" and the entry count.
                    bd(runtime, "subsection", entryCountValue);
                    output.WriteEndElement();
                    output.WriteStartElementLocalName("table");
                    output.WriteStartAttributeUnchecked("type");
                    output.WriteStringUnchecked("tLeftOffset");
                    output.WriteEndAttributeUnchecked();
                    // entryNumber counts rows in sorted order, so the first written row gets 1.
                    int entryNumber = 0;
                    // Row pass: the same match test as the counting pass picks the entries, so the
                    // table holds entryCount rows as long as the two tests stay identical.
                    entrySequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(entrySequence);
                    global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence entryTarget = entrySequence;
                    entrySortKeys.Create();
                    int entryIndex;
                    global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> entries = LexEntries(runtime);
                    entryIndex = -1;
                    global::System.Xml.XPath.XPathNavigator entry;
                    int entryMergedIndex;
                    global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> entryMerged;
                    global::System.Xml.XPath.XPathNavigator entryMergedItem;
                    while (true)
                    {
                        entryIndex++;
                        if (entryIndex >= entries.Count)
                            break;
                        entry = entries[entryIndex];
                        entryMerge.Create(runtime);
                        entryMsaIterator.Create(entry, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
                        while (true)
                        {
                            if (!entryMsaIterator.MoveNext())
                                break;
                            entryMsaNav = SyncToNavigator(entryMsaNav, entryMsaIterator.Current);
                            if (entryMsaNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
                            {
                                entryMerge.AddSequence(LookupMsa(runtime, entry, entryMsaNav.Value));
                            }
                        }
                        entryMerged = entryMerge.MergeSequences();
                        entryMergedIndex = -1;
                        bool entryMatched = false;
                        while (true)
                        {
                            entryMergedIndex++;
                            if (entryMergedIndex >= entryMerged.Count)
                                break;
                            entryMergedItem = entryMerged[entryMergedIndex];
                            entryPosNav = SyncToNavigator(entryPosNav, entryMergedItem);
                            if (entryPosNav.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)) && string.Equals(entryPosNav.Value, categoryId.Value))
                            {
                                entryMatched = true;
                                break;
                            }
                        }
                        // Non-matching entries skip both AddClone and the sort key, which keeps
                        // nodes and keys aligned.
                        if (!entryMatched)
                            continue;
                        entryTarget.AddClone(entry);
                        global::System.Xml.Xsl.Runtime.XmlCollation entryCollation = runtime.GetCollation(0);
                        // Entries are sorted by a different child element than the part-of-speech
                        // name key used above; an entry without it sorts with the empty string.
                        entrySortIterator.Create(entry, runtime.GetAtomizedName(113), runtime.GetAtomizedName(1));
                        entrySortKeys.AddStringSortKey(entryCollation, !entrySortIterator.MoveNext() ? "" : entrySortIterator.Current.Value);
                        entrySortKeys.FinishSortKeys();
                        entryTarget = entrySequence;
                    }
                    entrySequence.SortByKeys(entrySortKeys.Keys);
                    int entryItem = -1;
                    while (true)
                    {
                        entryItem++;
                        if (entryItem >= entrySequence.Count)
                            break;
                        global::System.Xml.XPath.XPathNavigator sortedEntry = entrySequence[entryItem];
                        // Numbering follows the sorted order rather than the order LexEntries
                        // returned, e.g. entries fetched as C, A, B are numbered A=1, B=2, C=3.
                        entryNumber = entryNumber + 1;
                        global::System.Xml.Xsl.Runtime.XmlQueryRuntime entryRuntime = runtime;
                        global::System.Xml.XPath.XPathNavigator entryNode = sortedEntry;
                        // The number is converted to double before it is passed to
                        // WriteMorphemeRow.
                        double entryNumberValue = System.Xml.Xsl.Runtime.XsltConvert.ToDouble(entryNumber);
                        // msaSequence is reset for each row and collects only those msa children
                        // of this entry whose own lookup reaches the category, so an entry with
                        // msas in two categories passes only the matching ones here.
                        msaSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(msaSequence);
                        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence msaTarget = msaSequence;
                        msaIterator.Create(sortedEntry, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
                        while (true)
                        {
                            if (!msaIterator.MoveNext())
                                break;
                            msaNav = SyncToNavigator(msaNav, msaIterator.Current);
                            if (msaNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
                            {
                                int msaPosIndex;
                                // Here LookupMsa is given the msa child as its context node, and
                                // the results of each msa are tested on their own rather than
                                // merged.
                                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> msaPoses = LookupMsa(runtime, msaIterator.Current, msaNav.Value);
                                msaPosIndex = -1;
                                bool msaMatched = false;
                                while (true)
                                {
                                    msaPosIndex++;
                                    if (msaPosIndex >= msaPoses.Count)
                                        break;
                                    global::System.Xml.XPath.XPathNavigator msaPos = msaPoses[msaPosIndex];
                                    msaPosNav = SyncToNavigator(msaPosNav, msaPos);
                                    if (msaPosNav.MoveToAttribute(runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)) && string.Equals(msaPosNav.Value, categoryId.Value))
                                    {
                                        msaMatched = true;
                                        break;
                                    }
                                }
                                if (msaMatched)
                                {
                                    // The msa child itself is cloned into the sequence, not the
                                    // looked-up POS node.
                                    msaTarget.AddClone(msaIterator.Current);
                                    msaTarget = msaSequence;
                                }
                            }
                        }
                        // WriteMorphemeRow receives the entry, its 1-based number and the filtered
                        // msa children.
                        WriteMorphemeRow(entryRuntime, entryNode, entryNumberValue, msaSequence);
                    }
                    // Closes the table opened for this category.
                    output.WriteEndElement();
                }
                output.WriteEndElementUnchecked("section2");
            }
            // Closes the appendix element opened at the start.
            output.WriteEndElement();
        }

        /// <summary>
        /// Emits appendix "aMorphsByType": a title, a ul of morph types sorted by their name key,
        /// where each type with a nonzero count becomes an li holding a genericRef and the count in
        /// parentheses, then es output, all inside the appendix.
        /// </summary>
        private static void WriteMorphsByTypeAppendix(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator sLangName)
        {
            global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
            output.WriteStartElementLocalName("appendix");
            output.WriteStartAttributeUnchecked("id");
            output.WriteStringUnchecked("aMorphsByType");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(" morphemes by type");
            output.WriteEndElementUnchecked("secTitle");
            bc(runtime, runtime.TextRtfConstruction("morphological type", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
            output.WriteStartElementLocalName("ul");
            // Same parallel node and sort-key build as in the category appendix: one key is added
            // per cloned type so SortByKeys can reorder the sequence.
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence typeSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            typeSequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(typeSequence);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence typeTarget = typeSequence;
            global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator typeSortKeys = default(global::System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
            typeSortKeys.Create();
            int typeIndex;
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> types = MoMorphTypes(runtime);
            typeIndex = -1;
            global::System.Xml.XPath.XPathNavigator type;
            global::System.Xml.Xsl.Runtime.ElementContentIterator typeNameIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            while (true)
            {
                typeIndex++;
                if (typeIndex >= types.Count)
                    break;
                type = types[typeIndex];
                typeTarget.AddClone(type);
                global::System.Xml.Xsl.Runtime.XmlCollation typeCollation = runtime.GetCollation(0);
                typeNameIterator.Create(type, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                typeSortKeys.AddStringSortKey(typeCollation, !typeNameIterator.MoveNext() ? "" : typeNameIterator.Current.Value);
                typeSortKeys.FinishSortKeys();
                typeTarget = typeSequence;
            }
            typeSequence.SortByKeys(typeSortKeys.Keys);
            int sortedIndex = -1;
            global::System.Xml.XPath.XPathNavigator sortedType;
            global::System.Xml.Xsl.Runtime.ElementContentIterator countIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator morphCount;
            global::System.Xml.XPath.XPathNavigator idNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator titleIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            while (true)
            {
                sortedIndex++;
                if (sortedIndex >= typeSequence.Count)
                    break;
                sortedType = typeSequence[sortedIndex];
                global::System.Xml.Xsl.Runtime.XmlQueryRuntime countRuntime = runtime;
                // The count is the text of a child element of the type, wrapped as a text fragment
                // so that its Value can be converted and printed.
                countIterator.Create(sortedType, runtime.GetAtomizedName(118), runtime.GetAtomizedName(1));
                morphCount = countRuntime.TextRtfConstruction(!countIterator.MoveNext() ? "" : countIterator.Current.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                // A count of "0" hides the type. A missing or non-numeric count converts to NaN,
                // and NaN != 0 is true, so such a type is still listed, e.g. an absent child gives
                // "Name ()." while "12" gives "Name (12).".
                if (System.Xml.Xsl.Runtime.XsltConvert.ToDouble(morphCount.Value) != 0)
                {
                    output.WriteStartElementLocalName("li");
                    output.WriteStartElementLocalName("genericRef");
                    output.WriteStartAttributeUnchecked("gref");
                    // gref joins "aMorphsByType." and the type's id attribute, or "" when it has
                    // none.
                    output.WriteStringUnchecked("aMorphsByType.");
                    global::System.Xml.Xsl.Runtime.XmlQueryOutput idOutput = output;
                    idNav = SyncToNavigator(idNav, sortedType);
                    idOutput.WriteStringUnchecked(!idNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)) ? "" : idNav.Value);
                    output.WriteEndAttributeUnchecked();
                    global::System.Xml.Xsl.Runtime.XmlQueryRuntime titleRuntime = runtime;
                    global::System.Xml.Xsl.Runtime.XmlQueryRuntime titleRtfRuntime = runtime;
                    titleIterator.Create(sortedType, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                    // The link text comes from the type's name child, written through bo inside
                    // genericRef.
                    bo(titleRuntime, titleRtfRuntime.TextRtfConstruction(!titleIterator.MoveNext() ? "" : titleIterator.Current.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
                    output.WriteEndElement();
                    // The count follows the closed genericRef as plain text inside the li, as " ("
                    // + count + ").".
                    output.WriteStringUnchecked(" (");
                    output.WriteStringUnchecked(morphCount.Value);
                    output.WriteStringUnchecked(").");
                    output.WriteEndElement();
                }
            }
            output.WriteEndElement();
            // es runs after the ul is closed but before the appendix is closed, so its output
            // lands inside the appendix.
            es(runtime, sLangName);
            output.WriteEndElement();
        }

        /// <summary>
        /// Writes a phrase chosen by one attribute of current. The value "0" gives "Anywhere
        /// around", "1" "Somewhere after", "2" "Somewhere before", "3" "Adjacent after", "4"
        /// "Adjacent before", and any other value or a missing attribute gives "Undefined!".
        /// </summary>
        private static void WriteAdjacencyPhrase(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator current)
        {
            global::System.Xml.XPath.XPathNavigator anywhereNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator somewhereAfterNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator somewhereBeforeNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator adjacentAfterNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator adjacentBeforeNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
            // Ends the attribute phase of an element the caller has already started; the phrase is
            // written as that element's text content.
            output.StartElementContentUnchecked();
            global::System.Xml.Xsl.Runtime.XmlQueryOutput textOutput = output;
            // Each test syncs its own navigator to current, because a successful MoveToAttribute
            // leaves the navigator on the attribute and a reused one would not start from the
            // element.
            anywhereNav = SyncToNavigator(anywhereNav, current);
            string positionText;
            if (anywhereNav.MoveToAttribute(runtime.GetAtomizedName(120), runtime.GetAtomizedName(1)) && string.Equals(anywhereNav.Value, "0"))
            {
                positionText = "Anywhere around";
            }
            else
            {
                somewhereAfterNav = SyncToNavigator(somewhereAfterNav, current);
                if (somewhereAfterNav.MoveToAttribute(runtime.GetAtomizedName(120), runtime.GetAtomizedName(1)) && string.Equals(somewhereAfterNav.Value, "1"))
                {
                    positionText = "Somewhere after";
                }
                else
                {
                    somewhereBeforeNav = SyncToNavigator(somewhereBeforeNav, current);
                    if (somewhereBeforeNav.MoveToAttribute(runtime.GetAtomizedName(120), runtime.GetAtomizedName(1)) && string.Equals(somewhereBeforeNav.Value, "2"))
                    {
                        positionText = "Somewhere before";
                    }
                    else
                    {
                        adjacentAfterNav = SyncToNavigator(adjacentAfterNav, current);
                        if (adjacentAfterNav.MoveToAttribute(runtime.GetAtomizedName(120), runtime.GetAtomizedName(1)) && string.Equals(adjacentAfterNav.Value, "3"))
                        {
                            positionText = "Adjacent after";
                        }
                        else
                        {
                            adjacentBeforeNav = SyncToNavigator(adjacentBeforeNav, current);
                            if (adjacentBeforeNav.MoveToAttribute(runtime.GetAtomizedName(120), runtime.GetAtomizedName(1)) && string.Equals(adjacentBeforeNav.Value, "4"))
                            {
                                positionText = "Adjacent before";
                            }
                            else
                            {
                                positionText = "Undefined!";
                            }
                        }
                    }
                }
            }
            textOutput.WriteStringUnchecked(positionText);
        }

        /// <summary>
        /// Writes a table of three rows. The first row is written by bw for current and LexEntry
        /// with a sequence holding the value "0". The second passes to bz the merged af results of
        /// every msa item that has the id attribute. The third wraps cb's output for current and
        /// msa in a single td.
        /// </summary>
        private static void WriteEntryCategoryMsaTable(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator current, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> LexEntry, global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> msa)
        {
            global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
            output.WriteStartElementLocalName("table");
            output.WriteStartElementLocalName("tr");
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime rowRuntime = runtime;
            global::System.Xml.XPath.XPathNavigator rowNode = current;
            global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> rowEntries = LexEntry;
            global::System.Xml.Xsl.Runtime.XmlQueryItemSequence zeroSequence = default(global::System.Xml.Xsl.Runtime.XmlQueryItemSequence);
            // A one-item atomic sequence is built from the string "0" and passed to bw as its last
            // argument.
            zeroSequence = global::System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(zeroSequence, global::System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("0", 1, runtime));
            bw(rowRuntime, rowNode, rowEntries, zeroSequence);
            output.WriteEndElement();
            output.WriteStartElementLocalName("tr");
            global::System.Xml.Xsl.Runtime.XmlQueryRuntime categoryRuntime = runtime;
            global::System.Xml.Xsl.Runtime.DodSequenceMerge msaMerge = default(global::System.Xml.Xsl.Runtime.DodSequenceMerge);
            msaMerge.Create(runtime);
            // Msa items without the attribute are skipped; the af results of the rest are merged
            // into one document-ordered list for bz.
            int msaIndex = -1;
            global::System.Xml.XPath.XPathNavigator msaItem;
            global::System.Xml.XPath.XPathNavigator msaNav = default(global::System.Xml.XPath.XPathNavigator);
            while (true)
            {
                msaIndex++;
                if (msaIndex >= msa.Count)
                    break;
                msaItem = msa[msaIndex];
                msaNav = SyncToNavigator(msaNav, msaItem);
                if (msaNav.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)))
                {
                    msaMerge.AddSequence(af(runtime, current, msaNav.Value));
                }
            }
            bz(categoryRuntime, msaMerge.MergeSequences());
            output.WriteEndElement();
            // The last row writes its own td, while the first two rows leave the cells to bw and
            // bz.
            output.WriteStartElementUnchecked("tr");
            output.WriteStartElementLocalName("td");
            cb(runtime, current, msa);
            output.WriteEndElement();
            output.WriteEndElementUnchecked("tr");
            output.WriteEndElement();
        }

        /// <summary>
        /// Writes the attaches-to content for current. If no child of current has a row grandchild,
        /// it writes plain text: "not applicable" when one of lexEntry's msas resolves through w to
        /// a node whose type attribute equals sClitic, otherwise "Any category". If row
        /// grandchildren exist, it writes a table with one cell per grandchild, each filled by dm.
        /// </summary>
        private static void WriteAttachesToCategories(global::System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, global::System.Xml.XPath.XPathNavigator current, global::System.Xml.XPath.XPathNavigator lexEntry)
        {
            global::System.Xml.Xsl.Runtime.ElementContentIterator childIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator grandchildIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.DodSequenceMerge msaMerge = default(global::System.Xml.Xsl.Runtime.DodSequenceMerge);
            global::System.Xml.Xsl.Runtime.ElementContentIterator msaIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.XPath.XPathNavigator msaNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.XPath.XPathNavigator typeNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator rowParentIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.ElementContentIterator rowIterator = default(global::System.Xml.Xsl.Runtime.ElementContentIterator);
            global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence categorySequence = default(global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
            global::System.Xml.XPath.XPathNavigator categoryNav = default(global::System.Xml.XPath.XPathNavigator);
            global::System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
            // hasRows only records whether at least one grandchild exists anywhere: with two
            // children, the first empty and the second holding one grandchild, the loop breaks on
            // the second child with hasRows true.
            bool hasRows = false;
            childIterator.Create(current, runtime.GetAtomizedName(121), runtime.GetAtomizedName(1));
            while (childIterator.MoveNext())
            {
                grandchildIterator.Create(childIterator.Current, runtime.GetAtomizedName(122), runtime.GetAtomizedName(1));
                if (grandchildIterator.MoveNext())
                {
                    hasRows = true;
                    break;
                }
            }
            if (!hasRows)
            {
                msaMerge.Create(runtime);
                // Each msa child of lexEntry that has the reference attribute contributes its w
                // lookup result; the merge yields one document-ordered list of looked-up nodes.
                msaIterator.Create(lexEntry, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
                while (true)
                {
                    if (!msaIterator.MoveNext())
                        break;
                    msaNav = SyncToNavigator(msaNav, msaIterator.Current);
                    if (msaNav.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1)))
                    {
                        msaMerge.AddSequence(w(runtime, current, msaNav.Value));
                    }
                }
                int typeIndex;
                global::System.Collections.Generic.IList<global::System.Xml.XPath.XPathNavigator> types = msaMerge.MergeSequences();
                typeIndex = -1;
                // When lexEntry has no msa children, or none of them resolves to the clitic type,
                // isClitic stays false and the text becomes "Any category".
                bool isClitic = false;
                while (true)
                {
                    typeIndex++;
                    if (typeIndex >= types.Count)
                        break;
                    global::System.Xml.XPath.XPathNavigator type = types[typeIndex];
                    typeNav = SyncToNavigator(typeNav, type);
                    // sClitic(runtime) is evaluated again for each looked-up node, and the
                    // comparison is an exact ordinal string match.
                    if (typeNav.MoveToAttribute(runtime.GetAtomizedName(62), runtime.GetAtomizedName(1)) && string.Equals(typeNav.Value, sClitic(runtime).Value))
                    {
                        isClitic = true;
                        break;
                    }
                }
                if (isClitic)
                {
                    // Both text branches first call StartElementContentUnchecked, so the caller
                    // must leave an element start tag open; the text goes out through
                    // WriteRawUnchecked, which writes it without escaping.
                    output.StartElementContentUnchecked();
                    output.WriteRawUnchecked("not applicable");
                }
                else
                {
                    output.StartElementContentUnchecked();
                    output.WriteRawUnchecked("Any category");
                }
            }
            else
            {
                // Table path: cellpadding and cellspacing are written as "0" attributes before any
                // rows.
                output.WriteStartElementLocalName("table");
                output.WriteStartAttributeUnchecked("cellpadding");
                output.WriteStringUnchecked("0");
                output.WriteEndAttributeUnchecked();
                output.WriteStartAttributeUnchecked("cellspacing");
                output.WriteStringUnchecked("0");
                output.WriteEndAttributeUnchecked();
                // The children and grandchildren are walked again from the start, and every
                // grandchild under every child becomes its own tr with a single td.
                rowParentIterator.Create(current, runtime.GetAtomizedName(121), runtime.GetAtomizedName(1));
                while (rowParentIterator.MoveNext())
                {
                    rowIterator.Create(rowParentIterator.Current, runtime.GetAtomizedName(122), runtime.GetAtomizedName(1));
                    while (rowIterator.MoveNext())
                    {
                        output.WriteStartElementLocalName("tr");
                        output.WriteStartElementLocalName("td");
                        global::System.Xml.Xsl.Runtime.XmlQueryRuntime cellRuntime = runtime;
                        global::System.Xml.XPath.XPathNavigator cellNode = rowIterator.Current;
                        // categorySequence is reset for each row and holds a clone of that
                        // grandchild's attribute node when present, so dm gets a sequence of zero
                        // or one nodes.
                        categorySequence = global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(categorySequence);
                        global::System.Xml.Xsl.Runtime.XmlQueryNodeSequence categoryTarget = categorySequence;
                        categoryNav = SyncToNavigator(categoryNav, rowIterator.Current);
                        if (categoryNav.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
                        {
                            categoryTarget.AddClone(categoryNav);
                            categoryTarget = categorySequence;
                        }

                        // dm receives the row node, that sequence and the string "Any category".
                        dm(cellRuntime, cellNode, categorySequence, "Any category");
                        output.WriteEndElement();
                        output.WriteEndElement();
                    }
                }

                // Closes the table; the text branches above write no closing element because they
                // only add content to the caller's element.
                output.WriteEndElement();
            }
        }
    }
}
#pragma warning restore 1591
