using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;

[GeneratedCode("System.Xml.Xsl.XslCompiledTransform", "4.0.0.0")]
public static partial class FxtM3MorphologySketch {
	private static void WriteDerivationalAffixTable(XmlQueryRuntime runtime, XPathNavigator toAbbr, XPathNavigator toCat, XPathNavigator iCountDerivAffixes, XPathNavigator sLangName, XPathNavigator fromCat, XPathNavigator fromAbbr) {
		XmlQueryOutput output = runtime.Output;
		output.WriteStartElementLocalName("table");
		output.WriteStartAttributeUnchecked("type");
		output.WriteStringUnchecked("tLeftOffset");
		output.WriteEndAttributeUnchecked();
		XmlQueryNodeSequence derivs = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence derivsTail = derivs;
		int analysisIndex = -1;
		IList<XPathNavigator> analyses = MorphoSyntaxAnalyses(runtime);
		for (;;) {
			int currentAnalysis = ++analysisIndex;
			if (currentAnalysis >= analyses.Count) {
				break;
			}
			XPathNavigator analysis = analyses[currentAnalysis];
			ElementContentIterator childIterator = default(ElementContentIterator);
			childIterator.Create(analysis, runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
			while (childIterator.MoveNext()) {
				XPathNavigator attributeNavigator = SyncToNavigator(null, childIterator.Current);
				if (attributeNavigator.MoveToAttribute(runtime.GetAtomizedName(57), runtime.GetAtomizedName(1))) {
					if (string.Equals(attributeNavigator.Value, fromCat.Value)) {
						attributeNavigator = SyncToNavigator(null, childIterator.Current);
						if (attributeNavigator.MoveToAttribute(runtime.GetAtomizedName(58), runtime.GetAtomizedName(1))) {
							if (string.Equals(attributeNavigator.Value, toCat.Value)) {
								derivsTail.AddClone(childIterator.Current);
								derivsTail = derivs;
							}
						}
					}
				}
			}
		}
		XmlQueryNodeSequence fromInflClasses = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence fromInflClassesTail = fromInflClasses;
		int fromInflClassIndex = -1;
		while (++fromInflClassIndex < derivs.Count) {
			XPathNavigator deriv = derivs[fromInflClassIndex];
			XPathNavigator attributeNavigator = SyncToNavigator(null, deriv);
			if (attributeNavigator.MoveToAttribute(runtime.GetAtomizedName(168), runtime.GetAtomizedName(1))) {
				if (!string.Equals(attributeNavigator.Value, "0")) {
					fromInflClassesTail.AddClone(deriv);
					fromInflClassesTail = fromInflClasses;
				}
			}
		}
		XmlQueryNodeSequence toInflClasses = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence toInflClassesTail = toInflClasses;
		int toInflClassIndex = -1;
		while (++toInflClassIndex < derivs.Count) {
			XPathNavigator deriv = derivs[toInflClassIndex];
			XPathNavigator attributeNavigator = SyncToNavigator(null, deriv);
			if (attributeNavigator.MoveToAttribute(runtime.GetAtomizedName(108), runtime.GetAtomizedName(1))) {
				if (!string.Equals(attributeNavigator.Value, "0")) {
					toInflClassesTail.AddClone(deriv);
					toInflClassesTail = toInflClasses;
				}
			}
		}
		XmlQueryNodeSequence fromInflFeats = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence fromInflFeatsTail = fromInflFeats;
		int fromInflFeatIndex = -1;
		int count;
		for (;;) {
			int currentDeriv = ++fromInflFeatIndex;
			count = derivs.Count;
			if (currentDeriv >= count) {
				break;
			}
			XPathNavigator deriv = derivs[currentDeriv];
			ElementContentIterator childIterator = default(ElementContentIterator);
			childIterator.Create(deriv, runtime.GetAtomizedName(169), runtime.GetAtomizedName(1));
			while (childIterator.MoveNext()) {
				ElementContentIterator grandchildIterator = default(ElementContentIterator);
				grandchildIterator.Create(childIterator.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
				while (grandchildIterator.MoveNext()) {
					DescendantIterator descendantIterator = default(DescendantIterator);
					descendantIterator.Create(grandchildIterator.Current, runtime.GetNameFilter(49), true);
					if (descendantIterator.MoveNext()) {
						fromInflFeatsTail.AddClone(grandchildIterator.Current);
						fromInflFeatsTail = fromInflFeats;
					}
				}
			}
		}
		XmlQueryNodeSequence toInflFeats = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence toInflFeatsTail = toInflFeats;
		int toInflFeatIndex = -1;
		while (++toInflFeatIndex < count) {
			XPathNavigator deriv = derivs[toInflFeatIndex];
			ElementContentIterator childIterator = default(ElementContentIterator);
			childIterator.Create(deriv, runtime.GetAtomizedName(111), runtime.GetAtomizedName(1));
			while (childIterator.MoveNext()) {
				ElementContentIterator grandchildIterator = default(ElementContentIterator);
				grandchildIterator.Create(childIterator.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
				while (grandchildIterator.MoveNext()) {
					DescendantIterator descendantIterator = default(DescendantIterator);
					descendantIterator.Create(grandchildIterator.Current, runtime.GetNameFilter(49), true);
					if (descendantIterator.MoveNext()) {
						toInflFeatsTail.AddClone(grandchildIterator.Current);
						toInflFeatsTail = toInflFeats;
					}
				}
			}
		}
		XmlQueryNodeSequence fromExceptionFeatures = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence fromExceptionFeaturesTail = fromExceptionFeatures;
		int fromExceptionIndex = -1;
		while (++fromExceptionIndex < count) {
			XPathNavigator deriv = derivs[fromExceptionIndex];
			ElementContentIterator childIterator = default(ElementContentIterator);
			childIterator.Create(deriv, runtime.GetAtomizedName(106), runtime.GetAtomizedName(1));
			if (childIterator.MoveNext()) {
				fromExceptionFeaturesTail.AddClone(deriv);
				fromExceptionFeaturesTail = fromExceptionFeatures;
			}
		}
		XmlQueryNodeSequence toExceptionFeatures = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence toExceptionFeaturesTail = toExceptionFeatures;
		int toExceptionIndex = -1;
		while (++toExceptionIndex < count) {
			XPathNavigator deriv = derivs[toExceptionIndex];
			ElementContentIterator childIterator = default(ElementContentIterator);
			childIterator.Create(deriv, runtime.GetAtomizedName(107), runtime.GetAtomizedName(1));
			if (childIterator.MoveNext()) {
				toExceptionFeaturesTail.AddClone(deriv);
				toExceptionFeaturesTail = toExceptionFeatures;
			}
		}
		XmlQueryNodeSequence stemNames = XmlQueryNodeSequence.CreateOrReuse(null);
		XmlQueryNodeSequence stemNamesTail = stemNames;
		int stemNameIndex = -1;
		while (++stemNameIndex < count) {
			XPathNavigator deriv = derivs[stemNameIndex];
			XPathNavigator attributeNavigator = SyncToNavigator(null, deriv);
			if (attributeNavigator.MoveToAttribute(runtime.GetAtomizedName(170), runtime.GetAtomizedName(1))) {
				if (!string.Equals(attributeNavigator.Value, "0")) {
					stemNamesTail.AddClone(deriv);
					stemNamesTail = stemNames;
				}
			}
		}
		if (fromInflClasses.Count != 0 || toInflClasses.Count != 0 || fromInflFeats.Count != 0 || toInflFeats.Count != 0 || fromExceptionFeatures.Count != 0 || toExceptionFeatures.Count != 0 || stemNames.Count != 0) {
			output.WriteStartAttributeLocalName("border");
			output.WriteStringUnchecked("1");
			output.WriteEndAttribute();
			FxtM3MorphologySketch.gy(runtime, stemNames, toExceptionFeatures, fromExceptionFeatures, toInflFeats, fromInflFeats, toInflClasses, fromInflClasses, derivs, toAbbr, toCat, fromAbbr, fromCat, sLangName, iCountDerivAffixes);
		}
		FxtM3MorphologySketch.gv(runtime, stemNames, toExceptionFeatures, fromExceptionFeatures, toInflFeats, fromInflFeats, toInflClasses, fromInflClasses, derivs, fromAbbr, fromCat, sLangName, iCountDerivAffixes, toCat, toAbbr);
		output.WriteEndElement();
	}

	private static void gv(XmlQueryRuntime runtime, IList<XPathNavigator> stemNames, IList<XPathNavigator> toExceptionFeatures, IList<XPathNavigator> fromExceptionFeatures, IList<XPathNavigator> toInflFeats, IList<XPathNavigator> fromInflFeats, IList<XPathNavigator> toInflClasses, IList<XPathNavigator> fromInflClasses, IList<XPathNavigator> derivs, XPathNavigator fromAbbr, XPathNavigator fromCat, XPathNavigator sLangName, XPathNavigator iCountDerivAffixes, XPathNavigator toCat, XPathNavigator toAbbr) {
		XmlQueryOutput output = runtime.Output;
		FxtM3MorphologySketch.gw(runtime, stemNames, toExceptionFeatures, fromExceptionFeatures, toInflFeats, fromInflFeats, toInflClasses, fromInflClasses, derivs, toAbbr, toCat, iCountDerivAffixes, sLangName, fromCat, fromAbbr);
	}

	private static void gw(XmlQueryRuntime runtime, IList<XPathNavigator> stemNames, IList<XPathNavigator> toExceptionFeatures, IList<XPathNavigator> fromExceptionFeatures, IList<XPathNavigator> toInflFeats, IList<XPathNavigator> fromInflFeats, IList<XPathNavigator> toInflClasses, IList<XPathNavigator> fromInflClasses, IList<XPathNavigator> derivs, XPathNavigator toAbbr, XPathNavigator toCat, XPathNavigator iCountDerivAffixes, XPathNavigator sLangName, XPathNavigator fromCat, XPathNavigator fromAbbr) {
		XmlQueryOutput output = runtime.Output;
		FxtM3MorphologySketch.gx(runtime, stemNames, toExceptionFeatures, fromExceptionFeatures, toInflFeats, fromInflFeats, toInflClasses, fromInflClasses, derivs, toAbbr, toCat, fromAbbr, fromCat, sLangName, iCountDerivAffixes);
	}
}
