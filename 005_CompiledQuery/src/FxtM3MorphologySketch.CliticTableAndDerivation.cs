public static partial class FxtM3MorphologySketch {
    /// <summary>
    /// Writes the clitic table only when iCount is above zero; for zero or a negative count it
    /// writes nothing at all. The header row's column order depends on the right-to-left check. The
    /// clitics are copied into a sequence that is sorted on two string keys. Each sorted clitic,
    /// together with the merged sequence of its attachment targets, is then passed to cm.
    /// </summary>
    private static void WriteCliticTable(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, double iCount, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> Clitics, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sProcliticMorphTypeId, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sEncliticMorphTypeId, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> sCliticMorphTypeId, System.Xml.XPath.XPathNavigator sLangName) {
        // These iterators and accumulators are declared once and reset by their Create calls on
        // each use. The same instances therefore serve every clitic in the loops below.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence sortedClitics = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator sortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.ElementContentIterator firstKeyIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.ElementContentIterator secondKeyIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.DodSequenceMerge targetsMerge = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
        System.Xml.Xsl.Runtime.ElementContentIterator attachIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator attachNavigator = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // A table is written only for a positive count. A count of 0 leaves the output untouched,
        // and the caller gets no empty table.
        if ((iCount > 0)) {
            output.WriteStartElementLocalName("table");
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tLeftOffset");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("border");
            output.WriteStringUnchecked("1");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            // The header row starts here, and its element content is opened only after the
            // language scan below. The scan writes nothing, so the order of output calls stays
            // valid.
            output.WriteStartElementUnchecked("tr");
            int jLoc;
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> langList;
            System.Xml.XPath.XPathNavigator language;
            bool rightToLeft = false;
            // The loop stops at the first item whose string value is exactly "1". For example,
            // values "0", "1" set rightToLeft at the second item. An empty list, or values such as
            // "true" or "01", leave the table left-to-right.
            langList = bVernRightToLeft(runtime);
            jLoc = -1;
            while (true) {
                jLoc = (jLoc + 1);
                if ((jLoc >= langList.Count)) {
                    break;
                }
                language = langList[jLoc];
                if (string.Equals(language.Value, "1")) {
                    rightToLeft = true;
                    break;
                }
            }
            output.StartElementContentUnchecked();
            // The right-to-left header has the same five labels as the else branch in reverse
            // order. If a column is added or moved, both branches must be changed to keep them
            // mirror images.
            if (rightToLeft) {
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Attaches to:");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Category");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Definition");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Gloss");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Form");
                output.WriteEndElementUnchecked("th");
            }
            else {
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Form");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Gloss");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Definition");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Category");
                output.WriteEndElementUnchecked("th");
                output.WriteStartElementUnchecked("th");
                output.StartElementContentUnchecked();
                output.WriteStringUnchecked("Attaches to:");
                output.WriteEndElementUnchecked("th");
            }
            output.WriteEndElementUnchecked("tr");
            // CreateOrReuse starts an empty sequence here because the local is still null. Each
            // clitic is cloned into it, so the sort below reorders the copies and leaves the
            // Clitics list as it was.
            sortedClitics = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(sortedClitics);
            sortKeys.Create();
            int iLoc;
            System.Xml.XPath.XPathNavigator clitic;
            iLoc = -1;
            while (true) {
                iLoc = (iLoc + 1);
                if ((iLoc >= Clitics.Count)) {
                    break;
                }
                clitic = Clitics[iLoc];
                sortedClitics.AddClone(clitic);
                // The primary key is the text of the clitic's first child element with this name.
                // If no such child exists, the empty string is used, so the clitic still gets a
                // key and is not dropped from the table.
                System.Xml.Xsl.Runtime.XmlCollation firstCollation = runtime.GetCollation(0);
                firstKeyIterator.Create(clitic, runtime.GetAtomizedName(113), runtime.GetAtomizedName(1));
                sortKeys.AddStringSortKey(firstCollation, (firstKeyIterator.MoveNext() ? firstKeyIterator.Current.Value : ""));
                System.Xml.Xsl.Runtime.XmlCollation secondCollation = runtime.GetCollation(0);
                // The secondary key comes from a second child element in the same way. It only
                // decides the order of clitics whose primary keys compare equal under collation 0.
                secondKeyIterator.Create(clitic, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
                sortKeys.AddStringSortKey(secondCollation, (secondKeyIterator.MoveNext() ? secondKeyIterator.Current.Value : ""));
                // FinishSortKeys closes the key set for this clitic. This keeps the key sets in
                // step with the AddClone calls, one set per node. If it were skipped, keys would
                // attach to the wrong clitics when sorting.
                sortKeys.FinishSortKeys();
            }
            // After this call, sortedClitics is ordered by the primary key and then the secondary
            // key. It drives the row loop below.
            sortedClitics.SortByKeys(sortKeys.Keys);
            int kLoc;
            kLoc = -1;
            while (true) {
                kLoc = (kLoc + 1);
                if ((kLoc >= sortedClitics.Count)) {
                    break;
                }
                System.Xml.XPath.XPathNavigator sortedClitic;
                sortedClitic = sortedClitics[kLoc];
                // A fresh merge is started for each clitic, so targets never carry over from one
                // clitic to the next.
                targetsMerge.Create(runtime);
                // Each child element with this name may name one attachment target through an
                // attribute. A clitic with no such children hands cm an empty merged sequence.
                attachIterator.Create(sortedClitic, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
                while (true) {
                    if ((attachIterator.MoveNext() == false)) {
                        break;
                    }
                    attachNavigator = SyncToNavigator(attachNavigator, attachIterator.Current);
                    // Children without the attribute are skipped. For each child that has it, the
                    // attribute value is passed to LookupMsa, and the returned sequence is added
                    // to the merge.
                    if (attachNavigator.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1))) {
                        targetsMerge.AddSequence(LookupMsa(runtime, sortedClitic, attachNavigator.Value));
                    }
                }
                // MergeSequences joins all the added sequences into one sequence in document order
                // without duplicates. Two children that point to the same target therefore yield
                // that target only once.
                cm(runtime, sortedClitic, targetsMerge.MergeSequences());
            }
            // This closes the table element opened at the start of the count branch.
            output.WriteEndElement();
        }
    }
    /// <summary>
    /// Writes the derivation chart: rows are source categories and columns are target categories,
    /// both sorted by name. Each cell counts the affix mappings from the row category to the column
    /// category. When there are affixes it then writes the per-pair sections through
    /// WriteDerivationalAffixList.
    /// </summary>
    private static void WriteDerivationChart(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator iCountDerivAffixes, System.Xml.XPath.XPathNavigator sLangName) {
        // Each of the three sorted category lists (header, rows, columns) has its own sequence,
        // sort accumulator and name iterator, and each attribute probe has its own navigator. They
        // are reset with Create or SyncToNavigator before each use.
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence headerPOSes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator headerSortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.ElementContentIterator headerNameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator headerAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator headerMsaAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence rowPOSes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator rowSortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.ElementContentIterator rowNameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator rowAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator rowMsaAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence columnPOSes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator columnSortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.ElementContentIterator columnNameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator columnAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator columnMsaAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator mappingIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator mappingFromAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator mappingToAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // The test is an exact string comparison with "0". Only that text produces the "no
        // affixes" paragraph; any other value, including "00", leads to the chart.
        if (iCountDerivAffixes.Value.Equals("0")) {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("There are no derivational affixes in this analysis of ");
            output.WriteStringUnchecked(sLangName.Value);
            output.WriteStringUnchecked(".");
            output.WriteEndElement();
        }
        else {
            output.WriteStartElementLocalName("p");
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked("The lexicon currently contains ");
            output.WriteStringUnchecked(iCountDerivAffixes.Value);
            output.WriteStringUnchecked(" derivational affix");
            // The plural ending is chosen numerically. "1" gives "affix" and "3" gives "affixes".
            // A value that does not parse converts to NaN, fails the comparison and stays
            // singular.
            if ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(iCountDerivAffixes.Value) > 1)) {
                output.WriteStringUnchecked("es");
            }
            output.WriteStringUnchecked(".  A number in the table below indicates the number of derivational affixes that attach to a stem of the syntactic category named in the row label to the left and produce a stem of the syntactic category named in the column label above it. Click on the number to see a list of the actual affixes.  (Note that it is possible for a derivational affix to have more than one mapping so the sum of the numbers in the table may be greater than the number of derivational affixes in the lexicon.)");
            output.WriteEndElement();
            output.WriteStartElementLocalName("table");
            output.WriteStartAttributeUnchecked("border");
            output.WriteStringUnchecked("1");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tDerivationChart");
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("tr");
            output.StartElementContentUnchecked();
            // The empty first cell sits above the row-label column, so the column headers line up
            // with the count cells below them.
            output.WriteStartElementUnchecked("td");
            output.StartElementContentUnchecked();
            output.WriteEndElementUnchecked("td");
            headerPOSes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(headerPOSes);
            headerSortKeys.Create();
            int hLoc;
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> headerSource;
            System.Xml.XPath.XPathNavigator headerSourcePOS;
            // The header, the rows and each row's columns all sort the full category list by the
            // text of its name child. Because of this, the header order and the per-row cell order
            // match.
            headerSource = POSes(runtime);
            hLoc = -1;
            while (true) {
                hLoc = (hLoc + 1);
                if ((hLoc >= headerSource.Count)) {
                    break;
                }
                headerSourcePOS = headerSource[hLoc];
                headerPOSes.AddClone(headerSourcePOS);
                System.Xml.Xsl.Runtime.XmlCollation headerCollation = runtime.GetCollation(0);
                headerNameIterator.Create(headerSourcePOS, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
                headerSortKeys.AddStringSortKey(headerCollation, (headerNameIterator.MoveNext() ? headerNameIterator.Current.Value : ""));
                headerSortKeys.FinishSortKeys();
            }
            headerPOSes.SortByKeys(headerSortKeys.Keys);
            int headerLoc;
            headerLoc = -1;
            while (true) {
                headerLoc = (headerLoc + 1);
                if ((headerLoc >= headerPOSes.Count)) {
                    break;
                }
                System.Xml.XPath.XPathNavigator pos;
                pos = headerPOSes[headerLoc];
                headerAttr = SyncToNavigator(headerAttr, pos);
                System.Xml.XPath.XPathNavigator posAbbr;
                // A category without the abbreviation attribute gets an empty abbreviation. It is
                // then matched against attribute values that are also empty.
                if (headerAttr.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    posAbbr = runtime.TextRtfConstruction(headerAttr.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                }
                else {
                    posAbbr = runtime.TextRtfConstruction("", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                }
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> headerMsas;
                int headerMsaLoc;
                bool isTarget = false;
                headerMsas = MoDerivAffMsas(runtime);
                headerMsaLoc = -1;
                while (true) {
                    headerMsaLoc = (headerMsaLoc + 1);
                    if ((headerMsaLoc >= headerMsas.Count)) {
                        break;
                    }
                    headerMsaAttr = SyncToNavigator(headerMsaAttr, headerMsas[headerMsaLoc]);
                    // A category gets a column only if at least one derivational analysis has this
                    // attribute equal to its abbreviation. The scan stops at the first match. The
                    // same test is repeated for each row's columns so that cells stay under the
                    // right headers.
                    if (headerMsaAttr.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1)) && string.Equals(headerMsaAttr.Value, posAbbr.Value)) {
                        isTarget = true;
                        break;
                    }
                }
                if (!isTarget) {
                    continue;
                }
                output.WriteStartElementLocalName("td");
                output.WriteStartAttributeUnchecked("type");
                output.WriteStringUnchecked("tDerivHeader");
                output.WriteEndAttributeUnchecked();
                bq(runtime, pos, posAbbr);
                output.WriteEndElement();
            }
            output.WriteEndElementUnchecked("tr");
            // The rows use a separate sorted copy of the categories. A row is written only for a
            // category that appears as the source attribute of some derivational analysis.
            rowPOSes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(rowPOSes);
            rowSortKeys.Create();
            int rLoc;
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> rowSource;
            System.Xml.XPath.XPathNavigator rowSourcePOS;
            rowSource = POSes(runtime);
            rLoc = -1;
            while (true) {
                rLoc = (rLoc + 1);
                if ((rLoc >= rowSource.Count)) {
                    break;
                }
                rowSourcePOS = rowSource[rLoc];
                rowPOSes.AddClone(rowSourcePOS);
                System.Xml.Xsl.Runtime.XmlCollation rowCollation = runtime.GetCollation(0);
                rowNameIterator.Create(rowSourcePOS, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
                rowSortKeys.AddStringSortKey(rowCollation, (rowNameIterator.MoveNext() ? rowNameIterator.Current.Value : ""));
                rowSortKeys.FinishSortKeys();
            }
            rowPOSes.SortByKeys(rowSortKeys.Keys);
            int rowLoc;
            rowLoc = -1;
            while (true) {
                rowLoc = (rowLoc + 1);
                if ((rowLoc >= rowPOSes.Count)) {
                    break;
                }
                System.Xml.XPath.XPathNavigator fromPOS;
                fromPOS = rowPOSes[rowLoc];
                rowAttr = SyncToNavigator(rowAttr, fromPOS);
                System.Xml.XPath.XPathNavigator fromAbbr;
                if (rowAttr.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                    fromAbbr = runtime.TextRtfConstruction(rowAttr.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                }
                else {
                    fromAbbr = runtime.TextRtfConstruction("", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                }
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> rowMsas;
                int rowMsaLoc;
                bool isSource = false;
                rowMsas = MoDerivAffMsas(runtime);
                rowMsaLoc = -1;
                while (true) {
                    rowMsaLoc = (rowMsaLoc + 1);
                    if ((rowMsaLoc >= rowMsas.Count)) {
                        break;
                    }
                    rowMsaAttr = SyncToNavigator(rowMsaAttr, rowMsas[rowMsaLoc]);
                    // This is the source-side filter. It uses a different attribute from the
                    // column filter, so a category can be a column without being a row, or the
                    // other way round.
                    if (rowMsaAttr.MoveToAttribute(runtime.GetAtomizedName(57), runtime.GetAtomizedName(1)) && string.Equals(rowMsaAttr.Value, fromAbbr.Value)) {
                        isSource = true;
                        break;
                    }
                }
                if (!isSource) {
                    continue;
                }
                output.WriteStartElementUnchecked("tr");
                output.WriteStartElementLocalName("td");
                output.WriteStartAttributeUnchecked("type");
                output.WriteStringUnchecked("tDerivHeader");
                output.WriteEndAttributeUnchecked();
                bq(runtime, fromPOS, fromAbbr);
                output.WriteEndElement();
                // The column list is rebuilt and re-sorted for every row. It uses the same name
                // key and the same target filter as the header row, so each row has exactly one
                // cell per header column, in header order.
                columnPOSes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(columnPOSes);
                columnSortKeys.Create();
                int cLoc;
                System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> columnSource;
                System.Xml.XPath.XPathNavigator columnSourcePOS;
                columnSource = POSes(runtime);
                cLoc = -1;
                while (true) {
                    cLoc = (cLoc + 1);
                    if ((cLoc >= columnSource.Count)) {
                        break;
                    }
                    columnSourcePOS = columnSource[cLoc];
                    columnPOSes.AddClone(columnSourcePOS);
                    System.Xml.Xsl.Runtime.XmlCollation columnCollation = runtime.GetCollation(0);
                    columnNameIterator.Create(columnSourcePOS, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
                    columnSortKeys.AddStringSortKey(columnCollation, (columnNameIterator.MoveNext() ? columnNameIterator.Current.Value : ""));
                    columnSortKeys.FinishSortKeys();
                }
                columnPOSes.SortByKeys(columnSortKeys.Keys);
                int columnLoc;
                columnLoc = -1;
                while (true) {
                    columnLoc = (columnLoc + 1);
                    if ((columnLoc >= columnPOSes.Count)) {
                        break;
                    }
                    System.Xml.XPath.XPathNavigator toPOS;
                    toPOS = columnPOSes[columnLoc];
                    columnAttr = SyncToNavigator(columnAttr, toPOS);
                    System.Xml.XPath.XPathNavigator toAbbr;
                    if (columnAttr.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        toAbbr = runtime.TextRtfConstruction(columnAttr.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                    }
                    else {
                        toAbbr = runtime.TextRtfConstruction("", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                    }
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> columnMsas;
                    int columnMsaLoc;
                    bool isColumnTarget = false;
                    columnMsas = MoDerivAffMsas(runtime);
                    columnMsaLoc = -1;
                    while (true) {
                        columnMsaLoc = (columnMsaLoc + 1);
                        if ((columnMsaLoc >= columnMsas.Count)) {
                            break;
                        }
                        columnMsaAttr = SyncToNavigator(columnMsaAttr, columnMsas[columnMsaLoc]);
                        // This must stay identical to the header test. If the two differ, a row
                        // gets more or fewer cells than there are headers, and the counts shift
                        // under the wrong columns.
                        if (columnMsaAttr.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1)) && string.Equals(columnMsaAttr.Value, toAbbr.Value)) {
                            isColumnTarget = true;
                            break;
                        }
                    }
                    if (!isColumnTarget) {
                        continue;
                    }
                    int countLoc;
                    // The count restarts at zero for every cell. It covers all analyses returned
                    // by MorphoSyntaxAnalyses, not only the derivational list used for filtering.
                    countLoc = 0;
                    System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> msasLoc;
                    int mLoc;
                    System.Xml.XPath.XPathNavigator msa;
                    msasLoc = MorphoSyntaxAnalyses(runtime);
                    mLoc = -1;
                    while (true) {
                        mLoc = (mLoc + 1);
                        if ((mLoc >= msasLoc.Count)) {
                            break;
                        }
                        msa = msasLoc[mLoc];
                        // Each child element with this name is one mapping. A mapping is counted
                        // only when it has both attributes, with the source equal to fromAbbr and
                        // the target equal to toAbbr.
                        mappingIterator.Create(msa, runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
                        while (true) {
                            if ((mappingIterator.MoveNext() == false)) {
                                break;
                            }
                            mappingFromAttr = SyncToNavigator(mappingFromAttr, mappingIterator.Current);
                            if (mappingFromAttr.MoveToAttribute(runtime.GetAtomizedName(57), runtime.GetAtomizedName(1))) {
                                if (string.Equals(mappingFromAttr.Value, fromAbbr.Value)) {
                                    mappingToAttr = SyncToNavigator(mappingToAttr, mappingIterator.Current);
                                    if (mappingToAttr.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1))) {
                                        if (string.Equals(mappingToAttr.Value, toAbbr.Value)) {
                                            // Every matching mapping adds one, so a single
                                            // analysis can add more than one. For example, one
                                            // analysis with two children both mapping N to V, plus
                                            // another with one such child, gives a count of 3 in
                                            // the N row, V column.
                                            countLoc = (countLoc + 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    System.Xml.XPath.XPathNavigator countText;
                    // The integer goes through double to its XPath string form, so 3 becomes "3"
                    // and 0 becomes "0". It is then parsed back for the test below.
                    countText = runtime.TextRtfConstruction(System.Xml.Xsl.Runtime.XsltConvert.ToString(System.Xml.Xsl.Runtime.XsltConvert.ToDouble(countLoc)), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
                    output.WriteStartElementUnchecked("td");
                    output.WriteStartAttributeUnchecked("align");
                    output.WriteStringUnchecked("center");
                    output.WriteEndAttributeUnchecked();
                    // Only a non-zero count becomes a link. The link target comes from bp with the
                    // same two abbreviations that WriteDerivationSectionsFromCategory uses to build
                    // each section id, so every link matches a section.
                    if ((System.Xml.Xsl.Runtime.XsltConvert.ToDouble(countText.Value) > 0)) {
                        output.StartElementContentUnchecked();
                        output.WriteStartElementUnchecked("genericRef");
                        output.WriteStartAttributeUnchecked("gref");
                        bp(runtime, fromAbbr, toAbbr);
                        output.WriteEndAttributeUnchecked();
                        output.StartElementContentUnchecked();
                        output.WriteStringUnchecked(countText.Value);
                        output.WriteEndElementUnchecked("genericRef");
                    }
                    else {
                        output.StartElementContentUnchecked();
                        // Raw "&nbsp;" keeps an empty cell from collapsing. It is written without
                        // escaping, so the output has to accept this entity.
                        output.WriteRawUnchecked("&nbsp;");
                    }
                    output.WriteEndElementUnchecked("td");
                }
                output.WriteEndElementUnchecked("tr");
            }
            // This closes the chart table. The per-pair affix sections follow after the table
            // rather than inside it.
            output.WriteEndElement();
            WriteDerivationalAffixList(runtime, sLangName, iCountDerivAffixes);
            return;
        }
    }
    /// <summary>
    /// This method only forwards its arguments, and the callee takes the count before the language
    /// name. Callers must keep the parameter order of this method, which differs from the callee's.
    /// </summary>
    private static void WriteDerivationalAffixList(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator sLangName, System.Xml.XPath.XPathNavigator iCountDerivAffixes) {
        WriteDerivationalAffixesByCategory(runtime, iCountDerivAffixes, sLangName);
    }
    /// <summary>
    /// Writes the intro paragraph and then, for each category sorted by name, passes its name and
    /// abbreviation to WriteDerivationSectionsFromCategory. WriteDerivationSectionsFromCategory
    /// then writes one section for each target category.
    /// </summary>
    private static void WriteDerivationalAffixesByCategory(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator iCountDerivAffixes, System.Xml.XPath.XPathNavigator sLangName) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        // The intro paragraph is written once, before any per-category sections, even if later
        // filtering produces no sections.
        output.WriteStartElementLocalName("p");
        output.StartElementContentUnchecked();
        output.WriteStringUnchecked("The following are the derivational affixes in this analysis of ");
        output.WriteStringUnchecked(sLangName.Value);
        output.WriteStringUnchecked(":");
        output.WriteEndElement();
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence sortedPOSes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        sortedPOSes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(sortedPOSes);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator sortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        sortKeys.Create();
        int iLoc;
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> posesLoc;
        System.Xml.XPath.XPathNavigator pos;
        System.Xml.Xsl.Runtime.ElementContentIterator nameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        posesLoc = POSes(runtime);
        iLoc = -1;
        while (true) {
            iLoc = (iLoc + 1);
            if ((iLoc >= posesLoc.Count)) {
                break;
            }
            pos = posesLoc[iLoc];
            sortedPOSes.AddClone(pos);
            System.Xml.Xsl.Runtime.XmlCollation collation = runtime.GetCollation(0);
            // Categories are sorted by the text of their name child, the same key the chart uses.
            // As a result, the sections come out in the same order as the chart rows.
            nameIterator.Create(pos, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
            sortKeys.AddStringSortKey(collation, (nameIterator.MoveNext() ? nameIterator.Current.Value : ""));
            sortKeys.FinishSortKeys();
        }
        sortedPOSes.SortByKeys(sortKeys.Keys);
        int sortedLoc;
        System.Xml.XPath.XPathNavigator sortedPOS;
        System.Xml.Xsl.Runtime.ElementContentIterator abbrevIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator catAttr = default(System.Xml.XPath.XPathNavigator);
        sortedLoc = -1;
        while (true) {
            sortedLoc = (sortedLoc + 1);
            if ((sortedLoc >= sortedPOSes.Count)) {
                break;
            }
            sortedPOS = sortedPOSes[sortedLoc];
            abbrevIterator.Create(sortedPOS, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
            System.Xml.XPath.XPathNavigator fromAbbr;
            // Here the name element's text is passed on in fromAbbr, and the abbreviation attribute
            // in fromCat. WriteDerivationSectionsFromCategory matches the affixes on fromCat and
            // shows fromAbbr in the title.
            fromAbbr = runtime.TextRtfConstruction((abbrevIterator.MoveNext() ? abbrevIterator.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            catAttr = SyncToNavigator(catAttr, sortedPOS);
            System.Xml.XPath.XPathNavigator fromCat;
            // fromCat falls back to an empty string when the abbreviation attribute is missing.
            // Such a category then matches only analyses whose source attribute is also empty.
            if (catAttr.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                fromCat = runtime.TextRtfConstruction(catAttr.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            }
            else {
                fromCat = runtime.TextRtfConstruction("", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            }
            // Each source category is passed on whether or not it has any mappings. The filtering
            // that decides which sections appear happens in the callee.
            WriteDerivationSectionsFromCategory(runtime, fromAbbr, fromCat, sLangName, iCountDerivAffixes);
        }
    }
    /// <summary>
    /// For one source category, this walks every category sorted by name as a possible target. It
    /// writes a section for a target only if some derivational analysis maps fromCat to that
    /// target's abbreviation. It then fills the section through WriteDerivationalAffixTable.
    /// </summary>
    private static void WriteDerivationSectionsFromCategory(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator fromAbbr, System.Xml.XPath.XPathNavigator fromCat, System.Xml.XPath.XPathNavigator sLangName, System.Xml.XPath.XPathNavigator iCountDerivAffixes) {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence sortedPOSes = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
        System.Xml.Xsl.Runtime.XmlSortKeyAccumulator sortKeys = default(System.Xml.Xsl.Runtime.XmlSortKeyAccumulator);
        System.Xml.Xsl.Runtime.ElementContentIterator sortNameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.XPath.XPathNavigator catAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator fromAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.XPath.XPathNavigator toAttr = default(System.Xml.XPath.XPathNavigator);
        System.Xml.Xsl.Runtime.ElementContentIterator nameIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        sortedPOSes = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(sortedPOSes);
        sortKeys.Create();
        int iLoc;
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> posesLoc;
        System.Xml.XPath.XPathNavigator pos;
        posesLoc = POSes(runtime);
        iLoc = -1;
        while (true) {
            iLoc = (iLoc + 1);
            if ((iLoc >= posesLoc.Count)) {
                break;
            }
            pos = posesLoc[iLoc];
            sortedPOSes.AddClone(pos);
            System.Xml.Xsl.Runtime.XmlCollation collation = runtime.GetCollation(0);
            sortNameIterator.Create(pos, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
            sortKeys.AddStringSortKey(collation, (sortNameIterator.MoveNext() ? sortNameIterator.Current.Value : ""));
            sortKeys.FinishSortKeys();
        }
        // The target loop uses a new sorted copy of the categories on each call. The target
        // sections therefore follow the same name order as the chart's columns.
        sortedPOSes.SortByKeys(sortKeys.Keys);
        int sortedLoc;
        sortedLoc = -1;
        while (true) {
            sortedLoc = (sortedLoc + 1);
            if ((sortedLoc >= sortedPOSes.Count)) {
                break;
            }
            System.Xml.XPath.XPathNavigator toPOS;
            toPOS = sortedPOSes[sortedLoc];
            catAttr = SyncToNavigator(catAttr, toPOS);
            System.Xml.XPath.XPathNavigator toAbbr;
            if (catAttr.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                toAbbr = runtime.TextRtfConstruction(catAttr.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            }
            else {
                toAbbr = runtime.TextRtfConstruction("", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            }
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> dAffMsasLoc;
            int jLoc;
            System.Xml.XPath.XPathNavigator dAffMsa;
            bool hasMapping = false;
            dAffMsasLoc = MoDerivAffMsas(runtime);
            jLoc = -1;
            while (true) {
                jLoc = (jLoc + 1);
                if ((jLoc >= dAffMsasLoc.Count)) {
                    break;
                }
                dAffMsa = dAffMsasLoc[jLoc];
                fromAttr = SyncToNavigator(fromAttr, dAffMsa);
                // Both attributes are read directly from the analysis element here. The chart's
                // cell counts, by contrast, read them from mapping child elements, so the two
                // tests check different places.
                if (fromAttr.MoveToAttribute(runtime.GetAtomizedName(57), runtime.GetAtomizedName(1))) {
                    if (string.Equals(fromAttr.Value, fromCat.Value)) {
                        toAttr = SyncToNavigator(toAttr, dAffMsa);
                        // The scan stops at the first analysis that maps fromCat to this target.
                        // Any number of such analyses still produce one section for the pair.
                        if (toAttr.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1)) && string.Equals(toAttr.Value, toAbbr.Value)) {
                            hasMapping = true;
                            break;
                        }
                    }
                }
            }
            // Targets with no mapping from this source are skipped, so no empty section is
            // written.
            if (!hasMapping) {
                continue;
            }
            System.Xml.XPath.XPathNavigator toName;
            nameIterator.Create(toPOS, runtime.GetAtomizedName(85), runtime.GetAtomizedName(1));
            // The target's display name comes from the same name child used for sorting. A missing
            // child gives an empty title segment, but the section is still written.
            toName = runtime.TextRtfConstruction((nameIterator.MoveNext() ? nameIterator.Current.Value : ""), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
            output.WriteStartElementLocalName("section2");
            output.WriteStartAttributeUnchecked("type");
            output.WriteStringUnchecked("tH2");
            output.WriteEndAttributeUnchecked();
            output.WriteStartAttributeUnchecked("id");
            // The section id uses the same pair of abbreviations as the chart links in
            // WriteDerivationChart, so the two must be built the same way.
            bp(runtime, fromCat, toAbbr);
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStartElementUnchecked("secTitle");
            output.StartElementContentUnchecked();
            // Both title links use "sCat." followed by an abbreviation. The visible text shows the
            // passed-in source label and the target's name.
            output.WriteStringUnchecked("From ");
            output.WriteStartElementUnchecked("genericRef");
            output.WriteStartAttributeUnchecked("gref");
            output.WriteStringUnchecked("sCat.");
            output.WriteStringUnchecked(fromCat.Value);
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(fromAbbr.Value);
            output.WriteEndElementUnchecked("genericRef");
            output.WriteStringUnchecked(" to ");
            output.WriteStartElementUnchecked("genericRef");
            output.WriteStartAttributeUnchecked("gref");
            output.WriteStringUnchecked("sCat.");
            output.WriteStringUnchecked(toAbbr.Value);
            output.WriteEndAttributeUnchecked();
            output.StartElementContentUnchecked();
            output.WriteStringUnchecked(toName.Value);
            output.WriteEndElementUnchecked("genericRef");
            output.WriteEndElementUnchecked("secTitle");
            // The affix table is written inside the section, before the section element is closed
            // on the next line. Anything it writes therefore belongs to this source–target pair.
            WriteDerivationalAffixTable(runtime, toName, toAbbr, iCountDerivAffixes, sLangName, fromCat, fromAbbr);
            output.WriteEndElement();
        }
    }
}
