using System;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class FxtM3MorphologySketch {

  private static void WriteInflectionAndDerivationSections(XmlQueryRuntime runtime, XPathNavigator d, XPathNavigator sLangName) {
    ElementContentIterator _iter_0 = default(ElementContentIterator), _iter_1 = default(ElementContentIterator);
    ElementContentIterator _iter1 = default(ElementContentIterator), _iter2 = default(ElementContentIterator);
    XPathNavigator _navAux = default(XPathNavigator), _navAux0 = default(XPathNavigator);
    ElementContentIterator _iter3 = default(ElementContentIterator), _iter4 = default(ElementContentIterator);
    DodSequenceMerge _dod_1 = default(DodSequenceMerge);
    ElementContentIterator _iter5 = default(ElementContentIterator);
    XPathNavigator _navAux1 = default(XPathNavigator), _navAux2 = default(XPathNavigator);
    XmlQueryOutput _output = runtime.Output;
    _output.WriteStartElementLocalName("section1");
    _output.WriteStartAttributeUnchecked("id");
    _output.WriteStringUnchecked("sInflection");
    _output.WriteEndAttributeUnchecked();
    _output.WriteStartAttributeUnchecked("type");
    _output.WriteStringUnchecked("tH1");
    _output.WriteEndAttributeUnchecked();
    _output.StartElementContentUnchecked();
    _output.WriteStartElementUnchecked("secTitle");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("Inflection");
    _output.WriteEndElementUnchecked(/*secTitle*/"secTitle");
    bool hasTemplateWithoutSlots = false;
    int _iterCurr = 0;
    IList<XPathNavigator> _collSorted = MoInflAffixTemplates(runtime);
    while (_iterCurr < _collSorted.Count) {
      XPathNavigator d2 = _collSorted[_iterCurr];
      int countPsR = 0;
      _iter_0.Create(d2, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
      while (_iter_0.MoveNext())
        countPsR = countPsR + 1;
      double _resTest = XsltConvert.ToDouble(countPsR);
      int countCnR = 0;
      _iter_1.Create(d2, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
      while (_iter_1.MoveNext())
        countCnR = countCnR + 1;
      if (_resTest + XsltConvert.ToDouble(countCnR) == 0) {
        hasTemplateWithoutSlots = true;
        break;
      }
      _iterCurr++;
    }
    if (hasTemplateWithoutSlots) {
      _output.WriteStartElementUnchecked("p");
      _output.StartElementContentUnchecked();
      _output.WriteStringUnchecked("WARNING: There are one or more templates that do not have any slots!  A template without any slots does not make any sense.  You should either remove the template or add slots to it.  The following lists the templates which do not have a slot:");
      _output.WriteEndElementUnchecked(/*p*/"p");
      _output.WriteStartElementUnchecked("table");
      _output.WriteStartAttributeUnchecked("type");
      _output.WriteStringUnchecked("tLeftOffset");
      _output.WriteEndAttributeUnchecked();
      _output.WriteStartAttributeUnchecked("border");
      _output.WriteStringUnchecked("1");
      _output.WriteEndAttributeUnchecked();
      _output.StartElementContentUnchecked();
      _output.WriteStartElementUnchecked("tr");
      _output.StartElementContentUnchecked();
      _output.WriteStartElementUnchecked("th");
      _output.StartElementContentUnchecked();
      _output.WriteStringUnchecked("Category");
      _output.WriteEndElementUnchecked(/*th*/"th");
      _output.WriteStartElementUnchecked("th");
      _output.StartElementContentUnchecked();
      _output.WriteStringUnchecked("Template Name");
      _output.WriteEndElementUnchecked(/*th*/"th");
      _output.WriteEndElementUnchecked(/*tr*/"tr");
      int _iterCurr_1 = 0;
      IList<XPathNavigator> _collSorted0 = MoInflAffixTemplates(runtime);
      while (_iterCurr_1 < _collSorted0.Count) {
        XPathNavigator d3 = _collSorted0[_iterCurr_1];
        int countPsR_1 = 0;
        _iter1.Create(d3, runtime.GetAtomizedName(104), runtime.GetAtomizedName(1));
        while (_iter1.MoveNext()) {
          countPsR_1 = countPsR_1 + 1;
          if (0 < countPsR_1)
            break;
        }
        if (countPsR_1 == 0) {
          int countCnR_2 = 0;
          _iter2.Create(d3, runtime.GetAtomizedName(103), runtime.GetAtomizedName(1));
          while (_iter2.MoveNext()) {
            countCnR_2 = countCnR_2 + 1;
            if (0 < countCnR_2)
              break;
          }
          if (countCnR_2 == 0) {
            _output.WriteStartElementUnchecked("tr");
            _output.StartElementContentUnchecked();
            _output.WriteStartElementUnchecked("td");
            _output.StartElementContentUnchecked();
            string categoryName = string.Empty;
            _navAux = SyncToNavigator(_navAux, d3);
            if (_navAux.MoveToParent()) {
              _navAux0 = SyncToNavigator(_navAux0, _navAux);
              if (_navAux0.MoveToParent()) {
                _iter3.Create(_navAux0, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
                if (_iter3.MoveNext())
                  categoryName = _iter3.Current.Value;
              }
            }
            _output.WriteStringUnchecked(categoryName);
            _output.WriteEndElementUnchecked(/*td*/"td");
            _output.WriteStartElementUnchecked("td");
            _output.StartElementContentUnchecked();
            _iter4.Create(d3, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
            _output.WriteStringUnchecked(!_iter4.MoveNext() ? string.Empty : _iter4.Current.Value);
            _output.WriteEndElementUnchecked(/*td*/"td");
            _output.WriteEndElementUnchecked(/*tr*/"tr");
          }
        }
        _iterCurr_1++;
      }
      _output.WriteEndElementUnchecked(/*table*/"table");
    }
    gz(runtime, sLangName);
    _output.WriteEndElement();
    _output.WriteStartElementLocalName("section1");
    _output.WriteStartAttributeUnchecked("id");
    _output.WriteStringUnchecked("sDerivation");
    _output.WriteEndAttributeUnchecked();
    _output.WriteStartAttributeUnchecked("type");
    _output.WriteStringUnchecked("tH1");
    _output.WriteEndAttributeUnchecked();
    _output.StartElementContentUnchecked();
    _output.WriteStartElementUnchecked("secTitle");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("Derivation");
    _output.WriteEndElementUnchecked(/*secTitle*/"secTitle");
    int countLeR = 0;
    int _iterCurr0 = 0;
    IList<XPathNavigator> _collSorted1 = LexEntries(runtime);
    while (_iterCurr0 < _collSorted1.Count) {
      XPathNavigator d4 = _collSorted1[_iterCurr0];
      _dod_1.Create(runtime);
      _iter5.Create(d4, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
      while (_iter5.MoveNext()) {
        _navAux1 = SyncToNavigator(_navAux1, _iter5.Current);
        if (_navAux1.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
          _dod_1.AddSequence(LookupMsa(runtime, d4, _navAux1.Value));
      }
      int _iterCurr_2 = 0;
      IList<XPathNavigator> _collSorted_1 = _dod_1.MergeSequences();
      while (_iterCurr_2 < _collSorted_1.Count) {
        XPathNavigator d5 = _collSorted_1[_iterCurr_2];
        _navAux2 = SyncToNavigator(_navAux2, d5);
        if (_navAux2.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1)) && !string.Equals(_navAux2.Value, "0")) {
          countLeR = countLeR + 1;
          break;
        }
        _iterCurr_2++;
      }
      _iterCurr0++;
    }
    WriteDerivationChart(runtime, runtime.TextRtfConstruction(XsltConvert.ToString(XsltConvert.ToDouble(countLeR)), "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"), sLangName);
    _output.WriteEndElement();
    WriteCliticsSection(runtime, d, sLangName);
  }

  private static void WriteCliticsSection(XmlQueryRuntime runtime, XPathNavigator d, XPathNavigator sLangName) {
    XmlQueryNodeSequence _seq = default(XmlQueryNodeSequence);
    XPathNavigator _navAux = default(XPathNavigator), _navAux0 = default(XPathNavigator);
    XmlQueryNodeSequence _seq0 = default(XmlQueryNodeSequence);
    XPathNavigator _navAux1 = default(XPathNavigator), _navAux2 = default(XPathNavigator);
    XmlQueryNodeSequence _seq1 = default(XmlQueryNodeSequence);
    XPathNavigator _navAux3 = default(XPathNavigator), _navAux4 = default(XPathNavigator);
    XmlQueryNodeSequence countLeIR = default(XmlQueryNodeSequence);
    DodSequenceMerge _dod = default(DodSequenceMerge);
    ElementContentIterator _iter = default(ElementContentIterator);
    XPathNavigator _navAux5 = default(XPathNavigator), _navAux6 = default(XPathNavigator), _navAux7 = default(XPathNavigator), _navAux8 = default(XPathNavigator), _navAux9 = default(XPathNavigator), _navAux10 = default(XPathNavigator), _navAux11 = default(XPathNavigator);
    DodSequenceMerge _dod0 = default(DodSequenceMerge);
    ElementContentIterator _iter0 = default(ElementContentIterator);
    XPathNavigator _navAux12 = default(XPathNavigator), _navAux13 = default(XPathNavigator), _navAux14 = default(XPathNavigator), _navAux15 = default(XPathNavigator), _navAux16 = default(XPathNavigator), _navAux17 = default(XPathNavigator), _navAux18 = default(XPathNavigator);
    XmlQueryOutput _output = runtime.Output;
    _output.WriteStartElementLocalName("section1");
    _output.WriteStartAttributeUnchecked("id");
    _output.WriteStringUnchecked("sClitics");
    _output.WriteEndAttributeUnchecked();
    _output.WriteStartAttributeUnchecked("type");
    _output.WriteStringUnchecked("tH1");
    _output.WriteEndAttributeUnchecked();
    _output.StartElementContentUnchecked();
    _output.WriteStartElementUnchecked("secTitle");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("Clitics");
    _output.WriteEndElementUnchecked(/*secTitle*/"secTitle");
    _seq = XmlQueryNodeSequence.CreateOrReuse(_seq);
    XmlQueryNodeSequence pcOutline = _seq;
    int _iterCurr = 0;
    IList<XPathNavigator> _collSorted = MoMorphTypes(runtime);
    while (_iterCurr < _collSorted.Count) {
      XPathNavigator d2 = _collSorted[_iterCurr];
      _navAux = SyncToNavigator(_navAux, d2);
      if (_navAux.MoveToAttribute(runtime.GetAtomizedName(62), runtime.GetAtomizedName(1)) && string.Equals(_navAux.Value, sClitic(runtime).Value)) {
        _navAux0 = SyncToNavigator(_navAux0, d2);
        if (_navAux0.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
          pcOutline.AddClone(_navAux0);
          pcOutline = _seq;
        }
      }
      _iterCurr++;
    }
    _seq0 = XmlQueryNodeSequence.CreateOrReuse(_seq0);
    XmlQueryNodeSequence encOutline = _seq0;
    int _iterCurr_1 = 0;
    IList<XPathNavigator> _collSorted_1 = MoMorphTypes(runtime);
    while (_iterCurr_1 < _collSorted_1.Count) {
      XPathNavigator d3 = _collSorted_1[_iterCurr_1];
      _navAux1 = SyncToNavigator(_navAux1, d3);
      if (_navAux1.MoveToAttribute(runtime.GetAtomizedName(62), runtime.GetAtomizedName(1)) && string.Equals(_navAux1.Value, sEnclitic(runtime).Value)) {
        _navAux2 = SyncToNavigator(_navAux2, d3);
        if (_navAux2.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
          encOutline.AddClone(_navAux2);
          encOutline = _seq0;
        }
      }
      _iterCurr_1++;
    }
    _seq1 = XmlQueryNodeSequence.CreateOrReuse(_seq1);
    XmlQueryNodeSequence procOutline = _seq1;
    int _iterCurr_2 = 0;
    IList<XPathNavigator> _collSorted_2 = MoMorphTypes(runtime);
    while (_iterCurr_2 < _collSorted_2.Count) {
      XPathNavigator d4 = _collSorted_2[_iterCurr_2];
      _navAux3 = SyncToNavigator(_navAux3, d4);
      if (_navAux3.MoveToAttribute(runtime.GetAtomizedName(62), runtime.GetAtomizedName(1)) && string.Equals(_navAux3.Value, sProclitic(runtime).Value)) {
        _navAux4 = SyncToNavigator(_navAux4, d4);
        if (_navAux4.MoveToAttribute(runtime.GetAtomizedName(11), runtime.GetAtomizedName(1))) {
          procOutline.AddClone(_navAux4);
          procOutline = _seq1;
        }
      }
      _iterCurr_2++;
    }
    countLeIR = XmlQueryNodeSequence.CreateOrReuse(countLeIR);
    XmlQueryNodeSequence cliticEntries = countLeIR;
    int _iterCurr0 = 0;
    IList<XPathNavigator> _collSorted0 = LexEntries(runtime);
    while (_iterCurr0 < _collSorted0.Count) {
      XPathNavigator d5 = _collSorted0[_iterCurr0];
      bool isClitic = false;
      _dod.Create(runtime);
      _iter.Create(d5, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
      while (_iter.MoveNext()) {
        _navAux5 = SyncToNavigator(_navAux5, _iter.Current);
        if (_navAux5.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
          _dod.AddSequence(LookupMoForm(runtime, d5, _navAux5.Value));
      }
      int _iterCurr_3 = 0;
      IList<XPathNavigator> _collSorted_3 = _dod.MergeSequences();
      while (!isClitic && _iterCurr_3 < _collSorted_3.Count) {
        XPathNavigator d6 = _collSorted_3[_iterCurr_3];
        _navAux6 = SyncToNavigator(_navAux6, d6);
        if (_navAux6.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
          int _iterCurr_4 = 0;
          while (_iterCurr_4 < pcOutline.Count && !string.Equals(_navAux6.Value, pcOutline[_iterCurr_4].Value))
            _iterCurr_4++;
          if (_iterCurr_4 < pcOutline.Count) {
            _navAux7 = SyncToNavigator(_navAux7, d6);
            if (_navAux7.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux7.Value, "0"))
              isClitic = true;
          }
        }
        if (!isClitic) {
          _navAux8 = SyncToNavigator(_navAux8, d6);
          if (_navAux8.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
            int _iterCurr_5 = 0;
            while (_iterCurr_5 < encOutline.Count && !string.Equals(_navAux8.Value, encOutline[_iterCurr_5].Value))
              _iterCurr_5++;
            if (_iterCurr_5 < encOutline.Count) {
              _navAux9 = SyncToNavigator(_navAux9, d6);
              if (_navAux9.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux9.Value, "0"))
                isClitic = true;
            }
          }
        }
        if (!isClitic) {
          _navAux10 = SyncToNavigator(_navAux10, d6);
          if (_navAux10.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
            int _iterCurr_6 = 0;
            while (_iterCurr_6 < procOutline.Count && !string.Equals(_navAux10.Value, procOutline[_iterCurr_6].Value))
              _iterCurr_6++;
            if (_iterCurr_6 < procOutline.Count) {
              _navAux11 = SyncToNavigator(_navAux11, d6);
              if (_navAux11.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux11.Value, "0"))
                isClitic = true;
            }
          }
        }
        _iterCurr_3++;
      }
      if (!isClitic) {
        _dod0.Create(runtime);
        _iter0.Create(d5, runtime.GetAtomizedName(72), runtime.GetAtomizedName(1));
        while (_iter0.MoveNext()) {
          _navAux12 = SyncToNavigator(_navAux12, _iter0.Current);
          if (_navAux12.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
            _dod0.AddSequence(LookupMoForm(runtime, d5, _navAux12.Value));
        }
        int _iterCurr_7 = 0;
        IList<XPathNavigator> _collSorted_7 = _dod0.MergeSequences();
        while (!isClitic && _iterCurr_7 < _collSorted_7.Count) {
          XPathNavigator d10 = _collSorted_7[_iterCurr_7];
          _navAux13 = SyncToNavigator(_navAux13, d10);
          if (_navAux13.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
            int _iterCurr_8 = 0;
            while (_iterCurr_8 < pcOutline.Count && !string.Equals(_navAux13.Value, pcOutline[_iterCurr_8].Value))
              _iterCurr_8++;
            if (_iterCurr_8 < pcOutline.Count) {
              _navAux14 = SyncToNavigator(_navAux14, d10);
              if (_navAux14.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux14.Value, "0"))
                isClitic = true;
            }
          }
          if (!isClitic) {
            _navAux15 = SyncToNavigator(_navAux15, d10);
            if (_navAux15.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
              int _iterCurr_9 = 0;
              while (_iterCurr_9 < encOutline.Count && !string.Equals(_navAux15.Value, encOutline[_iterCurr_9].Value))
                _iterCurr_9++;
              if (_iterCurr_9 < encOutline.Count) {
                _navAux16 = SyncToNavigator(_navAux16, d10);
                if (_navAux16.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux16.Value, "0"))
                  isClitic = true;
              }
            }
          }
          if (!isClitic) {
            _navAux17 = SyncToNavigator(_navAux17, d10);
            if (_navAux17.MoveToAttribute(runtime.GetAtomizedName(61), runtime.GetAtomizedName(1))) {
              int _iterCurr_10 = 0;
              while (_iterCurr_10 < procOutline.Count && !string.Equals(_navAux17.Value, procOutline[_iterCurr_10].Value))
                _iterCurr_10++;
              if (_iterCurr_10 < procOutline.Count) {
                _navAux18 = SyncToNavigator(_navAux18, d10);
                if (_navAux18.MoveToAttribute(runtime.GetAtomizedName(137), runtime.GetAtomizedName(1)) && string.Equals(_navAux18.Value, "0"))
                  isClitic = true;
              }
            }
          }
          _iterCurr_7++;
        }
      }
      if (isClitic) {
        cliticEntries.AddClone(d5);
        cliticEntries = countLeIR;
      }
      _iterCurr0++;
    }
    double _resTest = XsltConvert.ToDouble(countLeIR.Count);
    _output.WriteStartElementUnchecked("p");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("In this analysis of  ");
    _output.WriteStringUnchecked(sLangName.Value);
    _output.WriteStringUnchecked(" there ");
    if (_resTest == 0)
      _output.WriteStringUnchecked("are no clitics.");
    else if (_resTest == 1)
      _output.WriteStringUnchecked("is one clitic.");
    else {
      _output.WriteStringUnchecked("are ");
      _output.WriteStringUnchecked(XsltConvert.ToString(_resTest));
      _output.WriteStringUnchecked(" clitics.");
    }
    _output.WriteEndElementUnchecked(/*p*/"p");
    WriteCliticTable(runtime, _resTest, countLeIR, _seq1, _seq0, _seq, sLangName);
    _output.WriteEndElement();
    WriteCompoundingSection(runtime, d, sLangName);
  }

  private static void WriteCompoundingSection(XmlQueryRuntime runtime, XPathNavigator d, XPathNavigator sLangName) {
    XmlQueryNodeSequence _seq = default(XmlQueryNodeSequence);
    UnionIterator _iter = default(UnionIterator);
    XPathNavigator _navAux = default(XPathNavigator);
    ElementContentIterator _iter0 = default(ElementContentIterator), _iter1 = default(ElementContentIterator), _iter2 = default(ElementContentIterator), _iter3 = default(ElementContentIterator);
    XPathNavigator _navAux0 = default(XPathNavigator);
    ElementContentIterator _iter4 = default(ElementContentIterator), _iter5 = default(ElementContentIterator), _iter6 = default(ElementContentIterator), _iter7 = default(ElementContentIterator);
    XmlQueryOutput _output = runtime.Output;
    _output.WriteStartElementLocalName("section1");
    _output.WriteStartAttributeUnchecked("id");
    _output.WriteStringUnchecked("sCompounding");
    _output.WriteEndAttributeUnchecked();
    _output.WriteStartAttributeUnchecked("type");
    _output.WriteStringUnchecked("tH1");
    _output.WriteEndAttributeUnchecked();
    _output.StartElementContentUnchecked();
    _output.WriteStartElementUnchecked("secTitle");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("Compounding");
    _output.WriteEndElementUnchecked(/*secTitle*/"secTitle");
    _seq = XmlQueryNodeSequence.CreateOrReuse(_seq);
    XmlQueryNodeSequence uniLeComp = _seq;
    List<XPathNavigator> leftNodes = new List<XPathNavigator>();
    _navAux = SyncToNavigator(_navAux, d);
    _navAux.MoveToRoot();
    _iter0.Create(_navAux, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
    while (_iter0.MoveNext()) {
      _iter1.Create(_iter0.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
      while (_iter1.MoveNext()) {
        _iter2.Create(_iter1.Current, runtime.GetAtomizedName(152), runtime.GetAtomizedName(1));
        while (_iter2.MoveNext()) {
          _iter3.Create(_iter2.Current, runtime.GetAtomizedName(143), runtime.GetAtomizedName(1));
          while (_iter3.MoveNext())
            leftNodes.Add(_iter3.Current.Clone());
        }
      }
    }
    List<XPathNavigator> rightNodes = new List<XPathNavigator>();
    _navAux0 = SyncToNavigator(_navAux0, d);
    _navAux0.MoveToRoot();
    _iter4.Create(_navAux0, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
    while (_iter4.MoveNext()) {
      _iter5.Create(_iter4.Current, runtime.GetAtomizedName(31), runtime.GetAtomizedName(1));
      while (_iter5.MoveNext()) {
        _iter6.Create(_iter5.Current, runtime.GetAtomizedName(152), runtime.GetAtomizedName(1));
        while (_iter6.MoveNext()) {
          _iter7.Create(_iter6.Current, runtime.GetAtomizedName(153), runtime.GetAtomizedName(1));
          while (_iter7.MoveNext())
            rightNodes.Add(_iter7.Current.Clone());
        }
      }
    }
    _iter.Create(runtime);
    int leftIndex = 0, rightIndex = 0;
    XPathNavigator _nextNode = leftIndex < leftNodes.Count ? leftNodes[leftIndex++] : null;
    bool unionDone = false;
    while (!unionDone) {
      switch (_iter.MoveNext(_nextNode)) {
        case SetIteratorResult.NeedLeftNode:
          _nextNode = leftIndex < leftNodes.Count ? leftNodes[leftIndex++] : null;
          break;
        case SetIteratorResult.InitRightIterator:
        case SetIteratorResult.NeedRightNode:
          _nextNode = rightIndex < rightNodes.Count ? rightNodes[rightIndex++] : null;
          break;
        case SetIteratorResult.NoMoreNodes:
          unionDone = true;
          break;
        default:
          uniLeComp.AddClone(_iter.Current);
          uniLeComp = _seq;
          _nextNode = null;
          break;
      }
    }
    double _resTest = XsltConvert.ToDouble(_seq.Count);
    _output.WriteStartElementUnchecked("p");
    _output.StartElementContentUnchecked();
    _output.WriteStringUnchecked("In this analysis of  ");
    _output.WriteStringUnchecked(sLangName.Value);
    _output.WriteStringUnchecked(" there ");
    if (_resTest == 0)
      _output.WriteStringUnchecked("is no compounding.");
    else if (_resTest == 1)
      _output.WriteStringUnchecked("is one form of compounding.");
    else {
      _output.WriteStringUnchecked("are ");
      _output.WriteStringUnchecked(XsltConvert.ToString(XsltConvert.ToDouble(_seq.Count)));
      _output.WriteStringUnchecked(" forms of compounding.");
    }
    _output.WriteEndElementUnchecked(/*p*/"p");
    gm(runtime, _seq, sLangName);
    _output.WriteEndElement();
    if (FeatureSystem(runtime).Count != 0)
      WriteFeatureSystemSection(runtime, "morpho-syntactic", "MS", FeatureSystem(runtime), sLangName, "Y");
    WriteExceptionFeaturesAllomorphyAndNaturalClasses(runtime, d, sLangName);
  }
}
