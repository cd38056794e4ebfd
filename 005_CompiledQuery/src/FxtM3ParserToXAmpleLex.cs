[System.CodeDom.Compiler.GeneratedCode("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class FxtM3ParserToXAmpleLex {

    private static System.Type[] ebTypes;

    private static System.Xml.XPath.XPathNavigator SyncToNavigator(System.Xml.XPath.XPathNavigator navigatorThis, System.Xml.XPath.XPathNavigator navigatorFrom) {
        if (((navigatorThis != null) 
                    && navigatorThis.MoveTo(navigatorFrom))) {
            return navigatorThis;
        }
        return navigatorFrom.Clone();
    }

    private static void Execute(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        FxtM3ParserToXAmpleLex.Root(runtime);
    }

    private static void Root(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime) {
        System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
        output.WriteStartRoot();
        FxtM3ParserToXAmpleLex.ApplyTemplates(runtime, runtime.ExternalContext.DefaultDataSource);
        output.WriteEndRoot();
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lr(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 0, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(3), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 0, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> ls(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 1, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.ElementContentIterator iter = default(System.Xml.Xsl.Runtime.ElementContentIterator), iter0 = default(System.Xml.Xsl.Runtime.ElementContentIterator), iter1 = default(System.Xml.Xsl.Runtime.ElementContentIterator), iter2 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
            while (iter.MoveNext()) {
                iter0.Create(iter.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
                while (iter0.MoveNext()) {
                    iter1.Create(iter0.Current, runtime.GetAtomizedName(7), runtime.GetAtomizedName(1));
                    while (iter1.MoveNext()) {
                        iter2.Create(iter1.Current, runtime.GetAtomizedName(11), runtime.GetAtomizedName(1));
                        while (iter2.MoveNext()) {
                            System.Xml.Xsl.Runtime.ElementContentIterator iter3 = default(System.Xml.Xsl.Runtime.ElementContentIterator);
                            iter3.Create(iter2.Current, runtime.GetAtomizedName(12), runtime.GetAtomizedName(1));
                            while (iter3.MoveNext()) {
                                nodeUri = SyncToNavigator(nodeUri, iter3.Current);
                                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                                    index.Add(nodeUri.Value, iter3.Current);
                                }
                            }
                        }
                    }
                }
            }
            runtime.AddNewIndex(input, 1, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lt(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 2, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), node0 = default(System.Xml.XPath.XPathNavigator), nodeUri0 = default(System.Xml.XPath.XPathNavigator), nested;
            System.Xml.Xsl.Runtime.DescendantIterator iter1 = default(System.Xml.Xsl.Runtime.DescendantIterator), iter2 = default(System.Xml.Xsl.Runtime.DescendantIterator);
            System.Xml.Xsl.Runtime.UnionIterator iter = default(System.Xml.Xsl.Runtime.UnionIterator);
            iter.Create(runtime);
            node0 = SyncToNavigator(node0, input);
            node0.MoveToRoot();
            iter1.Create(node0, runtime.GetNameFilter(3), false);
            nested = (iter1.MoveNext() ? iter1.Current : null);
            while (true) {
                System.Xml.Xsl.Runtime.SetIteratorResult setRes = iter.MoveNext(nested);
                if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NoMoreNodes)) {
                    break;
                }
                if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.InitRightIterator)) {
                    node = SyncToNavigator(node, input);
                    node.MoveToRoot();
                    iter2.Create(node, runtime.GetNameFilter(4), false);
                    nested = (iter2.MoveNext() ? iter2.Current : null);
                }
                else if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NeedLeftNode)) {
                    nested = (iter1.MoveNext() ? iter1.Current : null);
                }
                else if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NeedRightNode)) {
                    nested = (iter2.MoveNext() ? iter2.Current : null);
                }
                else {
                    nodeUri0 = SyncToNavigator(nodeUri0, iter.Current);
                    if (nodeUri0.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        index.Add(nodeUri0.Value, iter.Current);
                    }
                    nested = null;
                }
            }
            runtime.AddNewIndex(input, 2, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lu(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 3, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(5), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 3, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lv(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 4, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(6), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 4, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lw(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 5, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(7), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 5, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lx(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 6, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(8), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 6, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> ly(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 7, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(9), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 7, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lz(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 8, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(10), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 8, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> mb(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 10, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(12), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 10, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> LookupMorphType(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 11, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(13), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 11, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> LookupPartOfSpeech(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 12, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(14), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 12, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> LookupStemName(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 13, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(15), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 13, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> mf(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 14, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator), nested;
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            System.Xml.Xsl.Runtime.UnionIterator[] unions = new System.Xml.Xsl.Runtime.UnionIterator[4];
            System.Xml.Xsl.Runtime.DescendantIterator[] rightIters = new System.Xml.Xsl.Runtime.DescendantIterator[4];
            int[] rightFilters = new int[] { 17, 18, 19, 20 };
            for (int i = 0; i < unions.Length; i++) {
                unions[i].Create(runtime);
            }
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(16), false);
            nested = (iter.MoveNext() ? iter.Current : null);
            int level = 0;
            while (true) {
                System.Xml.Xsl.Runtime.SetIteratorResult setRes = unions[level].MoveNext(nested);
                if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NoMoreNodes)) {
                    if (level == unions.Length - 1) {
                        break;
                    }
                    level++;
                    nested = null;
                }
                else if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.InitRightIterator)) {
                    node = SyncToNavigator(node, input);
                    node.MoveToRoot();
                    rightIters[level].Create(node, runtime.GetNameFilter(rightFilters[level]), false);
                    nested = (rightIters[level].MoveNext() ? rightIters[level].Current : null);
                }
                else if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NeedRightNode)) {
                    nested = (rightIters[level].MoveNext() ? rightIters[level].Current : null);
                }
                else if ((setRes == System.Xml.Xsl.Runtime.SetIteratorResult.NeedLeftNode)) {
                    if (level == 0) {
                        nested = (iter.MoveNext() ? iter.Current : null);
                    }
                    else {
                        level--;
                        nested = null;
                    }
                }
                else if (level == unions.Length - 1) {
                    nodeUri = SyncToNavigator(nodeUri, unions[level].Current);
                    if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                        index.Add(nodeUri.Value, unions[level].Current);
                    }
                    nested = null;
                }
                else {
                    nested = unions[level].Current;
                    level++;
                }
            }
            runtime.AddNewIndex(input, 14, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> mg(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 15, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(21), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 15, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> mh(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 16, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(22), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 16, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> LookupAllomorph(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 17, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(4), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 17, index);
        }
        return index.Lookup(key);
    }

    private static System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> LookupMsa(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator input, string key) {
        System.Xml.Xsl.Runtime.XmlILIndex index;
        if (!runtime.FindIndex(input, 18, out index)) {
            System.Xml.XPath.XPathNavigator node = default(System.Xml.XPath.XPathNavigator), nodeUri = default(System.Xml.XPath.XPathNavigator);
            System.Xml.Xsl.Runtime.DescendantIterator iter = default(System.Xml.Xsl.Runtime.DescendantIterator);
            node = SyncToNavigator(node, input);
            node.MoveToRoot();
            iter.Create(node, runtime.GetNameFilter(23), false);
            while (iter.MoveNext()) {
                nodeUri = SyncToNavigator(nodeUri, iter.Current);
                if (nodeUri.MoveToAttribute(runtime.GetAtomizedName(30), runtime.GetAtomizedName(1))) {
                    index.Add(nodeUri.Value, iter.Current);
                }
            }
            runtime.AddNewIndex(input, 18, index);
        }
        return index.Lookup(key);
    }
}
