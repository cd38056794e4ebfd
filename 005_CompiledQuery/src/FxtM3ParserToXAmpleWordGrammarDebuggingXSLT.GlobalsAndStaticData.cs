/*
 * Lazily computes and caches five global values for one run of an XSLT query over the runtime's
 * default input document. Three of them are node lists picked by fixed child-element paths from
 * the document root. The other two are result tree fragments that hold text built from attributes
 * of selected nodes. Each accessor owns one XmlQueryRuntime global slot (3 through 7): it builds
 * its value on the first call, stores it with SetGlobalValue, and from then on returns the stored
 * value, so callers may invoke the accessors in any order. Element and attribute names are
 * resolved by index through GetAtomizedName, and the union of two paths is driven through
 * UnionIterator's request-and-answer protocol.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;

/* This file was generated using Microsoft's XslCompiledTransform, from the XSL in: FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl */

public static partial class FxtM3ParserToXAmpleWordGrammarDebuggingXSLT {
    /// <summary>
    /// Returns slot 3. It first walks two child steps from the root (name 0, then name 6). It keeps
    /// each element at that depth that has at least one child named 7 or 8. The union of those two
    /// child sets serves only as an existence test, so the parents are returned, not the matching
    /// children.
    /// </summary>
    private static IList<XPathNavigator> compoundRules(XmlQueryRuntime runtime) {
        XmlQueryNodeSequence nd0 = default(XmlQueryNodeSequence);
        ElementContentIterator it1 = default(ElementContentIterator);
        XPathNavigator node2 = default(XPathNavigator),
        node6 = default(XPathNavigator);
        ElementContentIterator it3 = default(ElementContentIterator);
        UnionIterator node5 = default(UnionIterator);
        ElementContentIterator it4 = default(ElementContentIterator),
        it7 = default(ElementContentIterator);
        // The body runs only while slot 3 has no value. After SetGlobalValue, every later call
        // goes straight to the cast at the end.
        if ((!runtime.IsGlobalComputed(3))) {
            XmlQueryRuntime f = runtime;
            Int32 t = 3;
            nd0 = XmlQueryNodeSequence.CreateOrReuse(nd0);
            XmlQueryNodeSequence i = nd0;
            XPathNavigator g = node2;
            // The walk starts from a navigator placed on the default data source and moved to its
            // root. node2 is the start point for the child iteration that follows.
            node6 = SyncToNavigator(node6, runtime.ExternalContext.DefaultDataSource);
            node6.MoveToRoot();
            node2 = SyncToNavigator(g, node6);
            node2.MoveToRoot();
            // Iterates the root's child elements whose local name is atomized name 0 in namespace
            // 1. The name and namespace indices are used the same way in every iterator below.
            it1.Create(node2, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            
            while (it1.MoveNext()) {
                it3.Create(it1.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
                
                while (it3.MoveNext()) {
                    // Each candidate gets a freshly initialized union, so state from the previous
                    // candidate never carries over.
                    node5.Create(runtime);
                    it4.Create(it3.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
                    // side picks the input to pull from: 1 is the children named 7, 2 is the
                    // children named 8. If the chosen input is exhausted, node stays null, and the
                    // union reads that as the end of that input.
                    Int32 side = 1;
                    bool found = false;
                    
                    while (true) {
                        XPathNavigator node = null;
                        if (side == 1 && it4.MoveNext()) {
                            node = it4.Current;
                        }
                        else if (side == 2 && it7.MoveNext()) {
                            node = it7.Current;
                        }
                        
                        // The union answers with InitRightIterator once the first left input (node
                        // or null) arrives. It answers NeedLeftNode or NeedRightNode to ask for
                        // more from one side, NoMoreNodes when both sides have ended, and
                        // otherwise reports that a merged node is ready.
                        SetIteratorResult result = node5.MoveNext(node);
                        if (result == SetIteratorResult.NoMoreNodes) {
                            break;
                        }
                        if (result == SetIteratorResult.InitRightIterator) {
                            // The right-hand iterator is created only when the union asks for it,
                            // and it always starts from the same candidate element as the left
                            // one.
                            it7.Create(it3.Current, runtime.GetAtomizedName(8), runtime.GetAtomizedName(1));
                            side = 2;
                        }
                        else if (result == SetIteratorResult.NeedLeftNode) {
                            side = 1;
                        }
                        else if (result == SetIteratorResult.NeedRightNode) {
                            side = 2;
                        }
                        else {
                            // The first merged node proves a matching child exists, so merging
                            // stops at once. For example, a candidate with no name-7 child and one
                            // name-8 child first sends null, then gets InitRightIterator, then
                            // receives the name-8 child and is kept. A candidate with neither kind
                            // of child ends with NoMoreNodes and is skipped.
                            found = true;
                            break;
                        }
                    }
                    
                    if (found) {
                        // A clone is stored because it3.Current moves as the iteration continues.
                        i.AddClone(it3.Current);

                        i = nd0;
                    }
                }
            }
            
            // Slot 3 holds a node sequence, which is what the cast on the return line expects.
            f.SetGlobalValue(t, nd0);
            
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(3)));
    }
    
    /// <summary>
    /// Returns slot 4, the union in document order without duplicates of two three-step paths from
    /// the root: name 0, then 6, then 7 (left), and name 0, then 6, then 8 (right). Unlike
    /// compoundRules, it returns the matching grandchildren themselves.
    /// </summary>
    private static IList<XPathNavigator> compounds(XmlQueryRuntime runtime) {
        XmlQueryNodeSequence nd0 = default(XmlQueryNodeSequence);
        UnionIterator node1 = default(UnionIterator);
        ElementContentIterator it2 = default(ElementContentIterator);
        XPathNavigator node3 = default(XPathNavigator),
        node17 = default(XPathNavigator),
        node27 = default(XPathNavigator),
        node28 = default(XPathNavigator);
        ElementContentIterator it4 = default(ElementContentIterator),
        it6 = default(ElementContentIterator),
        it8 = default(ElementContentIterator),
        it10 = default(ElementContentIterator),
        it12 = default(ElementContentIterator);
        if ((!runtime.IsGlobalComputed(4))) {
            XmlQueryRuntime e = runtime;
            Int32 s = 4;
            nd0 = XmlQueryNodeSequence.CreateOrReuse(nd0);
            XmlQueryNodeSequence h = nd0;
            // A single union spans the whole evaluation, so nodes reached through different
            // parents are merged together.
            node1.Create(runtime);
            XPathNavigator f = node3;
            node17 = SyncToNavigator(node17, runtime.ExternalContext.DefaultDataSource);
            node17.MoveToRoot();
            node3 = SyncToNavigator(f, node17);
            node3.MoveToRoot();
            it2.Create(node3, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            
            // The has flags record whether the middle and inner iterators of each side currently
            // exist. The nested loops flatten three levels into one stream. They take the next
            // inner node if there is one; otherwise they advance the level above and rebuild the
            // inner iterator. When the outermost level ends, they break with node still null.
            bool hasIt4 = false, hasIt6 = false, hasIt10 = false, hasIt12 = false;
            Int32 side = 1;
            
            while (true) {
                XPathNavigator node = null;
                if (side == 1) {
                    while (true) {
                        // For example, a name-0 child holding one name-6 element that has two
                        // name-7 children yields those two nodes on successive passes. The next
                        // pass finds every level exhausted and hands null to the union.
                        if (hasIt6 && it6.MoveNext()) {
                            node = it6.Current;
                            break;
                        }
                        hasIt6 = false;
                        if (hasIt4 && it4.MoveNext()) {
                            it6.Create(it4.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
                            hasIt6 = true;
                            continue;
                        }
                        hasIt4 = false;
                        if ((it2.MoveNext() == false)) {
                            break;
                        }
                        it4.Create(it2.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
                        hasIt4 = true;
                    }
                }
                else if (side == 2) {
                    while (true) {
                        if (hasIt12 && it12.MoveNext()) {
                            node = it12.Current;
                            break;
                        }
                        hasIt12 = false;
                        if (hasIt10 && it10.MoveNext()) {
                            it12.Create(it10.Current, runtime.GetAtomizedName(8), runtime.GetAtomizedName(1));
                            hasIt12 = true;
                            continue;
                        }
                        hasIt10 = false;
                        if ((it8.MoveNext() == false)) {
                            break;
                        }
                        it10.Create(it8.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
                        hasIt10 = true;
                    }
                }
                
                SetIteratorResult result = node1.MoveNext(node);
                if (result == SetIteratorResult.NoMoreNodes) {
                    break;
                }
                // The right path gets its own root navigator (node27 from node28), so positioning
                // it cannot disturb the navigators the left path is still using.
                if (result == SetIteratorResult.InitRightIterator) {
                    XPathNavigator g = node27;
                    node28 = SyncToNavigator(node28, runtime.ExternalContext.DefaultDataSource);
                    node28.MoveToRoot();
                    node27 = SyncToNavigator(g, node28);
                    node27.MoveToRoot();
                    it8.Create(node27, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
                    // The right-side flags are cleared so the right stream starts at its outermost
                    // level.
                    hasIt10 = false;
                    hasIt12 = false;
                    side = 2;
                }
                else if (result == SetIteratorResult.NeedLeftNode) {
                    side = 1;
                }
                else if (result == SetIteratorResult.NeedRightNode) {
                    side = 2;
                }
                else {
                    // The union reuses its current navigator, so a clone is appended to keep the
                    // position.
                    h.AddClone(node1.Current);

                    h = nd0;
                    // Side 0 pulls nothing. The union's next answer, given null, only says which
                    // side to advance.
                    side = 0;
                }
            }
            
            e.SetGlobalValue(s, nd0);
            
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(4)));
    }
    
    /// <summary>
    /// Returns slot 5: every element reached by the path name 0, then name 2, then name 3 from the
    /// root. They are collected in the order of the nested walk, with no union or duplicate
    /// removal.
    /// </summary>
    private static IList<XPathNavigator> partsOfSpeech(XmlQueryRuntime runtime) {
        XmlQueryNodeSequence nd0 = default(XmlQueryNodeSequence);
        ElementContentIterator it1 = default(ElementContentIterator);
        XPathNavigator node2 = default(XPathNavigator),
        node5 = default(XPathNavigator);
        ElementContentIterator it3 = default(ElementContentIterator),
        it4 = default(ElementContentIterator);
        if ((!runtime.IsGlobalComputed(5))) {
            XmlQueryRuntime f = runtime;
            Int32 t = 5;
            nd0 = XmlQueryNodeSequence.CreateOrReuse(nd0);
            XmlQueryNodeSequence i = nd0;
            XPathNavigator g = node2;
            node5 = SyncToNavigator(node5, runtime.ExternalContext.DefaultDataSource);
            node5.MoveToRoot();
            node2 = SyncToNavigator(g, node5);
            node2.MoveToRoot();
            it1.Create(node2, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            
            while (it1.MoveNext()) {
                it3.Create(it1.Current, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
                
                while (true) {
                    if ((it3.MoveNext() == false)) {
                        break;
                    }
                    it4.Create(it3.Current, runtime.GetAtomizedName(3), runtime.GetAtomizedName(1));
                    
                    while (true) {
                        if ((it4.MoveNext() == false)) {
                            break;
                        }
                        // Each grandchild is cloned into the sequence as the innermost iterator
                        // reaches it.
                        i.AddClone(it4.Current);

                        i = nd0;
                    }
                }
            }
            
            // Slot 5 holds a node sequence, matching the cast on the return line.
            f.SetGlobalValue(t, nd0);
            
        }
        return ((IList<XPathNavigator>)(runtime.GetGlobalValue(5)));
    }
    
    /// <summary>
    /// Builds slot 6 as a result tree fragment holding text only. For each element on the path name
    /// 0, 9, 10, 11 from the root, it gathers nodes through pk and filters and sorts them. It then
    /// writes one group made of "Not", a run of "StemName" plus attribute-15 values, and a trailing
    /// space. Groups that would be empty are omitted.
    /// </summary>
    private static XPathNavigator sAllStemNamesUsedInLexicalEntries(XmlQueryRuntime runtime) {
        ElementContentIterator it1 = default(ElementContentIterator);
        XPathNavigator node2 = default(XPathNavigator),
        node5 = default(XPathNavigator);
        ElementContentIterator it3 = default(ElementContentIterator),
        it4 = default(ElementContentIterator),
        it6 = default(ElementContentIterator),
        it7 = default(ElementContentIterator),
        it9 = default(ElementContentIterator);
        XmlQueryNodeSequence nd9 = default(XmlQueryNodeSequence),
        nd12 = default(XmlQueryNodeSequence);
        XmlSortKeyAccumulator ks10 = default(XmlSortKeyAccumulator);
        UnionIterator node13 = default(UnionIterator);
        PrecedingSiblingDocOrderIterator node20 = default(PrecedingSiblingDocOrderIterator);
        XPathNavigator node26 = default(XPathNavigator),
        node27 = default(XPathNavigator),
        node31 = default(XPathNavigator),
        node33 = default(XPathNavigator),
        node34 = default(XPathNavigator),
        node35 = default(XPathNavigator);
        if ((!runtime.IsGlobalComputed(6))) {
            XmlQueryRuntime f = runtime;
            Int32 t = 6;
            XmlQueryOutput ou;
            // Opens the outer fragment. Each nested StartRtfConstruction switches ou to a new
            // fragment, and the matching EndRtfConstruction hands back the enclosing writer, so
            // the calls must stay paired.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl", out ou);
            XPathNavigator g = node2;
            node5 = SyncToNavigator(node5, runtime.ExternalContext.DefaultDataSource);
            node5.MoveToRoot();
            node2 = SyncToNavigator(g, node5);
            node2.MoveToRoot();
            it1.Create(node2, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            
            while (it1.MoveNext()) {
                it3.Create(it1.Current, runtime.GetAtomizedName(9), runtime.GetAtomizedName(1));
                
                while (true) {
                    if ((it3.MoveNext() == false)) {
                        break;
                    }
                    it4.Create(it3.Current, runtime.GetAtomizedName(10), runtime.GetAtomizedName(1));
                    
                    while (true) {
                        if ((it4.MoveNext() == false)) {
                            break;
                        }
                        it6.Create(it4.Current, runtime.GetAtomizedName(11), runtime.GetAtomizedName(1));
                        
                        while (true) {
                            if ((it6.MoveNext() == false)) {
                                break;
                            }
                            // A separate inner fragment per element lets its text be tested for
                            // emptiness before anything is written to the outer one.
                            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl", out ou);
                            // i1 counts the sorted nodes reached by the output loop. Only the
                            // first node skips the duplicate test.
                            Int32 i1 = 0;
                            nd9 = XmlQueryNodeSequence.CreateOrReuse(nd9);
                            XmlQueryNodeSequence h1 = nd9;
                            // ks10 collects one sort key for each node appended to nd9, in the
                            // same order, so that SortByKeys can reorder nd9.
                            ks10.Create();
                            XmlQueryRuntime c1 = runtime;
                            nd12 = XmlQueryNodeSequence.CreateOrReuse(nd12);
                            XmlQueryNodeSequence d1 = nd12;
                            node13.Create(runtime);
                            it7.Create(it6.Current, runtime.GetAtomizedName(12), runtime.GetAtomizedName(1));
                            // The union merges the element's children named 12 and 13, using the
                            // same side protocol as compoundRules.
                            Int32 side = 1;
                            
                            while (true) {
                                XPathNavigator r1 = null;
                                if (side == 1 && it7.MoveNext()) {
                                    r1 = it7.Current;
                                }
                                else if (side == 2 && it9.MoveNext()) {
                                    r1 = it9.Current;
                                }
                                
                                SetIteratorResult result = node13.MoveNext(r1);
                                if (result == SetIteratorResult.NoMoreNodes) {
                                    break;
                                }
                                // These branches only steer the union and yield no node, so they
                                // restart the loop before any attribute work.
                                if (result == SetIteratorResult.InitRightIterator) {
                                    it9.Create(it6.Current, runtime.GetAtomizedName(13), runtime.GetAtomizedName(1));
                                    side = 2;
                                    continue;
                                }
                                if (result == SetIteratorResult.NeedLeftNode) {
                                    side = 1;
                                    continue;
                                }
                                if (result == SetIteratorResult.NeedRightNode) {
                                    side = 2;
                                    continue;
                                }
                                
                                // A merged node is in hand. Side 0 means the next union call is
                                // made with null and answers which side to pull next.
                                side = 0;
                                node26 = SyncToNavigator(node26, node13.Current);
                                // Merged nodes without attribute 14 add nothing to the candidate
                                // list.
                                if ((node26.MoveToAttribute(runtime.GetAtomizedName(14), runtime.GetAtomizedName(1)) == false)) {
                                    continue;
                                }
                                
                                IList<XPathNavigator> obj;
                                Int32 i;
                                // The value of attribute 14 is passed to pk together with the
                                // current element, and every entry of the returned list is cloned
                                // into nd12 in list order.
                                obj = pk(runtime, it6.Current, node26.Value);
                                i = -1;
                                
                                while (true) {
                                    i++;
                                    if (i < obj.Count) {
                                        d1.AddClone(obj[i]);

                                        d1 = nd12;
                                        continue;
                                    }
                                    break;
                                }
                            }
                            
                            Int32 k1;
                            // Lists returned for different merged nodes may overlap or be out of
                            // order. DocOrderDistinct puts them in document order and drops
                            // repeats before filtering.
                            IList<XPathNavigator> l1 = c1.DocOrderDistinct(nd12);
                            k1 = -1;
                            XPathNavigator o1;
                            
                            while (true) {
                                k1++;
                                if ((k1 >= l1.Count)) {
                                    break;
                                }
                                
                                o1 = l1[k1];
                                node27 = SyncToNavigator(node27, o1);
                                // A node is kept only if attribute 15 exists and is not "0",
                                // attribute 16 exists and is exactly "0", and attribute 17 exists
                                // and equals neither sDiscontiguousPhrase's nor sPhrase's string
                                // value. The tests use ordinal string equality: "00" passes the
                                // first test but fails the second.
                                if ((node27.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)) == false)) {
                                    continue;
                                }
                                
                                if (string.Equals(node27.Value, "0")) {
                                    continue;
                                }
                                
                                node31 = SyncToNavigator(node31, o1);
                                if ((node31.MoveToAttribute(runtime.GetAtomizedName(16), runtime.GetAtomizedName(1)) == false)) {
                                    continue;
                                }
                                
                                if ((string.Equals(node31.Value, "0") == false)) {
                                    continue;
                                }
                                
                                node33 = SyncToNavigator(node33, o1);
                                if ((node33.MoveToAttribute(runtime.GetAtomizedName(17), runtime.GetAtomizedName(1)) == false)) {
                                    continue;
                                }
                                
                                // The comparison value is re-read through the accessor for each
                                // candidate node.
                                if ((string.Equals(node33.Value, sDiscontiguousPhrase(runtime).Value) != false)) {
                                    continue;
                                }
                                
                                node34 = SyncToNavigator(node34, o1);
                                if ((node34.MoveToAttribute(runtime.GetAtomizedName(17), runtime.GetAtomizedName(1)) == false)) {
                                    continue;
                                }
                                
                                if ((string.Equals(node34.Value, sPhrase(runtime).Value) != false)) {
                                    continue;
                                }
                                
                                h1.AddClone(o1);

                                XmlCollation o;
                                o = runtime.GetCollation(0);
                                node35 = SyncToNavigator(node35, o1);
                                // The sort key is attribute 15's value as a string under collation
                                // 0. The empty-string fallback cannot apply here, because the
                                // filter above already required the attribute.
                                ks10.AddStringSortKey(o, ((node35.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) 
                                            == false ? "" : node35.Value));
                                // Closing the key here keeps exactly one key per node added to
                                // nd9.
                                ks10.FinishSortKeys();

                                h1 = nd9;
                            }
                            
                            // Reorders the kept nodes by their attribute-15 strings before any
                            // output is written.
                            nd9.SortByKeys(ks10.Keys);
                            
                            Int32 j1 = -1;
                            XPathNavigator n;
                            
                            while (true) {
                                j1++;
                                if ((j1 >= nd9.Count)) {
                                    break;
                                }
                                
                                n = nd9[j1];
                                i1++;
                                // For each node after the first, its preceding sibling elements in
                                // the input document are scanned, not earlier entries of the
                                // sorted list. If any sibling has attribute 15 with the same
                                // value, the node is skipped. For example, with two siblings both
                                // valued "3", the later sibling is dropped whenever it is not
                                // first in the sorted list. The earlier sibling is kept, because
                                // its preceding siblings do not include the later one.
                                if ((i1 != 1)) {
                                    bool duplicate = false;
                                    node20.Create(n, runtime.GetTypeFilter(XPathNodeType.Element));

                                    while (node20.MoveNext()) {
                                        node26 = SyncToNavigator(node26, node20.Current);
                                        if ((node26.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)) == false)) {
                                            continue;
                                        }
                                        
                                        node27 = SyncToNavigator(node27, n);
                                        if (node27.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)) 
                                                    && string.Equals(node26.Value, node27.Value)) {
                                            duplicate = true;
                                            break;
                                        }
                                    }
                                    
                                    if (duplicate) {
                                        continue;
                                    }
                                }
                                
                                // The literal and the value are written with no separator, so a
                                // value of "3" becomes "StemName3".
                                ou.WriteStringUnchecked("StemName");
                                node34 = SyncToNavigator(node34, n);
                                ou.WriteStringUnchecked(((node34.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1))) 
                                            == false ? "" : node34.Value));
                            }
                            
                            // Ending the inner fragment returns ou to the outer fragment. q1's
                            // string value is all the text written for this element.
                            XPathNavigator q1 = runtime.EndRtfConstruction(out ou);
                            // For example, inner text "StemName3StemName7" becomes
                            // "NotStemName3StemName7 " in the outer fragment, and the trailing
                            // space separates it from the next group. Elements whose filtered list
                            // was empty leave no trace.
                            if (q1.Value.Length > 0) {
                                ou.WriteStringUnchecked("Not");
                                ou.WriteStringUnchecked(q1.Value);
                                ou.WriteStringUnchecked(" ");
                            }
                        }
                    }
                }
            }
            
            // Closing the outer fragment yields the navigator stored in slot 6, which the return
            // line casts to XPathNavigator.
            f.SetGlobalValue(t, runtime.EndRtfConstruction(out ou));
            
        }
        return ((XPathNavigator)(runtime.GetGlobalValue(6)));
    }
    
    /// <summary>
    /// Returns slot 7, a result tree fragment. Its content is whatever is produced while the
    /// fragment is open, and here that span contains only the call to rj with slot 6's value.
    /// </summary>
    private static XPathNavigator sUniqueStemNamesUsedInLexicalEntries(XmlQueryRuntime runtime) {
        XmlQueryOutput ou;
        XmlQueryNodeSequence nd0 = default(XmlQueryNodeSequence);
        if ((!runtime.IsGlobalComputed(7))) {
            XmlQueryRuntime f = runtime;
            Int32 t = 7;
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToXAmpleWordGrammarDebuggingXSLT.xsl", out ou);
            XmlQueryRuntime i = runtime;
            // Reading slot 6 through its accessor computes it first if needed, so this accessor
            // can be called before sAllStemNamesUsedInLexicalEntries. The fragment is wrapped as a
            // one-item node sequence.
            nd0 = XmlQueryNodeSequence.CreateOrReuse(nd0, sAllStemNamesUsedInLexicalEntries(runtime));
            rj(i, nd0);
            // The fragment is closed after rj returns, and its navigator becomes the cached value
            // for slot 7.
            f.SetGlobalValue(t, runtime.EndRtfConstruction(out ou));
            
        }
        return ((XPathNavigator)(runtime.GetGlobalValue(7)));
    }
    
    #pragma warning disable 414
    private static Object staticData = new byte[] {0, 233, 253, 0, 0, 0, 0, 1, 2, 13, 10, 1, 1, 2, 32, 32, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 1, 8, 116, 101, 120, 116, 47, 120, 109, 108, 0, 0, 0, 1, 1, 0, 0, 0, 0, 51, 0, 0, 0, 6, 77, 51, 68, 117, 109, 112, 0, 13, 80, 97, 114, 116, 115, 79, 102, 83, 112, 101, 101, 99, 104, 12, 80, 97, 114, 116, 79, 102, 83, 112, 101, 101, 99, 104, 14, 65, 102, 102, 105, 120, 84, 101, 109, 112, 108, 97, 116, 101, 115, 19, 77, 111, 73, 110, 102, 108, 65, 102, 102, 105, 120, 84, 101, 109, 112, 108, 97, 116, 101, 13, 67, 111, 109, 112, 111, 117, 110, 100, 82, 117, 108, 101, 115, 13, 77, 111, 69, 120, 111, 67, 111, 109, 112, 111, 117, 110, 100, 14, 77, 111, 69, 110, 100, 111, 67, 111, 109, 112, 111, 117, 110, 100, 7, 76, 101, 120, 105, 99, 111, 110, 7, 69, 110, 116, 114, 105, 101, 115, 8, 76, 101, 120, 69, 110, 116, 114, 121, 14, 65, 108, 116, 101, 114, 110, 97, 116, 101, 70, 111, 114, 109, 115, 10, 76, 101, 120, 101, 109, 101, 70, 111, 114, 109, 3, 100, 115, 116, 8, 83, 116, 101, 109, 78, 97, 109, 101, 10, 73, 115, 65, 98, 115, 116, 114, 97, 99, 116, 9, 77, 111, 114, 112, 104, 84, 121, 112, 101, 16, 70, 115, 67, 111, 109, 112, 108, 101, 120, 70, 101, 97, 116, 117, 114, 101, 15, 70, 115, 67, 108, 111, 115, 101, 100, 70, 101, 97, 116, 117, 114, 101, 2, 73, 100, 15, 77, 111, 73, 110, 102, 108, 65, 102, 102, 105, 120, 83, 108, 111, 116, 9, 77, 111, 83, 116, 101, 109, 77, 115, 97, 10, 77, 111, 83, 116, 101, 109, 78, 97, 109, 101, 12, 70, 115, 83, 121, 109, 70, 101, 97, 116, 86, 97, 108, 15, 77, 111, 83, 116, 101, 109, 65, 108, 108, 111, 109, 111, 114, 112, 104, 13, 67, 109, 80, 111, 115, 115, 105, 98, 105, 108, 105, 116, 121, 12, 80, 114, 111, 100, 82, 101, 115, 116, 114, 105, 99, 116, 9, 83, 116, 101, 109, 78, 97, 109, 101, 115, 4, 78, 97, 109, 101, 5, 70, 105, 110, 97, 108, 11, 80, 114, 101, 102, 105, 120, 83, 108, 111, 116, 115, 11, 83, 117, 102, 102, 105, 120, 83, 108, 111, 116, 115, 16, 83, 117, 98, 80, 111, 115, 115, 105, 98, 105, 108, 105, 116, 105, 101, 115, 1, 110, 7, 76, 101, 102, 116, 77, 115, 97, 8, 82, 105, 103, 104, 116, 77, 115, 97, 11, 70, 115, 70, 101, 97, 116, 83, 116, 114, 117, 99, 7, 82, 101, 103, 105, 111, 110, 115, 14, 70, 115, 67, 111, 109, 112, 108, 101, 120, 86, 97, 108, 117, 101, 12, 65, 98, 98, 114, 101, 118, 105, 97, 116, 105, 111, 110, 7, 70, 101, 97, 116, 117, 114, 101, 13, 70, 115, 67, 108, 111, 115, 101, 100, 86, 97, 108, 117, 101, 5, 86, 97, 108, 117, 101, 15, 73, 110, 102, 108, 101, 99, 116, 105, 111, 110, 67, 108, 97, 115, 115, 11, 77, 111, 73, 110, 102, 108, 67, 108, 97, 115, 115, 17, 73, 110, 102, 108, 101, 99, 116, 105, 111, 110, 67, 108, 97, 115, 115, 101, 115, 8, 79, 112, 116, 105, 111, 110, 97, 108, 13, 79, 118, 101, 114, 114, 105, 100, 105, 110, 103, 77, 115, 97, 5, 84, 111, 77, 115, 97, 8, 72, 101, 97, 100, 76, 97, 115, 116, 0, 0, 0, 0, 23, 0, 0, 0, 18, 1, 19, 1, 3, 1, 21, 1, 22, 1, 23, 1, 24, 1, 25, 1, 26, 1, 27, 1, 31, 1, 32, 1, 33, 1, 29, 1, 37, 1, 38, 1, 40, 1, 42, 1, 45, 1, 46, 1, 28, 1, 5, 1, 4, 1, 1, 0, 0, 0, 0, 12, 1, 2, 0, 0, 0, 255, 255, 255, 255, 0, 0, 0, 0, 255, 255, 255, 255, 0, 64, 0, 0, 8, 0, 0, 0, 20, 115, 68, 105, 115, 99, 111, 110, 116, 105, 103, 117, 111, 117, 115, 80, 104, 114, 97, 115, 101, 7, 115, 80, 104, 114, 97, 115, 101, 14, 97, 102, 102, 105, 120, 84, 101, 109, 112, 108, 97, 116, 101, 115, 13, 99, 111, 109, 112, 111, 117, 110, 100, 82, 117, 108, 101, 115, 9, 99, 111, 109, 112, 111, 117, 110, 100, 115, 13, 112, 97, 114, 116, 115, 79, 102, 83, 112, 101, 101, 99, 104, 33, 115, 65, 108, 108, 83, 116, 101, 109, 78, 97, 109, 101, 115, 85, 115, 101, 100, 73, 110, 76, 101, 120, 105, 99, 97, 108, 69, 110, 116, 114, 105, 101, 115, 36, 115, 85, 110, 105, 113, 117, 101, 83, 116, 101, 109, 78, 97, 109, 101, 115, 85, 115, 101, 100, 73, 110, 76, 101, 120, 105, 99, 97, 108, 69, 110, 116, 114, 105, 101, 115, 0, 0, 0, 0};
    #pragma warning restore 414
}
