/*
 * Emits grammar text for partially analyzed stems, fallback rules and feature macros by walking
 * the input XML and writing strings to the runtime's output. WritePartialInflectionRules makes one
 * rule per template that has prefix or suffix slots, then calls WriteFallbackRules. That method
 * writes the no-compound rules when no compound-rule members exist, the template "Let" lines and,
 * in suffixing-only mode, part-of-speech data. It ends by collecting exception features for
 * WriteExceptionFeatureMacros, which hands off to WriteUnknownPosMacros. The calls form one chain,
 * so the order of the generated text is fixed by this call order.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml.Xsl.Runtime;

public static partial class FxtM3ParserToToXAmpleGrammar {

    /// <summary>
    /// Loops over every part of speech, its template groups and their templates, and writes one
    /// rule per template that has at least one prefix or suffix slot child. The rule's left and
    /// right names depend on whether any slot is flagged by the "N" marker test below.
    /// </summary>
    private static void WritePartialInflectionRules(XmlQueryRuntime runtime, XPathNavigator current)
    {
      // These iterators are allocated once and re-targeted with Create for each template, so no
      // iterator state carries over between templates.
      ElementContentIterator templateGroups = new ElementContentIterator();
      ElementContentIterator templates = new ElementContentIterator();
      UnionIterator stemUnion = new UnionIterator();
      UnionIterator slotUnion = new UnionIterator();
      ElementContentIterator prefixSlots = new ElementContentIterator();
      ElementContentIterator suffixSlots = new ElementContentIterator();
      ElementContentIterator childIterator = new ElementContentIterator();
      // Navigators start null and are reused through SyncToNavigator, which positions them on a
      // node; each MoveToAttribute then moves only that copy and leaves the source node where it
      // was.
      XPathNavigator templateName = null;
      XPathNavigator slotNavigator = null;
      XPathNavigator flagNavigator = null;
      XPathNavigator parent = null;
      XPathNavigator grandParent = null;
      XPathNavigator posName = null;
      XmlQueryNodeSequence prefixSequence = null;
      XmlQueryNodeSequence suffixSequence = null;
      XmlQueryNodeSequence featureSequence = null;
      XmlQueryNodeSequence posNameSequence = null;
      XmlQueryOutput output = runtime.Output;
      IList<XPathNavigator> partsOfSpeech = PartsOfSpeech(runtime);
      for (int i = 0; i < partsOfSpeech.Count; i++) {
        XPathNavigator pos = partsOfSpeech[i];
        templateGroups.Create(pos, runtime.GetAtomizedName(41), runtime.GetAtomizedName(1));
        while (templateGroups.MoveNext()) {
          templates.Create(templateGroups.Current, runtime.GetAtomizedName(42), runtime.GetAtomizedName(1));
          while (templates.MoveNext()) {
            XPathNavigator template = templates.Current;

            // This first union pass only checks whether the template has any prefix or suffix slot
            // child: it stops at the first HaveCurrentNode or at NoMoreNodes.
            stemUnion.Create(runtime);
            prefixSlots.Create(template, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
            SetIteratorResult result = SetIteratorResult.NeedLeftNode;
            do {
              XPathNavigator candidate = null;
              if (result == SetIteratorResult.NeedLeftNode) {
                if (prefixSlots.MoveNext())
                  candidate = prefixSlots.Current;
              } else {
                // The union asks for the right side with InitRightIterator once, and the suffix
                // iterator is only created then; later NeedRightNode results keep reading the same
                // iterator.
                if (result == SetIteratorResult.InitRightIterator)
                  suffixSlots.Create(template, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
                if (suffixSlots.MoveNext())
                  candidate = suffixSlots.Current;
              }
              // A null candidate tells the union that the side it asked for is exhausted.
              result = stemUnion.MoveNext(candidate);
            } while (result != SetIteratorResult.NoMoreNodes && result != SetIteratorResult.HaveCurrentNode);
            // A template with neither prefix nor suffix slots gets no rule at all.
            if (result == SetIteratorResult.NoMoreNodes)
              continue;

            output.WriteString("\nrule {Partially analyzed stem with inflectional template  ");
            templateName = SyncToNavigator(templateName, template);
            // A template without the name attribute still gets a rule, with an empty name in the
            // braces.
            output.WriteString(!templateName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : templateName.Value);
            output.WriteString("}\n\t\t");
            // Output is redirected into a result tree fragment here, so the "N" letters written in
            // the loop below become a marker string rather than grammar text.
            runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
            slotUnion.Create(runtime);
            prefixSlots.Create(template, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
            result = SetIteratorResult.NeedLeftNode;
            while (true) {
              XPathNavigator candidate = null;
              if (result == SetIteratorResult.NeedLeftNode) {
                if (prefixSlots.MoveNext())
                  candidate = prefixSlots.Current;
              } else if (result != SetIteratorResult.HaveCurrentNode) {
                if (result == SetIteratorResult.InitRightIterator)
                  suffixSlots.Create(template, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
                if (suffixSlots.MoveNext())
                  candidate = suffixSlots.Current;
              }
              result = slotUnion.MoveNext(candidate);
              if (result == SetIteratorResult.NoMoreNodes)
                break;
              if (result != SetIteratorResult.HaveCurrentNode)
                continue;
              // Slots come out of the union in document order with duplicates removed, so each
              // slot adds at most one "N".
              XPathNavigator slot = slotUnion.Current;
              slotNavigator = SyncToNavigator(slotNavigator, slot);
              if (!slotNavigator.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)))
                continue;
              // Slots without the attribute are skipped; for the rest, the attribute value is
              // passed to ho to find the nodes checked for the flag.
              IList<XPathNavigator> targets = ho(runtime, slot, slotNavigator.Value);
              for (int j = 0; j < targets.Count; j++) {
                flagNavigator = SyncToNavigator(flagNavigator, targets[j]);
                // The break stops at the first target whose attribute equals "false", so one slot
                // writes at most a single "N" however many targets match.
                if (flagNavigator.MoveToAttribute(runtime.GetAtomizedName(46), runtime.GetAtomizedName(1)) && string.Equals(flagNavigator.Value, "false")) {
                  output.WriteStringUnchecked("N");
                  break;
                }
              }
            }
            // Ending the fragment restores output to the main writer; the fragment's string value
            // is, for example, "NN" when two slots matched or empty when none did.
            XPathNavigator markers = runtime.EndRtfConstruction(out output);
            // With no "N" in the markers the rule reads "PartialInflected =  ... Partial ...";
            // with at least one it reads "Partial_1 =  ... Partial_2 ...".
            XPathNavigator leftName = runtime.TextRtfConstruction(!XsltFunctions.Contains(markers.Value, "N") ? "PartialInflected" : "Partial_1", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl");
            XPathNavigator rightName = runtime.TextRtfConstruction(!XsltFunctions.Contains(markers.Value, "N") ? "Partial" : "Partial_2", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl");
            output.WriteString(leftName.Value);
            output.WriteString(" =  ");
            prefixSequence = XmlQueryNodeSequence.CreateOrReuse(prefixSequence);
            childIterator.Create(template, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
            while (childIterator.MoveNext())
              prefixSequence.AddClone(childIterator.Current);
            // The prefix slot children are copied into a sequence and written by ih along with the
            // markers and the two one-letter fragments; the suffixes below get "N" instead of "Y".
            ih(runtime, prefixSequence, markers, runtime.TextRtfConstruction("Y", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("P", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"));
            output.WriteString(" ");
            output.WriteString(rightName.Value);
            suffixSequence = XmlQueryNodeSequence.CreateOrReuse(suffixSequence);
            childIterator.Create(template, runtime.GetAtomizedName(61), runtime.GetAtomizedName(1));
            while (childIterator.MoveNext())
              suffixSequence.AddClone(childIterator.Current);
            ih(runtime, suffixSequence, markers, runtime.TextRtfConstruction("N", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"), runtime.TextRtfConstruction("P", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl"));
            output.WriteString("  :");
            // The percolation line ties the left name's synCat to the right name's, so both names
            // must be the same values used in the rule head above.
            output.WriteString("\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t | percolation\n  <");
            output.WriteString(leftName.Value);
            output.WriteString(" synCat>       = <");
            output.WriteString(rightName.Value);
            output.WriteString(" synCat>\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t | constraints\n");
            featureSequence = XmlQueryNodeSequence.CreateOrReuse(featureSequence);
            // The feature children are read from the template's grandparent; if either step up
            // fails, the sequence stays empty and kd still runs.
            parent = SyncToNavigator(parent, template);
            if (parent.MoveToParent()) {
              grandParent = SyncToNavigator(grandParent, parent);
              if (grandParent.MoveToParent()) {
                childIterator.Create(grandParent, runtime.GetAtomizedName(39), runtime.GetAtomizedName(1));
                while (childIterator.MoveNext())
                  featureSequence.AddClone(childIterator.Current);
              }
            }
            posNameSequence = XmlQueryNodeSequence.CreateOrReuse(posNameSequence);
            posName = SyncToNavigator(posName, pos);
            if (posName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)))
              posNameSequence.AddClone(posName);
            // Note that rightName is passed before leftName; kd receives the names in that order
            // along with the markers and the part-of-speech name attribute, which may be an empty
            // sequence.
            kd(runtime, template, featureSequence, rightName, leftName, markers, posNameSequence);
          }
        }
      }
      // Fallback rules are written after every template rule, so they always follow this output.
      WriteFallbackRules(runtime, current);
    }

    /// <summary>
    /// Writes the no-compound fallback rules if no compound rule has any member, then the template
    /// lets, the suffixing-only data, and finally gathers exception features for the macro writer.
    /// </summary>
    private static void WriteFallbackRules(XmlQueryRuntime runtime, XPathNavigator current)
    {
      UnionIterator compoundUnion = new UnionIterator();
      ElementContentIterator leftMembers = new ElementContentIterator();
      ElementContentIterator rightMembers = new ElementContentIterator();
      ElementContentIterator subcategories = new ElementContentIterator();
      ElementContentIterator firstChild = new ElementContentIterator();
      ElementContentIterator entries = new ElementContentIterator();
      ElementContentIterator entryItems = new ElementContentIterator();
      DescendantIterator allNodes = new DescendantIterator();
      XmlQueryNodeSequence posNames = null;
      XmlQueryNodeSequence firstChildren = null;
      XmlQueryNodeSequence exceptionFeatures = null;
      XmlQueryItemSequence emptyValue = null;
      XPathNavigator posNavigator = null;
      XPathNavigator subcategoryNavigator = null;
      XPathNavigator rootNavigator = null;
      XmlQueryOutput output = runtime.Output;

      // compRules is read twice, once per side, and the union merges members named by the two
      // child names into one document-ordered set; only whether any member exists is used here.
      compoundUnion.Create(runtime);
      IList<XPathNavigator> leftRules = compRules(runtime);
      int leftIndex = -1;
      bool leftOpen = false;
      IList<XPathNavigator> rightRules = null;
      int rightIndex = -1;
      bool rightOpen = false;
      SetIteratorResult result = SetIteratorResult.NeedLeftNode;
      do {
        XPathNavigator candidate = null;
        if (result == SetIteratorResult.NeedLeftNode) {
          while (true) {
            if (leftOpen && leftMembers.MoveNext()) {
              candidate = leftMembers.Current;
              break;
            }
            // When the current rule's members run out, the index moves to the next rule and the
            // member iterator is re-created; once the index passes the last rule, the loop ends
            // with a null candidate.
            leftIndex++;
            if (leftIndex >= leftRules.Count)
              break;
            leftMembers.Create(leftRules[leftIndex], runtime.GetAtomizedName(25), runtime.GetAtomizedName(1));
            leftOpen = true;
          }
        } else {
          // The right side is set up lazily, only when the union first asks for it.
          if (result == SetIteratorResult.InitRightIterator) {
            rightRules = compRules(runtime);
            rightIndex = -1;
            rightOpen = false;
          }
          while (true) {
            if (rightOpen && rightMembers.MoveNext()) {
              candidate = rightMembers.Current;
              break;
            }
            rightIndex++;
            if (rightIndex >= rightRules.Count)
              break;
            rightMembers.Create(rightRules[rightIndex], runtime.GetAtomizedName(26), runtime.GetAtomizedName(1));
            rightOpen = true;
          }
        }
        result = compoundUnion.MoveNext(candidate);
      } while (result != SetIteratorResult.NoMoreNodes && result != SetIteratorResult.HaveCurrentNode);
      // NoMoreNodes here means neither side produced a member, so the fixed rules that let
      // derivational affixes sit next to the stem are written in place of compound rules.
      if (result == SetIteratorResult.NoMoreNodes) {
        output.WriteString("\n\t\t| if there are no compound rules, use the remaining rules:\n\t\t\t| these allow derivational affixes next to the stem\nrule {Totally unanalyzed form with one or more prefixes and suffixes; no compound rules}\n  Partial = Prefs Roots Suffs\n\t\t\t\t| percolation\n\t<Partial synCat> = <Roots synCat>\n\t<Partial morphoSyntax> = <Roots morphoSyntax>\n\t<Partial inflectionClass> = <Roots inflectionClass>\n\nrule {Totally unanalyzed form with one or more prefixes; no compound rules}\n  Partial = Prefs Roots\n\t\t\t\t| percolation\n\t<Partial synCat> = <Roots synCat>\n\t<Partial morphoSyntax> = <Roots morphoSyntax>\n\t<Partial inflectionClass> = <Roots inflectionClass>\n\nrule {Totally unanalyzed form with one or more suffixes; no compound rules}\n  Partial =       Roots Suffs\n\t\t\t\t| percolation\n\t<Partial synCat> = <Roots synCat>\n\t<Partial morphoSyntax> = <Roots morphoSyntax>\n\t<Partial inflectionClass> = <Roots inflectionClass>\n\n");
        output.WriteString("\nrule {Totally unanalyzed sequence of roots; no compound rules}\n  Partial =       Roots\n\t\t\t\t| percolation\n\t<Partial synCat> = <Roots synCat>\n\t<Partial morphoSyntax> = <Roots morphoSyntax>\n\t<Partial inflectionClass> = <Roots inflectionClass>\n\nrule {A root added to a sequence of roots; no compound rules}\n  Roots_1 = Roots_2 root\n\t\t\t\t| percolation\n\t<Roots_1 synCat>      = <Roots_2 synCat>      | arbitrarily use 1st\n\t<Roots_1 morphoSyntax> = <Roots_2 morphoSyntax> | arbitrarily use 1st\n\t<Roots_1 inflectionClass> = <Roots_2 inflectionClass> | arbitrarily use 1st\n\nrule {A sequence of two roots; no compound rules}\n  Roots = root_1 root_2\n\t\t\t\t| percolation\n\t<Roots synCat>      = <root_1 rootCat>      | arbitrarily use 1st\n\t<Roots morphoSyntax> = <root_1 morphoSyntax> | arbitrarily use 1st\n\t<Roots inflectionClass> = <root_1 inflectionClass> | arbitrarily use 1st\n\nrule {A sequence of two roots with one or more interfixes; no compound rules}\n  Roots = root_1 Interfixes root_2\n\t\t\t\t| percolation\n\t<Roots synCat>      = <root_1 synCat>      | arbitrarily use 1st\n\t<Roots morphoSyntax> = <root_1 morphoSyntax> | arbitrarily use 1st\n\t<Roots inflectionClass> = <root_1 inflectionClass> | arbitrarily use 1st\n\nrule {A sequence of two or more interfixes; no compound rules}\n  Interfixes_1 = Interfixes_2 interfix\n\nrule {An interfix; no compound rules}\n  Interfixes = interfix\n  ");
      }
      // These template lets are written whether or not compound rules exist.
      output.WriteString("\n| ------------------------------------------------------------\n|                TEMPLATES\n| ------------------------------------------------------------\nLet W be []\nLet W/W be []\nLet Prt be []\nLet Linker be []\nLet Proclitic be []\nLet Enclitic be []\nLet Bound be []\n");
      // The suffixing-only branch runs only when bSuffixingOnly yields exactly the string "Y".
      if (string.Equals(bSuffixingOnly(runtime).Value, "Y"))
      {
        output.WriteString("\nLet pos0 be []\n");
        // A fragment collects space-separated part-of-speech names; normalize-space later trims
        // the leading space and collapses repeats.
        runtime.StartRtfConstruction("file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3ParserToToXAmpleGrammar.xsl", out output);
        IList<XPathNavigator> partsOfSpeech = PartsOfSpeech(runtime);
        for (int i = 0; i < partsOfSpeech.Count; i++) {
          posNames = XmlQueryNodeSequence.CreateOrReuse(posNames);
          posNavigator = SyncToNavigator(posNavigator, partsOfSpeech[i]);
          if (posNavigator.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)))
            posNames.AddClone(posNavigator);
          // A part of speech is left out when its name attribute equals the reference attribute of
          // a child element, under the same child name, of any part of speech in the list.
          IList<XPathNavigator> allPartsOfSpeech = PartsOfSpeech(runtime);
          bool isSubcategory = false;
          for (int j = 0; j < allPartsOfSpeech.Count && !isSubcategory; j++) {
            subcategories.Create(allPartsOfSpeech[j], runtime.GetAtomizedName(39), runtime.GetAtomizedName(1));
            while (subcategories.MoveNext()) {
              subcategoryNavigator = SyncToNavigator(subcategoryNavigator, subcategories.Current);
              if (!subcategoryNavigator.MoveToAttribute(runtime.GetAtomizedName(15), runtime.GetAtomizedName(1)))
                continue;
              for (int k = 0; k < posNames.Count; k++) {
                // For example, if one entry's child references "N1" and another part of speech is
                // named "N1", that second one is dropped from the list.
                if (string.Equals(subcategoryNavigator.Value, posNames[k].Value)) {
                  isSubcategory = true;
                  break;
                }
              }
              if (isSubcategory)
                break;
            }
          }
          // A part of speech with no name attribute leaves posNames empty, never matches, and adds
          // a lone space, which normalize-space then removes.
          if (!isSubcategory) {
            output.WriteStringUnchecked(" ");
            output.WriteStringUnchecked(posNames.Count == 0 ? "" : posNames[0].Value);
          }
        }
        iu(runtime, XsltFunctions.NormalizeSpace(runtime.EndRtfConstruction(out output).Value));
        firstChildren = XmlQueryNodeSequence.CreateOrReuse(firstChildren);
        rootNavigator = SyncToNavigator(rootNavigator, current);
        rootNavigator.MoveToRoot();
        // The descendant walk starts at the document root and includes the root itself; for each
        // node it keeps only the first child element with the given name.
        allNodes.Create(rootNavigator, runtime.GetTypeFilter(XPathNodeType.All), true);
        while (allNodes.MoveNext()) {
          firstChild.Create(allNodes.Current, runtime.GetAtomizedName(52), runtime.GetAtomizedName(1));
          if (firstChild.MoveNext())
            firstChildren.AddClone(firstChild.Current);
        }
        // DocOrderDistinct sorts the collected first children into document order and drops
        // duplicates before iv gets them.
        IList<XPathNavigator> orderedChildren = runtime.DocOrderDistinct(firstChildren);
        emptyValue = XmlQueryItemSequence.CreateOrReuse(emptyValue, XmlILStorageConverter.StringToAtomicValue("", 2, runtime));
        iv(runtime, current, orderedChildren, emptyValue);
      }
      // Exception features are collected from each root() node's children's children and are not
      // deduplicated, so a feature found twice yields its macros twice.
      exceptionFeatures = XmlQueryNodeSequence.CreateOrReuse(exceptionFeatures);
      IList<XPathNavigator> roots = root(runtime);
      for (int i = 0; i < roots.Count; i++) {
        entries.Create(roots[i], runtime.GetAtomizedName(69), runtime.GetAtomizedName(1));
        while (entries.MoveNext()) {
          entryItems.Create(entries.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
          while (entryItems.MoveNext())
            exceptionFeatures.AddClone(entryItems.Current);
        }
      }
      WriteExceptionFeatureMacros(runtime, exceptionFeatures);
    }

    /// <summary>
    /// For each exception feature writes six "Let" macros built from its name attribute, then one
    /// DefaultExcpFeatures macro listing every name; an empty list skips all of them.
    /// </summary>
    private static void WriteExceptionFeatureMacros(XmlQueryRuntime runtime, IList<XPathNavigator> ExceptionFeatures)
    {
      XmlQueryOutput output = runtime.Output;
      XPathNavigator featureName = null;
      XmlQueryNodeSequence currentFeature = null;
      // With an empty list nothing in this block is written, but the trailing "\nLet " below is
      // still emitted.
      if (ExceptionFeatures.Count != 0) {
        for (int i = 0; i < ExceptionFeatures.Count; i++) {
          XPathNavigator feature = ExceptionFeatures[i];
          output.WriteString("\nLet ");
          output.WriteString("ExcpFeat");
          // The navigator is re-synced before every attribute read because MoveToAttribute leaves
          // it on the attribute, where the next MoveToAttribute would fail.
          featureName = SyncToNavigator(featureName, feature);
          // For a feature whose name attribute is "Irr", this writes "Let ExcpFeatIrrPlus  be
          // [exception:[Irr:+]]"; a missing attribute leaves the name empty.
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Plus  be [exception:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":+]]\nLet ");
          output.WriteString("ExcpFeat");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Minus be [exception:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":-]]\nLet ");
          output.WriteString("FromExcpFeat");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Plus  be [fromException:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":+]]\nLet ");
          output.WriteString("FromExcpFeat");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Minus be [fromException:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":-]]\n");
          output.WriteString("\nLet ");
          output.WriteString("ToExcpFeat");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Plus  be [toException:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":+ ");
          // The Plus to-exception macro is the only one with more content: the feature's name
          // attribute and the whole feature list go to ik, which writes inside the brackets before
          // "]]" closes them.
          currentFeature = XmlQueryNodeSequence.CreateOrReuse(currentFeature);
          featureName = SyncToNavigator(featureName, feature);
          if (featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)))
            currentFeature.AddClone(featureName);
          ik(runtime, ExceptionFeatures, currentFeature);
          output.WriteString("]]\nLet ");
          output.WriteString("ToExcpFeat");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString("Minus be [toException:[");
          featureName = SyncToNavigator(featureName, feature);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":-]]");
        }
        output.WriteString("\nLet ");
        output.WriteString("DefaultExcpFeatures");
        output.WriteString(" be [exception:[");
        // Each name is followed by ":!- ", so two features "A" and "B" give "[exception:[A:!- B:!-
        // ]]".
        for (int i = 0; i < ExceptionFeatures.Count; i++) {
          featureName = SyncToNavigator(featureName, ExceptionFeatures[i]);
          output.WriteString(!featureName.MoveToAttribute(runtime.GetAtomizedName(32), runtime.GetAtomizedName(1)) ? "" : featureName.Value);
          output.WriteString(":!- ");
        }
        output.WriteString("]]\n");
      }
      // This "\nLet " is completed by WriteUnknownPosMacros, whose first string supplies the macro
      // name, so the two calls must stay adjacent and in this order.
      output.WriteString("\nLet ");
      WriteUnknownPosMacros(runtime, ExceptionFeatures);
    }

    /// <summary>
    /// Finishes the "Let " left open by the caller with "RootPOS0 be [rootCat:unknown] ", opens a
    /// second "Let" for CliticPOS0 with the same value, then passes the exception features to jx.
    /// </summary>
    private static void WriteUnknownPosMacros(XmlQueryRuntime runtime, IList<XPathNavigator> ExceptionFeatures)
    {
      XmlQueryOutput output = runtime.Output;
      output.WriteString("RootPOS");
      output.WriteString("0 be [rootCat:unknown] ");
      output.WriteString("\nLet ");
      output.WriteString("CliticPOS");
      output.WriteString("0 be [rootCat:unknown] ");
      jx(runtime, ExceptionFeatures);
    }
}
