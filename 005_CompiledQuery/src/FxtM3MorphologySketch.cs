using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;


[GeneratedCodeAttribute("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class FxtM3MorphologySketch {
    
    private static global::System.Type[] ebTypes;
    
    private static XPathNavigator SyncToNavigator(XPathNavigator ctxt, XPathNavigator node) {
        if (((ctxt != null) 
                    && ctxt.MoveTo(node))) {
            return ctxt;
        }
        return node.Clone();
    }
    
    private static void Execute(XmlQueryRuntime runtime) {
        FxtM3MorphologySketch.Root(runtime);
    }
    
    private static void Root(XmlQueryRuntime runtime) {
        XmlQueryOutput output = runtime.Output;
        output.WriteStartRoot();
        FxtM3MorphologySketch.hg(runtime, runtime.ExternalContext.DefaultDataSource);
        output.WriteEndRoot();
    }
    
    private static IList<XPathNavigator> h(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 1, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 1;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(17), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> i(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 2, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 2;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(18), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> j(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        UnionIterator union4 = default(UnionIterator);
        UnionIterator union3 = default(UnionIterator);
        UnionIterator union2 = default(UnionIterator);
        UnionIterator union1 = default(UnionIterator);
        DescendantIterator descendants1 = default(DescendantIterator);
        XPathNavigator descendants1Context = default(XPathNavigator);
        DescendantIterator descendants2 = default(DescendantIterator);
        XPathNavigator descendants2Context = default(XPathNavigator);
        DescendantIterator descendants3 = default(DescendantIterator);
        XPathNavigator descendants3Context = default(XPathNavigator);
        DescendantIterator descendants4 = default(DescendantIterator);
        XPathNavigator descendants4Context = default(XPathNavigator);
        DescendantIterator descendants5 = default(DescendantIterator);
        XPathNavigator descendants5Context = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        XmlILIndex index;
        if (runtime.FindIndex(context, 3, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 3;
        XmlILIndex newIndex = index;
        union4.Create(runtime);
        union3.Create(runtime);
        union2.Create(runtime);
        union1.Create(runtime);
        descendants1Context = FxtM3MorphologySketch.SyncToNavigator(descendants1Context, context);
        descendants1Context.MoveToRoot();
        descendants1.Create(descendants1Context, runtime.GetNameFilter(19), false);
        XPathNavigator next = descendants1.MoveNext() ? descendants1.Current : null;
        int level = 1;
        bool done = false;
        while (!done) {
            if (level == 1) {
                switch (union1.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        next = null;
                        level = 2;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants2Context = FxtM3MorphologySketch.SyncToNavigator(descendants2Context, context);
                        descendants2Context.MoveToRoot();
                        descendants2.Create(descendants2Context, runtime.GetNameFilter(20), false);
                        next = descendants2.MoveNext() ? descendants2.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = descendants1.MoveNext() ? descendants1.Current : null;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants2.MoveNext() ? descendants2.Current : null;
                        break;
                    default:
                        next = union1.Current;
                        level = 2;
                        break;
                }
            }
            else if (level == 2) {
                switch (union2.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        next = null;
                        level = 3;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants3Context = FxtM3MorphologySketch.SyncToNavigator(descendants3Context, context);
                        descendants3Context.MoveToRoot();
                        descendants3.Create(descendants3Context, runtime.GetNameFilter(21), false);
                        next = descendants3.MoveNext() ? descendants3.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = null;
                        level = 1;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants3.MoveNext() ? descendants3.Current : null;
                        break;
                    default:
                        next = union2.Current;
                        level = 3;
                        break;
                }
            }
            else if (level == 3) {
                switch (union3.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        next = null;
                        level = 4;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants4Context = FxtM3MorphologySketch.SyncToNavigator(descendants4Context, context);
                        descendants4Context.MoveToRoot();
                        descendants4.Create(descendants4Context, runtime.GetNameFilter(22), false);
                        next = descendants4.MoveNext() ? descendants4.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = null;
                        level = 2;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants4.MoveNext() ? descendants4.Current : null;
                        break;
                    default:
                        next = union3.Current;
                        level = 4;
                        break;
                }
            }
            else {
                switch (union4.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        done = true;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants5Context = FxtM3MorphologySketch.SyncToNavigator(descendants5Context, context);
                        descendants5Context.MoveToRoot();
                        descendants5.Create(descendants5Context, runtime.GetNameFilter(23), false);
                        next = descendants5.MoveNext() ? descendants5.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = null;
                        level = 3;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants5.MoveNext() ? descendants5.Current : null;
                        break;
                    default:
                        element = FxtM3MorphologySketch.SyncToNavigator(element, union4.Current);
                        if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                            newIndex.Add(element.Value, union4.Current);
                            newIndex = index;
                        }
                        next = null;
                        break;
                }
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> k(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 4, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 4;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(17), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> l(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 5, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 5;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(24), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> m(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 6, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 6;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(25), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> n(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 7, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 7;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(26), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> p(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        UnionIterator union = default(UnionIterator);
        DescendantIterator left = default(DescendantIterator);
        XPathNavigator leftContext = default(XPathNavigator);
        DescendantIterator right = default(DescendantIterator);
        XPathNavigator rightContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        XmlILIndex index;
        if (runtime.FindIndex(context, 9, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 9;
        XmlILIndex newIndex = index;
        union.Create(runtime);
        leftContext = FxtM3MorphologySketch.SyncToNavigator(leftContext, context);
        leftContext.MoveToRoot();
        left.Create(leftContext, runtime.GetNameFilter(17), false);
        XPathNavigator next = left.MoveNext() ? left.Current : null;
        bool done = false;
        while (!done) {
            switch (union.MoveNext(next)) {
                case SetIteratorResult.NoMoreNodes:
                    done = true;
                    break;
                case SetIteratorResult.InitRightIterator:
                    rightContext = FxtM3MorphologySketch.SyncToNavigator(rightContext, context);
                    rightContext.MoveToRoot();
                    right.Create(rightContext, runtime.GetNameFilter(24), false);
                    next = right.MoveNext() ? right.Current : null;
                    break;
                case SetIteratorResult.NeedLeftNode:
                    next = left.MoveNext() ? left.Current : null;
                    break;
                case SetIteratorResult.NeedRightNode:
                    next = right.MoveNext() ? right.Current : null;
                    break;
                default:
                    element = FxtM3MorphologySketch.SyncToNavigator(element, union.Current);
                    if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        newIndex.Add(element.Value, union.Current);
                        newIndex = index;
                    }
                    next = null;
                    break;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> q(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 10, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 10;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(5), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> r(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 11, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 11;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(27), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> LookupMoForm(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        UnionIterator union = default(UnionIterator);
        DescendantIterator left = default(DescendantIterator);
        XPathNavigator leftContext = default(XPathNavigator);
        DescendantIterator right = default(DescendantIterator);
        XPathNavigator rightContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        XmlILIndex index;
        if (runtime.FindIndex(context, 15, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 15;
        XmlILIndex newIndex = index;
        union.Create(runtime);
        leftContext = FxtM3MorphologySketch.SyncToNavigator(leftContext, context);
        leftContext.MoveToRoot();
        left.Create(leftContext, runtime.GetNameFilter(33), false);
        XPathNavigator next = left.MoveNext() ? left.Current : null;
        bool done = false;
        while (!done) {
            switch (union.MoveNext(next)) {
                case SetIteratorResult.NoMoreNodes:
                    done = true;
                    break;
                case SetIteratorResult.InitRightIterator:
                    rightContext = FxtM3MorphologySketch.SyncToNavigator(rightContext, context);
                    rightContext.MoveToRoot();
                    right.Create(rightContext, runtime.GetNameFilter(34), false);
                    next = right.MoveNext() ? right.Current : null;
                    break;
                case SetIteratorResult.NeedLeftNode:
                    next = left.MoveNext() ? left.Current : null;
                    break;
                case SetIteratorResult.NeedRightNode:
                    next = right.MoveNext() ? right.Current : null;
                    break;
                default:
                    element = FxtM3MorphologySketch.SyncToNavigator(element, union.Current);
                    if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        newIndex.Add(element.Value, union.Current);
                        newIndex = index;
                    }
                    next = null;
                    break;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> w(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 16, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 16;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(35), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> LookupMsa(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        UnionIterator union3 = default(UnionIterator);
        UnionIterator union2 = default(UnionIterator);
        UnionIterator union1 = default(UnionIterator);
        DescendantIterator descendants1 = default(DescendantIterator);
        XPathNavigator descendants1Context = default(XPathNavigator);
        DescendantIterator descendants2 = default(DescendantIterator);
        XPathNavigator descendants2Context = default(XPathNavigator);
        DescendantIterator descendants3 = default(DescendantIterator);
        XPathNavigator descendants3Context = default(XPathNavigator);
        DescendantIterator descendants4 = default(DescendantIterator);
        XPathNavigator descendants4Context = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        XmlILIndex index;
        if (runtime.FindIndex(context, 17, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 17;
        XmlILIndex newIndex = index;
        union3.Create(runtime);
        union2.Create(runtime);
        union1.Create(runtime);
        descendants1Context = FxtM3MorphologySketch.SyncToNavigator(descendants1Context, context);
        descendants1Context.MoveToRoot();
        descendants1.Create(descendants1Context, runtime.GetNameFilter(36), false);
        XPathNavigator next = descendants1.MoveNext() ? descendants1.Current : null;
        int level = 1;
        bool done = false;
        while (!done) {
            if (level == 1) {
                switch (union1.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        next = null;
                        level = 2;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants2Context = FxtM3MorphologySketch.SyncToNavigator(descendants2Context, context);
                        descendants2Context.MoveToRoot();
                        descendants2.Create(descendants2Context, runtime.GetNameFilter(27), false);
                        next = descendants2.MoveNext() ? descendants2.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = descendants1.MoveNext() ? descendants1.Current : null;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants2.MoveNext() ? descendants2.Current : null;
                        break;
                    default:
                        next = union1.Current;
                        level = 2;
                        break;
                }
            }
            else if (level == 2) {
                switch (union2.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        next = null;
                        level = 3;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants3Context = FxtM3MorphologySketch.SyncToNavigator(descendants3Context, context);
                        descendants3Context.MoveToRoot();
                        descendants3.Create(descendants3Context, runtime.GetNameFilter(37), false);
                        next = descendants3.MoveNext() ? descendants3.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = null;
                        level = 1;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants3.MoveNext() ? descendants3.Current : null;
                        break;
                    default:
                        next = union2.Current;
                        level = 3;
                        break;
                }
            }
            else {
                switch (union3.MoveNext(next)) {
                    case SetIteratorResult.NoMoreNodes:
                        done = true;
                        break;
                    case SetIteratorResult.InitRightIterator:
                        descendants4Context = FxtM3MorphologySketch.SyncToNavigator(descendants4Context, context);
                        descendants4Context.MoveToRoot();
                        descendants4.Create(descendants4Context, runtime.GetNameFilter(38), false);
                        next = descendants4.MoveNext() ? descendants4.Current : null;
                        break;
                    case SetIteratorResult.NeedLeftNode:
                        next = null;
                        level = 2;
                        break;
                    case SetIteratorResult.NeedRightNode:
                        next = descendants4.MoveNext() ? descendants4.Current : null;
                        break;
                    default:
                        element = FxtM3MorphologySketch.SyncToNavigator(element, union3.Current);
                        if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                            newIndex.Add(element.Value, union3.Current);
                            newIndex = index;
                        }
                        next = null;
                        break;
                }
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> y(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        UnionIterator union = default(UnionIterator);
        DescendantIterator left = default(DescendantIterator);
        XPathNavigator leftContext = default(XPathNavigator);
        DescendantIterator right = default(DescendantIterator);
        XPathNavigator rightContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        XmlILIndex index;
        if (runtime.FindIndex(context, 18, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 18;
        XmlILIndex newIndex = index;
        union.Create(runtime);
        leftContext = FxtM3MorphologySketch.SyncToNavigator(leftContext, context);
        leftContext.MoveToRoot();
        left.Create(leftContext, runtime.GetNameFilter(39), false);
        XPathNavigator next = left.MoveNext() ? left.Current : null;
        bool done = false;
        while (!done) {
            switch (union.MoveNext(next)) {
                case SetIteratorResult.NoMoreNodes:
                    done = true;
                    break;
                case SetIteratorResult.InitRightIterator:
                    rightContext = FxtM3MorphologySketch.SyncToNavigator(rightContext, context);
                    rightContext.MoveToRoot();
                    right.Create(rightContext, runtime.GetNameFilter(40), false);
                    next = right.MoveNext() ? right.Current : null;
                    break;
                case SetIteratorResult.NeedLeftNode:
                    next = left.MoveNext() ? left.Current : null;
                    break;
                case SetIteratorResult.NeedRightNode:
                    next = right.MoveNext() ? right.Current : null;
                    break;
                default:
                    element = FxtM3MorphologySketch.SyncToNavigator(element, union.Current);
                    if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                        newIndex.Add(element.Value, union.Current);
                        newIndex = index;
                    }
                    next = null;
                    break;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
    
    private static IList<XPathNavigator> LookupPartOfSpeech(XmlQueryRuntime runtime, XPathNavigator context, string key) {
        XmlILIndex index;
        DescendantIterator descendants = default(DescendantIterator);
        XPathNavigator descendantsContext = default(XPathNavigator);
        XPathNavigator element = default(XPathNavigator);
        if (runtime.FindIndex(context, 19, out index)) {
            return index.Lookup(key);
        }
        XmlQueryRuntime indexRuntime = runtime;
        XPathNavigator indexContext = context;
        int indexId = 19;
        XmlILIndex newIndex = index;
        descendantsContext = FxtM3MorphologySketch.SyncToNavigator(descendantsContext, context);
        descendantsContext.MoveToRoot();
        descendants.Create(descendantsContext, runtime.GetNameFilter(0), false);
        while (descendants.MoveNext()) {
            element = FxtM3MorphologySketch.SyncToNavigator(element, descendants.Current);
            if (element.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
                newIndex.Add(element.Value, descendants.Current);
                newIndex = index;
            }
        }
        indexRuntime.AddNewIndex(indexContext, indexId, newIndex);
        return index.Lookup(key);
    }
}
