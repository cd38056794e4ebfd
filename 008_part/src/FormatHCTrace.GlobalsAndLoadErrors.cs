/*
 * Lazily computes and caches the global values of one XmlQueryRuntime run, and renders a list of
 * HC load-error elements as HTML. Each global getter owns one fixed slot index from 0 to 12. On
 * its first call it builds the value from an external parameter, a default, a scan of the input
 * document or a constant text fragment, and stores it with SetGlobalValue; later calls in the same
 * run just cast and return the stored object. applyTemplates walks the input tree, handing
 * matching elements to m and writing out the values of the other nodes. contentTemplate writes a
 * ul element with one entry per load error into runtime.Output, and passes invalid-shape errors to
 * g.
 */
using System;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;
using System.Collections.Generic;
using System.CodeDom.Compiler;

public static partial class FormatHCTrace
{
	// Initialize static globals
	static IList<XPathItem> prmHCTraceLoadErrorFile(XmlQueryRuntime runtime) {
		// The slot is filled only once per runtime, so a parameter read here stays fixed for the
		// rest of the run even if the external context changes later.
		if (!runtime.IsGlobalComputed(0)) {
			// The parameter is looked up by name on the external context; null means the caller
			// supplied none, which selects the built-in default below.
			object value = runtime.ExternalContext.GetParameter("prmHCTraceLoadErrorFile", "");
			if (value == null) {
				// Unlike the other parameter getters, the default here is a single atomic string
				// item wrapped in an item sequence, not a text fragment node.
				runtime.SetGlobalValue(0, XmlQueryItemSequence.CreateOrReuse(null, XmlILStorageConverter.StringToAtomicValue("", 1, runtime)));
			}
			else {
				// A supplied value of any CLR type is converted by the runtime into an item
				// sequence before caching, so the cast on return holds in both branches.
				runtime.SetGlobalValue(0, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(0));
	}
	
	static IList<XPathItem> prmIconPath(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(1)) {
			object value = runtime.ExternalContext.GetParameter("prmIconPath", "");
			if (value == null) {
				// With no caller value, the default is a text fragment node holding a file
				// location, wrapped in a one-node sequence; the second argument is the base URI
				// given to the fragment.
				runtime.SetGlobalValue(1, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("file:///C:/fw/DistFiles/LexText/Configuration/Words/Analyses/TraceParse/", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(1, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(1));
	}
	
	static IList<XPathItem> prmAnalysisFont(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(2)) {
			object value = runtime.ExternalContext.GetParameter("prmAnalysisFont", "");
			if (value == null) {
				// The default font text is "Times New Roman", the same default that
				// prmVernacularFont uses below.
				runtime.SetGlobalValue(2, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("Times New Roman", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(2, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(2));
	}
	
	static IList<XPathItem> prmAnalysisFontSize(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(3)) {
			object value = runtime.ExternalContext.GetParameter("prmAnalysisFontSize", "");
			if (value == null) {
				// The default size text is "10pt", while the vernacular size below defaults to
				// "20pt", so with both parameters unset the vernacular size is twice the analysis
				// size.
				runtime.SetGlobalValue(3, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("10pt", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(3, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(3));
	}
	
	static IList<XPathItem> prmVernacularFont(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(4)) {
			object value = runtime.ExternalContext.GetParameter("prmVernacularFont", "");
			if (value == null) {
				runtime.SetGlobalValue(4, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("Times New Roman", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(4, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(4));
	}
	
	static IList<XPathItem> prmVernacularFontSize(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(5)) {
			object value = runtime.ExternalContext.GetParameter("prmVernacularFontSize", "");
			if (value == null) {
				runtime.SetGlobalValue(5, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("20pt", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(5, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(5));
	}
	
	static IList<XPathItem> prmVernacularRTL(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(6)) {
			object value = runtime.ExternalContext.GetParameter("prmVernacularRTL", "");
			if (value == null) {
				// The default is the text "N"; a caller value replaces it after conversion.
				runtime.SetGlobalValue(6, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("N", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(6, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(6));
	}
	
	static IList<XPathItem> prmShowTrace(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(7)) {
			object value = runtime.ExternalContext.GetParameter("prmShowTrace", "");
			if (value == null) {
				// Defaults to the text "true" when the caller passes nothing.
				runtime.SetGlobalValue(7, XmlQueryNodeSequence.CreateOrReuse(null, runtime.TextRtfConstruction("true", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl")));
			}
			else {
				runtime.SetGlobalValue(7, runtime.ChangeTypeXsltResult(0, value));
			}
		}
		return ((IList<XPathItem>) runtime.GetGlobalValue(7));
	}
	
	static IList<XPathNavigator> selectedMorphs(XmlQueryRuntime runtime) {
		// Computed once from the default data source, so the result reflects the input document as
		// it stood on the first call.
		if (!runtime.IsGlobalComputed(8)) {
			XmlQueryNodeSequence morphs = XmlQueryNodeSequence.CreateOrReuse(null);
			XPathNavigator root = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
			// MoveToRoot repositions this navigator, so the scan always starts at the document
			// root whatever node it was synced to.
			root.MoveToRoot();
			ElementContentIterator topElements = default;
			ElementContentIterator morphElements = default;
			// First level: the root's child elements matching the atomized names at indexes 0 and
			// 1. Each one found opens a second scan of its own children matching names 2 and 1.
			topElements.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
			while (topElements.MoveNext()) {
				morphElements.Create(topElements.Current, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
				while (morphElements.MoveNext()) {
					// AddClone stores a copy of the current position, so advancing the iterator
					// does not change nodes already collected; the result is in document order and
					// is empty when nothing matches.
					morphs.AddClone(morphElements.Current);
				}
			}
			// An empty sequence is cached too, so a document without matches is not scanned again.
			runtime.SetGlobalValue(8, morphs);
		}
		return ((IList<XPathNavigator>) runtime.GetGlobalValue(8));
	}
	
	static IList<XPathNavigator> analysisPhonologicalRules(XmlQueryRuntime runtime) {
		// Same caching pattern as selectedMorphs but four element levels deep: the root's children
		// named by index 0, then by 3, then by 4, then the collected elements named by 5, each
		// paired with the name at index 1.
		if (!runtime.IsGlobalComputed(9)) {
			XmlQueryNodeSequence rules = XmlQueryNodeSequence.CreateOrReuse(null);
			XPathNavigator root = SyncToNavigator(null, runtime.ExternalContext.DefaultDataSource);
			root.MoveToRoot();
			ElementContentIterator topElements = default;
			ElementContentIterator secondLevel = default;
			ElementContentIterator thirdLevel = default;
			ElementContentIterator ruleElements = default;
			topElements.Create(root, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
			while (topElements.MoveNext()) {
				secondLevel.Create(topElements.Current, runtime.GetAtomizedName(3), runtime.GetAtomizedName(1));
				while (secondLevel.MoveNext()) {
					thirdLevel.Create(secondLevel.Current, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
					while (thirdLevel.MoveNext()) {
						ruleElements.Create(thirdLevel.Current, runtime.GetAtomizedName(5), runtime.GetAtomizedName(1));
						while (ruleElements.MoveNext()) {
							// Rules under every matching third-level element are appended in
							// document order, so rules spread across several parents end up in one
							// flat sequence.
							rules.AddClone(ruleElements.Current);
						}
					}
				}
			}
			runtime.SetGlobalValue(9, rules);
		}
		return ((IList<XPathNavigator>) runtime.GetGlobalValue(9));
	}
	
	static XPathNavigator sSuccessColor(XmlQueryRuntime runtime) {
		// These three style strings have no external parameter. Each is built once as a text
		// fragment and returned as a single navigator rather than a sequence.
		if (!runtime.IsGlobalComputed(10)) {
			// The text holds a colour followed by a second style declaration, font-weight:bold.
			runtime.SetGlobalValue(10, runtime.TextRtfConstruction("green; font-weight:bold", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl"));
		}
		return ((XPathNavigator) runtime.GetGlobalValue(10));
	}
	
	static XPathNavigator sFailureColor(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(11)) {
			runtime.SetGlobalValue(11, runtime.TextRtfConstruction("red", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl"));
		}
		return ((XPathNavigator) runtime.GetGlobalValue(11));
	}
	
	static XPathNavigator sWordFormColor(XmlQueryRuntime runtime) {
		if (!runtime.IsGlobalComputed(12)) {
			runtime.SetGlobalValue(12, runtime.TextRtfConstruction("blue", @"file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Presentation/FormatHCTrace.xsl"));
		}
		return ((XPathNavigator) runtime.GetGlobalValue(12));
	}
	
	static void applyTemplates(XmlQueryRuntime runtime, XPathNavigator target) {
	    XmlQueryOutput output = runtime.Output;
	    // Element nodes whose name matches the atomized pair 0 and 1 are handed to m whole, and
	    // their content is not visited here.
	    if ((target.NodeType == XPathNodeType.Element) && runtime.IsQNameEqual(target, 0, 1)) {
	      m(runtime, target);
	      return;
	    }
	    ContentIterator contentIterator = default;
	    // The masks test a bit selected by the XPathNodeType value. An element (type 1) gives 1<<1
	    // = 2, and 2 & 508 = 0, so its children are visited recursively. The root (type 0) gives
	    // 1, which is also outside 508.
	    if ((1 << (int) target.NodeType & 508) == 0) {
	      contentIterator.Create(target);
	      while (contentIterator.MoveNext()) {
	        applyTemplates(runtime, contentIterator.Current);
	      }
	    }
	    else if ((1 << (int) target.NodeType & 395) == 0) output.WriteString(target.Value);
	}
	
	static void contentTemplate(XmlQueryRuntime runtime, IList<XPathNavigator> HCLoadErrors) {
	    // One navigator per error kind. Each is re-synced to the current error before
	    // MoveToAttribute, so testing the attribute never moves HCLoadError itself, which the
	    // branches still read children from.
	    XPathNavigator shapeCheck = default, phonemeCheck = default, graphemeCheck = default, affixCheck = default;
	    XPathNavigator environmentCheck = default, indexedClassCheck = default, redupFormCheck = default, rewriteRuleCheck = default;
	    // These struct iterators are reused across errors; Create resets one onto a new parent,
	    // and each is read only after a fresh Create.
	    ElementContentIterator nameIterator = default, reasonIterator = default, idIterator = default, phonemeIterator = default;
	    ElementContentIterator environmentIterator = default, ruleIterator = default, leftSideIterator = default, positionIterator = default;
	    XmlQueryNodeSequence shapeIds = default;
	    XmlQueryOutput output = runtime.Output;
	    // The ul is written even when the error list is empty.
	    output.WriteStartElementLocalName("ul");
	    // Errors are handled in list order. Within one error the kind checks run in a fixed order,
	    // and the first attribute value that matches wins by way of continue.
	    for (int i = 0; i < HCLoadErrors.Count; i++) {
	      XPathNavigator HCLoadError = HCLoadErrors[i];
	      shapeCheck = SyncToNavigator(shapeCheck, HCLoadError);
	      // The attribute at atomized index 23 carries the error kind. The comparison is ordinal
	      // and case-sensitive, so an unknown or differently cased kind falls through to the
	      // generic entry at the end.
	      if (shapeCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(shapeCheck.Value, "invalid-shape")) {
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        // Only the first name child is read. shape is that name with every "+" removed.
	        string shape = XsltFunctions.Translate(nameIterator.MoveNext() ? nameIterator.Current.Value : "", "+", "");
	        positionIterator.Create(HCLoadError, runtime.GetAtomizedName(84), runtime.GetAtomizedName(1));
	        // The position child is converted to a number and shifted by one, because XPath
	        // substring counts characters from 1.
	        double position = XsltConvert.ToDouble(positionIterator.MoveNext() ? positionIterator.Current.Value : "") + 1d;
	        // Each value is read through a freshly created iterator because the MoveNext above has
	        // already consumed the previous one.
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        string fullName = nameIterator.MoveNext() ? nameIterator.Current.Value : "";
	        positionIterator.Create(HCLoadError, runtime.GetAtomizedName(84), runtime.GetAtomizedName(1));
	        // Worked example: name "ab+cd" with position "2" gives position 3. The substring from
	        // 3 is "+cd", and removing "+" leaves "cd".
	        string afterPosition = XsltFunctions.Translate(XsltFunctions.Substring(fullName, XsltConvert.ToDouble(positionIterator.MoveNext() ? positionIterator.Current.Value : "") + 1d), "+", "");
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        string name = nameIterator.MoveNext() ? nameIterator.Current.Value : "";
	        positionIterator.Create(HCLoadError, runtime.GetAtomizedName(84), runtime.GetAtomizedName(1));
	        // Same example: the substring from 1 with length 2 is "ab". The plus signs are
	        // stripped only after cutting, so the cut points count them but the results contain
	        // none.
	        string beforePosition = XsltFunctions.Translate(XsltFunctions.Substring(name, 1d, XsltConvert.ToDouble(positionIterator.MoveNext() ? positionIterator.Current.Value : "")), "+", "");
	        // CreateOrReuse recycles the sequence left from an earlier invalid-shape error, so it
	        // is refilled for each such error rather than allocated again.
	        shapeIds = XmlQueryNodeSequence.CreateOrReuse(shapeIds);
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        while (idIterator.MoveNext()) {
	          shapeIds.AddClone(idIterator.Current);
	        }
	        // All id children are passed here, unlike the other kinds, which read only the first
	        // id child.
	        g(runtime, shape, position, afterPosition, beforePosition, shapeIds);
	        continue;
	      }
	      phonemeCheck = SyncToNavigator(phonemeCheck, HCLoadError);
	      if (phonemeCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(phonemeCheck.Value, "invalid-phoneme")) {
	        // The entry text and a span are written straight to the output. The span's id
	        // attribute takes the first id child, and its pointer style sets it apart as the part
	        // to click.
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The phoneme \"");
	        phonemeIterator.Create(HCLoadError, runtime.GetAtomizedName(83), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(phonemeIterator.MoveNext() ? phonemeIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" does not have a grapheme defined for the default vernacular writing system. ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the phoneme.)");
	        output.WriteEndElementUnchecked("span");
	        // Closes the li; the span was already closed by WriteEndElementUnchecked.
	        output.WriteEndElement();
	        continue;
	      }
	      graphemeCheck = SyncToNavigator(graphemeCheck, HCLoadError);
	      if (graphemeCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(graphemeCheck.Value, "duplicate-grapheme")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The phoneme \"");
	        phonemeIterator.Create(HCLoadError, runtime.GetAtomizedName(83), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(phonemeIterator.MoveNext() ? phonemeIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" has the same grapheme as another phoneme. ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the phoneme.)");
	        output.WriteEndElementUnchecked("span");
	        output.WriteEndElement();
	        continue;
	      }
	      affixCheck = SyncToNavigator(affixCheck, HCLoadError);
	      if (affixCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(affixCheck.Value, "invalid-affix-process")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The ");
	        // The rule side defaults to right. Any child at name index 82 whose text is exactly
	        // "True" switches it to left, and the loop stops at the first such child.
	        bool isLeftSide = false;
	        leftSideIterator.Create(HCLoadError, runtime.GetAtomizedName(82), runtime.GetAtomizedName(1));
	        while (leftSideIterator.MoveNext()) {
	          if (string.Equals(leftSideIterator.Current.Value, "True")) {
	            isLeftSide = true;
	            break;
	          }
	        }
	        output.WriteStringUnchecked(isLeftSide ? "left hand side" : "right hand side");
	        output.WriteStringUnchecked(" of the affix process rule \"");
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" contains an invalid natural class or phoneme. ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the entry.)");
	        output.WriteEndElementUnchecked("span");
	        output.WriteEndElement();
	        continue;
	      }
	      environmentCheck = SyncToNavigator(environmentCheck, HCLoadError);
	      if (environmentCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(environmentCheck.Value, "invalid-environment")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The environment \"");
	        environmentIterator.Create(HCLoadError, runtime.GetAtomizedName(81), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(environmentIterator.MoveNext() ? environmentIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" in allomorph \"");
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" is invalid. The environment will be ignored. Reason: ");
	        // The reason comes from the first child at index 78 and is followed by a space before
	        // the span.
	        reasonIterator.Create(HCLoadError, runtime.GetAtomizedName(78), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(reasonIterator.MoveNext() ? reasonIterator.Current.Value : "");
	        output.WriteStringUnchecked(" ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the entry.)");
	        output.WriteEndElementUnchecked("span");
	        output.WriteEndElement();
	        continue;
	      }
	      indexedClassCheck = SyncToNavigator(indexedClassCheck, HCLoadError);
	      if (indexedClassCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(indexedClassCheck.Value, "unmatched-redup-indexed-class")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The reduplication form \"");
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" is invalid. Reason: ");
	        reasonIterator.Create(HCLoadError, runtime.GetAtomizedName(78), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(reasonIterator.MoveNext() ? reasonIterator.Current.Value : "");
	        output.WriteStringUnchecked(" ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the entry.)");
	        output.WriteEndElementUnchecked("span");
	        output.WriteEndElement();
	        continue;
	      }
	      redupFormCheck = SyncToNavigator(redupFormCheck, HCLoadError);
	      if (redupFormCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(redupFormCheck.Value, "invalid-redup-form")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The reduplication form \"");
	        nameIterator.Create(HCLoadError, runtime.GetAtomizedName(36), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(nameIterator.MoveNext() ? nameIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" is invalid. Reason: ");
	        reasonIterator.Create(HCLoadError, runtime.GetAtomizedName(78), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(reasonIterator.MoveNext() ? reasonIterator.Current.Value : "");
	        output.WriteStringUnchecked(" ");
	        output.WriteStartElementUnchecked("span");
	        output.WriteStartAttributeUnchecked("style");
	        output.WriteStringUnchecked("cursor:pointer; text-decoration:underline");
	        output.WriteEndAttributeUnchecked();
	        output.WriteStartAttributeUnchecked("id");
	        idIterator.Create(HCLoadError, runtime.GetAtomizedName(79), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(idIterator.MoveNext() ? idIterator.Current.Value : "");
	        output.WriteEndAttributeUnchecked();
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("(Click here to see the entry.)");
	        output.WriteEndElementUnchecked("span");
	        output.WriteEndElement();
	        continue;
	      }
	      rewriteRuleCheck = SyncToNavigator(rewriteRuleCheck, HCLoadError);
	      if (rewriteRuleCheck.MoveToAttribute(runtime.GetAtomizedName(23), runtime.GetAtomizedName(1)) &&
	          string.Equals(rewriteRuleCheck.Value, "invalid-rewrite-rule")) {
	        output.WriteStartElementLocalName("li");
	        output.StartElementContentUnchecked();
	        output.WriteStringUnchecked("The rewrite rule \"");
	        ruleIterator.Create(HCLoadError, runtime.GetAtomizedName(80), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(ruleIterator.MoveNext() ? ruleIterator.Current.Value : "");
	        output.WriteStringUnchecked("\" is invalid. Reason: ");
	        reasonIterator.Create(HCLoadError, runtime.GetAtomizedName(78), runtime.GetAtomizedName(1));
	        output.WriteStringUnchecked(reasonIterator.MoveNext() ? reasonIterator.Current.Value : "");
	        output.WriteStringUnchecked(" ");
	        // Rewrite-rule entries carry no span or id, so this closes the li directly after the
	        // reason.
	        output.WriteEndElement();
	        continue;
	      }
	      // Fallback for any other kind or a missing kind attribute: the entry shows the string
	      // value of the whole error element, which is the concatenated text of all its
	      // descendants.
	      output.WriteStartElementLocalName("li");
	      output.StartElementContentUnchecked();
	      output.WriteStringUnchecked(HCLoadError.Value);
	      output.WriteEndElement();
	    }
	    // Closes the ul opened before the loop.
	    output.WriteEndElement();
	}
}
