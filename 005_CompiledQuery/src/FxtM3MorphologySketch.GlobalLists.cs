    /*
     * Builds and caches, once per query runtime, a set of node lists drawn from the default input
     * document, each held in its own numbered global-value slot of the XmlQueryRuntime. Each
     * accessor checks IsGlobalComputed for its slot. On the first call it walks from the document
     * root through a fixed chain of child element names, sometimes ending in a descendant search,
     * clones each matching node into a fresh XmlQueryNodeSequence and stores it with
     * SetGlobalValue; later calls skip the walk and return the stored list. MoInflAffMsas and
     * MoDerivAffMsas start from the list returned by MorphoSyntaxAnalyses instead of the root.
     * FsFeatStrucTypes alone merges child content through a ContentMergeIterator and filters on a
     * text value.
     */
    using System;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using System.Xml.Xsl.Runtime;
    
public static partial class FxtM3MorphologySketch {
    
    // Global Variables and Parameters
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoStemAllomorphs(XmlQueryRuntime runtime) {
        // Slot 16 is filled at most once per runtime: the first call walks the document and stores
        // the result, and every later call falls through to the GetGlobalValue read below and gets
        // that same stored sequence.
        if ((runtime.IsGlobalComputed(16) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 16;
            // CreateOrReuse with null yields a new, empty sequence, so a list built here never
            // shares entries with another slot's list.
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            // The default data source is the input document; moving to its root makes the walk
            // start at the top whatever node the navigator was on, and root is then placed at that
            // same position for the iterators below.
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            // One ElementContentIterator per step of the path; each inner iterator is re-created
            // for every node the outer one yields, so the nested loops follow a fixed child path
            // down from the root.
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            // Each Create call selects child elements by the local name and namespace at the given
            // atomized-name indexes; every step uses namespace index 1, so all four names must be
            // in that namespace to match.
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        // The last step differs from MoAffixAllomorphs only in its name (index 21
                        // here, 22 there). For example, one level1 node with two level2 children,
                        // each holding one level3 node with three matches, yields six entries.
                        matches.Create(level3.Current, runtime.GetAtomizedName(21), runtime.GetAtomizedName(1));
                        while (matches.MoveNext()) {
                            // AddClone stores a copy because the iterator repositions its Current
                            // navigator on each MoveNext; adding that navigator itself would leave
                            // the entries tracking the iterator's latest position. Entries come
                            // out in document order because each level walks its children in
                            // order.
                            sequence.AddClone(matches.Current);
                        }
                    }
                }
            }
            // The sequence is stored even when empty, so a document without the path still marks
            // the slot computed and is not walked again.
            runtime0.SetGlobalValue(index, sequence);
        }
        // The stored object is the XmlQueryNodeSequence built above, which implements the
        // navigator list interface, so the cast holds.
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(16)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoAffixAllomorphs(XmlQueryRuntime runtime) {
        // Slot 17 repeats the walk through names 0, 14 and 20, but keeps children named by index
        // 22 at the last step.
        if ((runtime.IsGlobalComputed(17) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 17;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        // Positions continues one step below these same index-22 elements, so its
                        // results are children of nodes collected here.
                        matches.Create(level3.Current, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
                        while (matches.MoveNext()) {
                            sequence.AddClone(matches.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(17)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> PhoneEnvs(XmlQueryRuntime runtime) {
        // Slot 18 starts with the same three child steps as the allomorph lists, then replaces the
        // last child step with a descendant search.
        if ((runtime.IsGlobalComputed(18) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 18;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            DescendantIterator descendants = new DescendantIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        // The descendant search matches by name filter 4, and with the third
                        // argument false it leaves out the level3 node itself, so matches may sit
                        // at any depth below it. Because level3 nodes are siblings, their subtrees
                        // do not overlap and no node is added twice.
                        descendants.Create(level3.Current, runtime.GetNameFilter(4), false);
                        while (descendants.MoveNext()) {
                            sequence.AddClone(descendants.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(18)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> Positions(XmlQueryRuntime runtime) {
        // Slot 19 extends the affix-allomorph path by one step: it collects children named by
        // index 24 under each index-22 element.
        if ((runtime.IsGlobalComputed(19) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 19;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator level4 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(14), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(20), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        level4.Create(level3.Current, runtime.GetAtomizedName(22), runtime.GetAtomizedName(1));
                        while (level4.MoveNext()) {
                            // Two index-22 elements holding two and zero such children give two
                            // entries; an element with none adds nothing.
                            matches.Create(level4.Current, runtime.GetAtomizedName(24), runtime.GetAtomizedName(1));
                            while (matches.MoveNext()) {
                                sequence.AddClone(matches.Current);
                            }
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(19)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoInflAffMsas(XmlQueryRuntime runtime) {
        // Slot 20 is derived from another cached list instead of from the document, so
        // MorphoSyntaxAnalyses is called first and computes that list if its slot is still empty.
        if ((runtime.IsGlobalComputed(20) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 20;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> analyses = MorphoSyntaxAnalyses(runtime);
            ElementContentIterator matches = new ElementContentIterator();
            // Walked by index, so the result follows the order of that list; an empty list leaves
            // this sequence empty, though it is still stored.
            for (int position = 0; position < analyses.Count; position++) {
                // This keeps children named by index 25 of each analysis node; MoDerivAffMsas does
                // the same with index 26, so both draw from the same source nodes.
                matches.Create(analyses[position], runtime.GetAtomizedName(25), runtime.GetAtomizedName(1));
                while (matches.MoveNext()) {
                    sequence.AddClone(matches.Current);
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(20)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoDerivAffMsas(XmlQueryRuntime runtime) {
        // Slot 21 mirrors MoInflAffMsas over the same MorphoSyntaxAnalyses list, keeping only
        // children named by index 26.
        if ((runtime.IsGlobalComputed(21) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 21;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> analyses = MorphoSyntaxAnalyses(runtime);
            ElementContentIterator matches = new ElementContentIterator();
            for (int position = 0; position < analyses.Count; position++) {
                matches.Create(analyses[position], runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
                while (matches.MoveNext()) {
                    sequence.AddClone(matches.Current);
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(21)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoAdhocProhibGrs(XmlQueryRuntime runtime) {
        // Slots 24 to 26 share the path through names 0, 31 and 32; slot 24 ends in a descendant
        // search with name filter 9 instead of a child step.
        if ((runtime.IsGlobalComputed(24) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 24;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            DescendantIterator descendants = new DescendantIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        // The third argument false leaves the index-32 node itself out even if it
                        // would pass the filter; only nodes strictly below it are added.
                        descendants.Create(level3.Current, runtime.GetNameFilter(9), false);
                        while (descendants.MoveNext()) {
                            sequence.AddClone(descendants.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(24)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoMorphAdhocProhibs(XmlQueryRuntime runtime) {
        // Slot 25 collects children named by index 34 under each index-32 element reached through
        // names 0 and 31.
        if ((runtime.IsGlobalComputed(25) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 25;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        matches.Create(level3.Current, runtime.GetAtomizedName(34), runtime.GetAtomizedName(1));
                        while (matches.MoveNext()) {
                            sequence.AddClone(matches.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(25)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> MoAlloAdhocProhibs(XmlQueryRuntime runtime) {
        // Slot 26 collects children named by index 35 under the same index-32 elements, so it
        // differs from MoMorphAdhocProhibs only in that last name.
        if ((runtime.IsGlobalComputed(26) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 26;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(32), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        matches.Create(level3.Current, runtime.GetAtomizedName(35), runtime.GetAtomizedName(1));
                        while (matches.MoveNext()) {
                            sequence.AddClone(matches.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(26)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> FsFeatStrucTypes(XmlQueryRuntime runtime) {
        // Slot 27 feeds descendants of the root's index-0 children into a ContentMergeIterator,
        // which yields their child elements that pass name filter 10. It keeps only those elements
        // that have a qualifying feature child.
        if ((runtime.IsGlobalComputed(27) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 27;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            // The merge takes input nodes one at a time through MoveNext and hands back child
            // content; it asks for another node with NeedInputNode and finishes with NoMoreNodes.
            ContentMergeIterator merge = new ContentMergeIterator();
            merge.Create(runtime.GetNameFilter(10));
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator children = new ElementContentIterator();
            DescendantIterator descendants = new DescendantIterator();
            // descendantsStarted keeps MoveNext from being called on the descendant iterator
            // before its first Create.
            bool descendantsStarted = false;
            ElementContentIterator features = new ElementContentIterator();
            children.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            // needInput starts true so the first merge call is given a node. input stays null when
            // the document yields none, which tells the merge there is nothing left to read.
            bool needInput = true;
            XPathNavigator input = null;
            while (true) {
                if (needInput) {
                    input = null;
                    // This pulls the next descendant across all children: it drains the current
                    // descendant iterator first, then moves to the next index-0 child and
                    // re-creates the search there, repeating while a child has no matches.
                    while (true) {
                        if (descendantsStarted && descendants.MoveNext()) {
                            input = descendants.Current;
                            break;
                        }
                        if (!children.MoveNext()) {
                            // With no child left, every descendant has been fed, and input stays
                            // null for the merge call below.
                            break;
                        }
                        // Descendants matching name filter 11, with false leaving the child itself
                        // out.
                        descendants.Create(children.Current, runtime.GetNameFilter(11), false);
                        descendantsStarted = true;
                    }
                }
                // While needInput is false this call receives null; a fresh node is fetched only
                // after the merge has reported NeedInputNode.
                IteratorResult result = merge.MoveNext(input);
                if (result == IteratorResult.NoMoreNodes) {
                    break;
                }
                // Control goes back to the top so the next descendant is pulled before the merge
                // is called again.
                if (result == IteratorResult.NeedInputNode) {
                    needInput = true;
                    continue;
                }
                // The children of the merged node named by index 38 are checked in order.
                features.Create(merge.Current, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                while (features.MoveNext()) {
                    // The node is kept as soon as one such child has a string value other than
                    // "Phon", compared ordinally, and the break stops it from being added twice.
                    // Example: values Phon then Infl keep it, while only Phon, or no such child at
                    // all, drops it.
                    if (!string.Equals(features.Current.Value, "Phon")) {
                        sequence.AddClone(merge.Current);
                        break;
                    }
                }
                // Resetting needInput lets the next merge call carry on without fetching a new
                // descendant; input is cleared so the last node is not passed in again.
                needInput = false;
                input = null;
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(27)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> ProdRestricts(XmlQueryRuntime runtime) {
        // Slot 28 uses a single child step from the root, then a descendant search with name
        // filter 12, so matches may lie at any depth inside the index-0 elements.
        if ((runtime.IsGlobalComputed(28) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 28;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator children = new ElementContentIterator();
            DescendantIterator descendants = new DescendantIterator();
            children.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (children.MoveNext()) {
                // One descendant iterator is re-created for each child; its third argument false
                // excludes the child itself from the matches.
                descendants.Create(children.Current, runtime.GetNameFilter(12), false);
                while (descendants.MoveNext()) {
                    sequence.AddClone(descendants.Current);
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(28)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> InflectionClasses(XmlQueryRuntime runtime) {
        // Slot 29 repeats the ProdRestricts walk with name filter 6, so the two lists differ only
        // in which descendants pass the filter.
        if ((runtime.IsGlobalComputed(29) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 29;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator children = new ElementContentIterator();
            DescendantIterator descendants = new DescendantIterator();
            children.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (children.MoveNext()) {
                descendants.Create(children.Current, runtime.GetNameFilter(6), false);
                while (descendants.MoveNext()) {
                    sequence.AddClone(descendants.Current);
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(29)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> PhEnvironments(XmlQueryRuntime runtime) {
        // Slot 30 follows names 0, 40 and 41, then collects index-42 children; PhPhonemes shares
        // the first two of these steps.
        if ((runtime.IsGlobalComputed(30) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 30;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(41), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        matches.Create(level3.Current, runtime.GetAtomizedName(42), runtime.GetAtomizedName(1));
                        while (matches.MoveNext()) {
                            sequence.AddClone(matches.Current);
                        }
                    }
                }
            }
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(30)));
    }
    
    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> PhPhonemes(XmlQueryRuntime runtime) {
        // Slot 31 is the deepest walk: five child steps through names 0, 40, 43, 44 and 45, then
        // children named by index 46, so a match needs every intermediate element to be present.
        if ((runtime.IsGlobalComputed(31) == false)) {
            XmlQueryRuntime runtime0 = runtime;
            int index = 31;
            XmlQueryNodeSequence sequence = XmlQueryNodeSequence.CreateOrReuse(null);
            XPathNavigator source = null;
            source = SyncToNavigator(source, runtime.ExternalContext.DefaultDataSource);
            source.MoveToRoot();
            XPathNavigator root = null;
            root = SyncToNavigator(root, source);
            root.MoveToRoot();
            ElementContentIterator level1 = new ElementContentIterator();
            ElementContentIterator level2 = new ElementContentIterator();
            ElementContentIterator level3 = new ElementContentIterator();
            ElementContentIterator level4 = new ElementContentIterator();
            ElementContentIterator level5 = new ElementContentIterator();
            ElementContentIterator matches = new ElementContentIterator();
            level1.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
            while (level1.MoveNext()) {
                level2.Create(level1.Current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
                while (level2.MoveNext()) {
                    level3.Create(level2.Current, runtime.GetAtomizedName(43), runtime.GetAtomizedName(1));
                    while (level3.MoveNext()) {
                        level4.Create(level3.Current, runtime.GetAtomizedName(44), runtime.GetAtomizedName(1));
                        while (level4.MoveNext()) {
                            level5.Create(level4.Current, runtime.GetAtomizedName(45), runtime.GetAtomizedName(1));
                            while (level5.MoveNext()) {
                                // A missing element at any level ends that branch early: an
                                // index-44 node with no index-45 children contributes nothing,
                                // while one with two such children each holding three matches
                                // contributes six.
                                matches.Create(level5.Current, runtime.GetAtomizedName(46), runtime.GetAtomizedName(1));
                                while (matches.MoveNext()) {
                                    sequence.AddClone(matches.Current);
                                }
                            }
                        }
                    }
                }
            }
            // This stores the result once for slot 31; later calls return this same sequence
            // without walking the document again.
            runtime0.SetGlobalValue(index, sequence);
        }
        return ((System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator>)(runtime.GetGlobalValue(31)));
    }
}
