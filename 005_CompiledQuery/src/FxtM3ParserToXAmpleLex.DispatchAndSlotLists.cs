/*
 * Writes backslash-marked lexicon records for affixes, routes a node to a handler by its kind and
 * element name, and builds node lists from the default data source once, caching them in runtime
 * global slots 2 through 7. ApplyTemplates is the general entry point: an element with one of six
 * names goes to mv, mw, mx, my, mz or na, the document root goes to mu, and any other node falls
 * to a default rule that either recurses into children or writes text. ApplyTemplatesWithParams
 * keeps the same routing but changes the arguments passed to four handlers.
 * WriteAffixLexiconRecords writes straight to runtime.Output and relies on WriteInflAffixEntry and
 * ne for the body and trailer of each record. The six list getters share state only through the
 * runtime's global values, so the first call to each fixes its list for the rest of the run.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class FxtM3ParserToXAmpleLex
{
    /// <summary>
    /// Writes one lexicon record per affix type named in sTypes. Each record is \lx plus the form,
    /// then the body from WriteInflAffixEntry for the chosen slot, then the trailer from ne for the
    /// node's id. Several parameters are passed in and not read here.
    /// </summary>
    private static void WriteAffixLexiconRecords(XmlQueryRuntime runtime, XPathNavigator contextNode, IList<XPathNavigator> SuffixSlots, IList<XPathNavigator> CircumfixSuffixSlots, IList<XPathNavigator> PrefixSlots, IList<XPathNavigator> CircumfixPrefixSlots, IList<XPathNavigator> Slots, XPathNavigator sTypes, IList<XPathNavigator> Slot, XPathNavigator ThisInflAffixSlot, XPathNavigator inflMsa, IList<XPathItem> allos, IList<XPathItem> gloss, IList<XPathItem> lexEntry)
    {
        // All text goes to the runtime's shared output, so records appear in the order of the two
        // blocks below: the infix record first, then the suffix record.
        XmlQueryOutput output = runtime.Output;
        XPathNavigator infixFormNode = null;
        XmlQueryNodeSequence infixSlots = null;
        int infixPosition, infixIndex;
        XPathNavigator infixSlot;
        XmlQueryNodeSequence infixIds = null;
        XPathNavigator infixIdNode = null;
        // Contains is a substring test on the whole sTypes string, so the two checks are
        // independent. For "infixinfix suffix" both records are written. For "infix suffix" only
        // the suffix record is written, because "infix" alone does not contain "infixinfix".
        if (XsltFunctions.Contains(sTypes.Value, "infixinfix"))
        {
            // Each record opens with two newlines, then \lx and a space, which leaves a blank line
            // before every record, including the first.
            output.WriteString("\n\n\\lx ");
            XmlQueryOutput infixWriter = output;
            infixFormNode = SyncToNavigator(infixFormNode, contextNode);
            // The form is the value of one attribute of contextNode. When the node lacks that
            // attribute, the \lx line ends right after the space.
            infixWriter.WriteString(infixFormNode.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) ? infixFormNode.Value : "");
            // The affix type is handed to WriteInflAffixEntry as a fragment holding one text node
            // rather than as a plain string.
            XPathNavigator infixType = runtime.TextRtfConstruction("infix", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
            // Starts an empty slot list. CreateOrReuse given null builds a new sequence.
            infixSlots = XmlQueryNodeSequence.CreateOrReuse(infixSlots);
            infixPosition = 0;
            infixIndex = -1;
            while (true) {
                infixIndex++;
                // The index counts from 0 and the position from 1. With three prefix slots,
                // position 1 is skipped, position 2 is kept, and position 3 ends the loop.
                if (infixIndex >= PrefixSlots.Count) break;
                infixSlot = PrefixSlots[infixIndex];
                infixPosition++;
                // Keeps only the second prefix slot; the loop stops after the second item, so with
                // fewer than two prefix slots infixSlots stays empty and WriteInflAffixEntry still
                // runs.
                if (infixPosition > 2) break;
                if (infixPosition == 2) infixSlots.AddClone(infixSlot);
            }
            // Both records get the same inflMsa, gloss, lexEntry and allos. Only the type text and
            // the slot list differ between them.
            WriteInflAffixEntry(runtime, contextNode, inflMsa, gloss, infixType, infixSlots, lexEntry, allos);
            infixIds = XmlQueryNodeSequence.CreateOrReuse(infixIds);
            infixIdNode = SyncToNavigator(infixIdNode, contextNode);
            // The trailer gets a sequence holding the attribute node itself, found by the same
            // lookup as the form, rather than its text. When the attribute is missing, ne receives
            // an empty sequence.
            if (infixIdNode.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)))
            {
                infixIds.AddClone(infixIdNode);
            }
            // ne runs after WriteInflAffixEntry, so its output follows the record body.
            ne(runtime, infixIds);
        }
        XPathNavigator suffixFormNode = null;
        XmlQueryNodeSequence suffixSlots = null;
        int suffixPosition, suffixIndex;
        XPathNavigator suffixSlot;
        XmlQueryNodeSequence suffixIds = null;
        XPathNavigator suffixIdNode = null;
        // Any sTypes value containing "suffix" anywhere matches, for example "prefix suffix".
        if (XsltFunctions.Contains(sTypes.Value, "suffix"))
        {
            output.WriteString("\n\n\\lx ");
            XmlQueryOutput suffixWriter = output;
            suffixFormNode = SyncToNavigator(suffixFormNode, contextNode);
            suffixWriter.WriteString(suffixFormNode.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)) ? suffixFormNode.Value : "");
            XPathNavigator suffixType = runtime.TextRtfConstruction("suffix", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleLex.xsl");
            suffixSlots = XmlQueryNodeSequence.CreateOrReuse(suffixSlots);
            suffixPosition = 0;
            suffixIndex = -1;
            while (true) {
                suffixIndex++;
                if (suffixIndex >= SuffixSlots.Count) break;
                suffixSlot = SuffixSlots[suffixIndex];
                suffixPosition++;
                // Unlike the infix loop, this one keeps the first entry. Position 1 is added and
                // position 2 ends the walk, so at most one suffix slot is passed on, and none when
                // SuffixSlots is empty.
                if (suffixPosition > 1) break;
                if (suffixPosition == 1) suffixSlots.AddClone(suffixSlot);
            }
            WriteInflAffixEntry(runtime, contextNode, inflMsa, gloss, suffixType, suffixSlots, lexEntry, allos);
            suffixIds = XmlQueryNodeSequence.CreateOrReuse(suffixIds);
            suffixIdNode = SyncToNavigator(suffixIdNode, contextNode);
            if (suffixIdNode.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1)))
            {
                suffixIds.AddClone(suffixIdNode);
            }
            ne(runtime, suffixIds);
            // Nothing follows this block, so returning here changes no output.
            return;
        }
    }
    
    /// <summary>
    /// Routes one node to the handler for its kind. The nested conditional maps six element names
    /// to case numbers 0 to 5, the root to 6, and every other node to -1.
    /// </summary>
    private static void ApplyTemplates(XmlQueryRuntime runtime, XPathNavigator contextNode)
    {
        XmlQueryOutput output = runtime.Output;
        // Example: an element matching atom 38 fails the tests for 23, 17, 37 and 35, passes 38
        // and yields 1, so it goes to mw. An element matching none of the six names yields -1 and
        // takes the default rule, as does every node that is neither an element nor the root.
        switch (contextNode.NodeType == XPathNodeType.Element ? (!runtime.IsQNameEqual(contextNode, 23, 1) ? (!runtime.IsQNameEqual(contextNode, 17, 1) ? (!runtime.IsQNameEqual(contextNode, 37, 1) ? (!runtime.IsQNameEqual(contextNode, 35, 1) ? (!runtime.IsQNameEqual(contextNode, 38, 1) ? (!runtime.IsQNameEqual(contextNode, 15, 1) ? -1 : 0) : 1) : 2) : 3) : 4) : 5) : (contextNode.NodeType == XPathNodeType.Root ? 6 : -1))
        {
            case 0:
                // mv gets only the node, with no extra values.
                mv(runtime, contextNode);
                break;
            case 1:
                // With no caller values, mw gets three sequences, each holding one atomic value
                // made from the empty string, plus an empty string. ApplyTemplatesWithParams
                // replaces the three sequences but keeps the empty string.
                XmlQueryItemSequence mwFirst = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); string mwText = ""; XmlQueryItemSequence mwSecond = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence mwThird = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); 
                mw(runtime, contextNode, mwFirst, mwText, mwSecond, mwThird);
                break;
            case 2:
                // mx gets the same three default sequences, in the same positions as mw's
                // sequences.
                XmlQueryItemSequence mxFirst = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence mxSecond = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence mxThird = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); 
                mx(runtime, contextNode, mxFirst, mxSecond, mxThird);
                break;
            case 3:
                // my is called with exactly the same default shape as mx.
                XmlQueryItemSequence myFirst = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence mySecond = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence myThird = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); 
                my(runtime, contextNode, myFirst, mySecond, myThird);
                break;
            case 4:
                // mz also receives the context node itself, placed between its first and second
                // default sequences.
                XmlQueryItemSequence mzFirst = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XPathNavigator mzNode = contextNode; XmlQueryItemSequence mzSecond = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); XmlQueryItemSequence mzThird = XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 2, runtime)); 
                mz(runtime, contextNode, mzFirst, mzNode, mzSecond, mzThird);
                break;
            case 5:
                na(runtime, contextNode);
                break;
            case 6:
                // The root case passes no node on. mu reaches its data through the runtime alone.
                mu(runtime);
                break;
            default:
                // Bit masks over XPathNodeType: types outside 508 (Root and Element) get their
                // children processed through ApplyTemplates; of the rest, types outside 395 (Text,
                // SignificantWhitespace and Whitespace) have their value written; attributes,
                // namespaces, comments and processing instructions write nothing.
                if ((1 << (int)contextNode.NodeType & 508) == 0)
                {
                    // Children are visited in document order and each goes through the full
                    // dispatch. An unmatched element therefore writes nothing itself, but its
                    // descendants can still reach a handler.
                    ContentIterator children = new ContentIterator(); children.Create(contextNode); while (children.MoveNext()) { ApplyTemplates(runtime, children.Current); }
                }
                else if ((1 << (int)contextNode.NodeType & 395) == 0)
                    output.WriteString(contextNode.Value);
                break;
        }
    }
    
    /// <summary>
    /// The same dispatch as ApplyTemplates, except that the matched templates receive the caller's
    /// node and the two lists in place of the empty defaults. The second list goes before the first
    /// in each call. Children reached through the default rule go back through ApplyTemplates and
    /// so lose these values.
    /// </summary>
    private static void ApplyTemplatesWithParams(XmlQueryRuntime runtime, XPathNavigator contextNode, XPathNavigator node, IList<XPathNavigator> list, IList<XPathNavigator> otherList)
    {
        XmlQueryOutput output = runtime.Output;
        // The case numbers must stay identical to those in ApplyTemplates. A change to the name
        // tests in one method has to be copied to the other, or the two will route the same node
        // to different handlers.
        switch (contextNode.NodeType == XPathNodeType.Element ? (!runtime.IsQNameEqual(contextNode, 23, 1) ? (!runtime.IsQNameEqual(contextNode, 17, 1) ? (!runtime.IsQNameEqual(contextNode, 37, 1) ? (!runtime.IsQNameEqual(contextNode, 35, 1) ? (!runtime.IsQNameEqual(contextNode, 38, 1) ? (!runtime.IsQNameEqual(contextNode, 15, 1) ? -1 : 0) : 1) : 2) : 3) : 4) : 5) : (contextNode.NodeType == XPathNodeType.Root ? 6 : -1))
        {
        case 0:
            // mv, na and mu take no parameters, so for them this method behaves exactly like
            // ApplyTemplates.
            mv(runtime, contextNode);
            break;
        case 1:
            // The caller's node is wrapped in a one-item sequence. The two lists become item
            // sequences with otherList first and list second, and mw's text argument stays empty.
            XmlQueryNodeSequence mwNodes = XmlQueryNodeSequence.CreateOrReuse(null, node); 
            mw(runtime, contextNode, mwNodes, "", XmlILStorageConverter.NavigatorsToItems(otherList), XmlILStorageConverter.NavigatorsToItems(list));
            break;
        case 2:
            XmlQueryNodeSequence mxNodes = XmlQueryNodeSequence.CreateOrReuse(null, node); 
            mx(runtime, contextNode, mxNodes, XmlILStorageConverter.NavigatorsToItems(otherList), XmlILStorageConverter.NavigatorsToItems(list));
            break;
        case 3:
            XmlQueryNodeSequence myNodes = XmlQueryNodeSequence.CreateOrReuse(null, node); 
            my(runtime, contextNode, myNodes, XmlILStorageConverter.NavigatorsToItems(otherList), XmlILStorageConverter.NavigatorsToItems(list));
            break;
        case 4:
            XmlQueryNodeSequence mzNodes = XmlQueryNodeSequence.CreateOrReuse(null, node); 
            // mz still gets contextNode, not node, as the navigator argument after the wrapped
            // sequence. The caller's node reaches mz only inside that sequence.
            mz(runtime, contextNode, mzNodes, contextNode, XmlILStorageConverter.NavigatorsToItems(otherList), XmlILStorageConverter.NavigatorsToItems(list));
            break;
        case 5:
            na(runtime, contextNode);
            break;
        case 6:
            mu(runtime);
            break;
        default:
            if ((1 << (int)contextNode.NodeType & 508) == 0)
            {
                ContentIterator children = new ContentIterator(); children.Create(contextNode); while (children.MoveNext()) { ApplyTemplates(runtime, children.Current); }
            }
            else if ((1 << (int)contextNode.NodeType & 395) == 0)
                output.WriteString(contextNode.Value);
            break;
        }
    }
    
    /// <summary>
    /// Lazily builds and caches global slot 2. On the first call it collects matching descendants of
    /// the document root; later calls return the cached sequence unchanged, even if the data source
    /// changes.
    /// </summary>
    private static IList<XPathNavigator> AllAffixTemplates(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null;
        // The walk runs at most once per runtime. An empty result is stored too, so a document
        // with no matches does not trigger the walk again on later calls.
        if (!runtime.IsGlobalComputed(2))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // All descendants of the root with the matching name are collected, in document order.
            root = SyncToNavigator(root, runtime.ExternalContext.DefaultDataSource); root.MoveToRoot(); XPathNodeIterator descendants = root.SelectDescendants(runtime.GetAtomizedName(4), runtime.GetAtomizedName(1), false); while (descendants.MoveNext()) { result.AddClone(descendants.Current); }
            runtime.SetGlobalValue(2, result);
        }
        // The cast holds because the only value stored in slot 2 here is the node sequence built
        // above.
        return (IList<XPathNavigator>) runtime.GetGlobalValue(2);
    }
    /// <summary>
    /// Follows six child steps from the document root and collects the elements at the sixth step,
    /// caching them in slot 3. The fifth step uses the same name that AllAffixTemplates finds at
    /// any depth.
    /// </summary>
    private static IList<XPathNavigator> AllPrefixSlots(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null, dataRoot = null;
        ElementContentIterator level1 = new ElementContentIterator(), level2 = new ElementContentIterator(), level3 = new ElementContentIterator(), level4 = new ElementContentIterator(), level5 = new ElementContentIterator();
        if (!runtime.IsGlobalComputed(3))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // Each level reuses one iterator, recreated for every parent, so the walk is
            // depth-first and results come out in document order. A branch that lacks any one step
            // contributes nothing.
            XPathNavigator previousRoot = root; dataRoot = SyncToNavigator(dataRoot, runtime.ExternalContext.DefaultDataSource); dataRoot.MoveToRoot(); root = SyncToNavigator(previousRoot, dataRoot); root.MoveToRoot(); iterator.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)); while (iterator.MoveNext()) { level1.Create(iterator.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1)); while (level1.MoveNext()) { level2.Create(level1.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1)); while (level2.MoveNext()) { level3.Create(level2.Current, runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)); while (level3.MoveNext()) { level4.Create(level3.Current, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1)); while (level4.MoveNext()) { level5.Create(level4.Current, runtime.GetAtomizedName(9), runtime.GetAtomizedName(1)); while (level5.MoveNext()) { result.AddClone(level5.Current); } } } } } }
            runtime.SetGlobalValue(3, result);
        }
        return (IList<XPathNavigator>) runtime.GetGlobalValue(3);
    }
    /// <summary>
    /// Uses the same six-step walk as AllPrefixSlots, except that the last step uses atom 10
    /// instead of 9. The result is cached separately in slot 4, so the two lists never mix.
    /// </summary>
    private static IList<XPathNavigator> AllSuffixSlots(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null, dataRoot = null;
        ElementContentIterator level1 = new ElementContentIterator(), level2 = new ElementContentIterator(), level3 = new ElementContentIterator(), level4 = new ElementContentIterator(), level5 = new ElementContentIterator();
        if (!runtime.IsGlobalComputed(4))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // As with the prefix walk, an empty result is still stored in its slot, and later
            // calls return that empty list without walking again.
            XPathNavigator previousRoot = root; dataRoot = SyncToNavigator(dataRoot, runtime.ExternalContext.DefaultDataSource); dataRoot.MoveToRoot(); root = SyncToNavigator(previousRoot, dataRoot); root.MoveToRoot(); iterator.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)); while (iterator.MoveNext()) { level1.Create(iterator.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1)); while (level1.MoveNext()) { level2.Create(level1.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1)); while (level2.MoveNext()) { level3.Create(level2.Current, runtime.GetAtomizedName(8), runtime.GetAtomizedName(1)); while (level3.MoveNext()) { level4.Create(level3.Current, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1)); while (level4.MoveNext()) { level5.Create(level4.Current, runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)); while (level5.MoveNext()) { result.AddClone(level5.Current); } } } } } }
            runtime.SetGlobalValue(4, result);
        }
        return (IList<XPathNavigator>) runtime.GetGlobalValue(4);
    }
    /// <summary>
    /// Shares its first three steps with the two slot walks, then takes two different steps. The
    /// elements found five levels down are cached in slot 5.
    /// </summary>
    private static IList<XPathNavigator> InflAffixSlots(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null, dataRoot = null;
        ElementContentIterator level1 = new ElementContentIterator(), level2 = new ElementContentIterator(), level3 = new ElementContentIterator(), level4 = new ElementContentIterator();
        if (!runtime.IsGlobalComputed(5))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // The result comes out in document order because each nested loop walks its parent's
            // children in order before moving to the next parent.
            XPathNavigator previousRoot = root; dataRoot = SyncToNavigator(dataRoot, runtime.ExternalContext.DefaultDataSource); dataRoot.MoveToRoot(); root = SyncToNavigator(previousRoot, dataRoot); root.MoveToRoot(); iterator.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)); while (iterator.MoveNext()) { level1.Create(iterator.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1)); while (level1.MoveNext()) { level2.Create(level1.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1)); while (level2.MoveNext()) { level3.Create(level2.Current, runtime.GetAtomizedName(11), runtime.GetAtomizedName(1)); while (level3.MoveNext()) { level4.Create(level3.Current, runtime.GetAtomizedName(12), runtime.GetAtomizedName(1)); while (level4.MoveNext()) { result.AddClone(level4.Current); } } } } }
            runtime.SetGlobalValue(5, result);
        }
        return (IList<XPathNavigator>) runtime.GetGlobalValue(5);
    }
    /// <summary>
    /// The walk goes four levels down and is cached in global slot 6. The final step uses the same
    /// name that ApplyTemplates and ApplyTemplatesWithParams dispatch to mv.
    /// </summary>
    private static IList<XPathNavigator> LexEntries(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null, dataRoot = null;
        ElementContentIterator level1 = new ElementContentIterator(), level2 = new ElementContentIterator(), level3 = new ElementContentIterator();
        if (!runtime.IsGlobalComputed(6))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // Only the first step matches the slot walks. From the second step on, the path
            // follows names no other walk in this class uses at this depth.
            XPathNavigator previousRoot = root; dataRoot = SyncToNavigator(dataRoot, runtime.ExternalContext.DefaultDataSource); dataRoot.MoveToRoot(); root = SyncToNavigator(previousRoot, dataRoot); root.MoveToRoot(); iterator.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)); while (iterator.MoveNext()) { level1.Create(iterator.Current, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1)); while (level1.MoveNext()) { level2.Create(level1.Current, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1)); while (level2.MoveNext()) { level3.Create(level2.Current, runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)); while (level3.MoveNext()) { result.AddClone(level3.Current); } } } }
            runtime.SetGlobalValue(6, result);
        }
        return (IList<XPathNavigator>) runtime.GetGlobalValue(6);
    }
    /// <summary>
    /// This walk shares its first two steps with LexEntries and branches after that. It is cached
    /// in global slot 7; the last step uses the name that ApplyTemplates routes to mw.
    /// </summary>
    private static IList<XPathNavigator> MoStemMsas(XmlQueryRuntime runtime)
    {
        XmlQueryNodeSequence result = null;
        ElementContentIterator iterator = new ElementContentIterator(); XPathNavigator root = null, dataRoot = null;
        ElementContentIterator level1 = new ElementContentIterator(), level2 = new ElementContentIterator(), level3 = new ElementContentIterator();
        if (!runtime.IsGlobalComputed(7))
        {
            result = XmlQueryNodeSequence.CreateOrReuse(result);
            // The third and fourth steps differ from LexEntries, so the two lists come from
            // separate subtrees under the same second-step elements.
            XPathNavigator previousRoot = root; dataRoot = SyncToNavigator(dataRoot, runtime.ExternalContext.DefaultDataSource); dataRoot.MoveToRoot(); root = SyncToNavigator(previousRoot, dataRoot); root.MoveToRoot(); iterator.Create(root, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1)); while (iterator.MoveNext()) { level1.Create(iterator.Current, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1)); while (level1.MoveNext()) { level2.Create(level1.Current, runtime.GetAtomizedName(16), runtime.GetAtomizedName(1)); while (level2.MoveNext()) { level3.Create(level2.Current, runtime.GetAtomizedName(17), runtime.GetAtomizedName(1)); while (level3.MoveNext()) { result.AddClone(level3.Current); } } } }
            runtime.SetGlobalValue(7, result);
        }
        // A later change to the data source does not refresh this list, because the slot is
        // already marked computed.
        return (IList<XPathNavigator>) runtime.GetGlobalValue(7);
    }
}
