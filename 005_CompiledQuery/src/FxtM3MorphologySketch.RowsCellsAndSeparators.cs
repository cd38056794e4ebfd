public static partial class FxtM3MorphologySketch
{
    /// <summary>
    /// Writes one table row for the morpheme at the given position, or nothing at all when a limit
    /// excludes it. The limit check runs before any output, so an early return leaves no partial
    /// element behind. The operator codes 0.0 and 3.0 follow the runtime's comparison numbering for
    /// equal and less-or-equal, as the local names say.
    /// </summary>
    private static void WriteMorphemeRow(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator context, double position, System.Collections.Generic.IList<System.Xml.XPath.XPathItem> msa)
    {
      System.Xml.Xsl.Runtime.XmlQueryItemSequence noLimitSequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence), positionSequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence contextSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      System.Xml.Xsl.Runtime.XmlQueryItemSequence zeroSequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
      System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
      System.Xml.Xsl.Runtime.XsltLibrary functions = runtime.XsltFunctions;
      double equalOperator = 0.0;
      double lessOrEqualOperator = 3.0;
      noLimitSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(noLimitSequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("-1", 1, runtime));
      // The limit applies only when prmIMaxMorphsInAppendices is not equal to "-1". With a limit
      // of 5, position 5 passes and position 6 returns. With "-1", every position is written.
      if (!functions.EqualityOperator(equalOperator, prmIMaxMorphsInAppendices(runtime), noLimitSequence))
      {
        positionSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(positionSequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.DoubleToAtomicValue(position, 2, runtime));
        // The row is dropped when the position is not less than or equal to the limit. This is the
        // only exit before the tr element is opened.
        if (!functions.RelationalOperator(lessOrEqualOperator, positionSequence, prmIMaxMorphsInAppendices(runtime)))
        {
          return;
        }
      }
      // This tr is closed by the WriteEndElement at the end of the method, so every branch between
      // them must leave the element stack balanced.
      output.WriteStartElementLocalName("tr");
      bool rightToLeft = false;
      // The direction is right-to-left if any flag node's string value is exactly "1". An empty
      // flag list, or values such as "true", leave it left-to-right.
      System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> rightToLeftFlags = bVernRightToLeft(runtime);
      for (int i = 0; i < rightToLeftFlags.Count; i++)
      {
        if (string.Equals(rightToLeftFlags[i].Value, "1"))
        {
          rightToLeft = true;
          break;
        }
      }
      // bw is called with the context and "0" either before or after the merged cells. Its output
      // therefore comes first in the row for left-to-right text and last for right-to-left text.
      if (!rightToLeft)
      {
        contextSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contextSequence, context);
        zeroSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(zeroSequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("0", 1, runtime));
        bw(runtime, context, contextSequence, zeroSequence);
      }
      // The merge combines several document-ordered sequences into one document-ordered sequence.
      // This lets the per-attribute results below be handed on together.
      System.Xml.Xsl.Runtime.DodSequenceMerge merge = default(System.Xml.Xsl.Runtime.DodSequenceMerge);
      merge.Create(runtime);
      System.Xml.XPath.XPathNavigator attribute = null;
      // An empty msa converts to false, so the row then takes its values from context's own
      // children instead.
      if (System.Xml.Xsl.Runtime.XsltConvert.ToBoolean(msa))
      {
        // EnsureNodeSet requires the msa items to be nodes.
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> nodes = System.Xml.Xsl.Runtime.XsltConvert.EnsureNodeSet(msa);
        for (int i = 0; i < nodes.Count; i++)
        {
          // One navigator is reused and moved onto each node in turn. A node without the attribute
          // at name index 10 adds nothing to the merge.
          attribute = SyncToNavigator(attribute, nodes[i]);
          if (attribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
          {
            // Each attribute value yields its own sequence from af. The merge keeps the combined
            // result in document order whatever order the values arrive in.
            merge.AddSequence(af(runtime, context, attribute.Value));
          }
        }
      }
      else
      {
        System.Xml.Xsl.Runtime.ElementContentIterator children = default(System.Xml.Xsl.Runtime.ElementContentIterator);
        // Only children of context with the element name at index 73 are visited. Their attribute
        // at index 10 feeds ae instead of af.
        children.Create(context, runtime.GetAtomizedName(73), runtime.GetAtomizedName(1));
        while (children.MoveNext())
        {
          attribute = SyncToNavigator(attribute, children.Current);
          if (attribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
          {
            merge.AddSequence(ae(runtime, context, attribute.Value));
          }
        }
      }
      // bz is called even when no sequence was added, receiving an empty merged result.
      bz(runtime, merge.MergeSequences());
      if (rightToLeft)
      {
        contextSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contextSequence, context);
        zeroSequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(zeroSequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("0", 1, runtime));
        bw(runtime, context, contextSequence, zeroSequence);
      }
      output.WriteEndElement();
    }
    
    /// <summary>
    /// Chooses the text that follows list item number position out of count. The order of tests
    /// matters: with count 2, position 1 matches the first test and gets the conjunction with no
    /// comma. With count 3, position 1 gets ", ", position 2 gets "," plus the conjunction, and
    /// position 3 gets the final punctuation.
    /// </summary>
    private static void WriteListSeparator(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, double position, double count, string sConjunction, string sFinalPunctuation)
    {
      System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
      if (((position == 1.0) 
                  && (position == (count - 1.0))))
      {
        // sConjunction is written as given, so any spacing around it must be part of the argument.
        output.WriteString(sConjunction);
      }
      else if ((position == (count - 1.0)))
      {
        output.WriteString(",");
        output.WriteString(sConjunction);
      }
      else if ((position == count))
      {
        // With count 1, position 1 skips the first two tests, because count - 1 is 0, and gets
        // only the final punctuation.
        output.WriteString(sFinalPunctuation);
      }
      else
      {
        output.WriteString(", ");
      }
    }
    
    /// <summary>
    /// The quotation marks are written raw so the entity references reach the output unescaped.
    /// sFinal goes through the string writer and follows "feature" with no space, so any separator
    /// has to be inside sFinal.
    /// </summary>
    private static void WriteExceptionFeatureTerm(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, string sFinal)
    {
      System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
      output.WriteRawUnchecked("exception &ldquo;feature");
      output.WriteStringUnchecked(sFinal);
      output.WriteRawUnchecked("&rdquo;");
    }
    
    /// <summary>
    /// Builds a one-row table with seven cells for a rule: inputs, "---&gt;", outputs, "/", left
    /// context, "___", and right context. Each element is rendered by dk. Input and output elements
    /// pass "Y" and context elements pass "N".
    /// </summary>
    private static void WriteRuleNotationRow(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator rule)
    {
      System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
      output.WriteStartElementLocalName("table");
      // This ends the table's attribute section so that the tr child can be written with the
      // unchecked call.
      output.StartElementContentUnchecked();
      output.WriteStartElementUnchecked("tr");
      output.WriteStartElementLocalName("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence inputs = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      // Inputs are collected first rather than written as found. The cell needs to know whether
      // there are none before it writes anything.
      inputs = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(inputs);
      System.Xml.Xsl.Runtime.ElementContentIterator inputIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.NodeKindContentIterator inputElements = default(System.Xml.Xsl.Runtime.NodeKindContentIterator);
      // The inputs are the element children of every child of rule with the name at index 99. Text
      // and other node kinds are skipped by the element-kind iterator.
      inputIterator.Create(rule, runtime.GetAtomizedName(99), runtime.GetAtomizedName(1));
      while (inputIterator.MoveNext())
      {
        inputElements.Create(inputIterator.Current, System.Xml.XPath.XPathNodeType.Element);
        while (inputElements.MoveNext())
        {
          inputs.AddClone(inputElements.Current);
        }
      }
      // An empty input set is shown as an object element typed tPhonRuleNullSet instead of an
      // empty cell.
      if (inputs.Count == 0)
      {
        output.WriteStartElementLocalName("object");
        output.WriteStartAttributeUnchecked("type");
        output.WriteStringUnchecked("tPhonRuleNullSet");
        output.WriteEndAttributeUnchecked();
        output.WriteEndElement();
      }
      else
      {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence inputItem = null;
        for (int i = 0; i < inputs.Count; i++)
        {
          // One sequence object is reused to hand each element to dk on its own.
          inputItem = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(inputItem, inputs[i]);
          dk(runtime, inputItem, "Y");
        }
      }
      // This closes the input cell opened with the valign attribute. The following cells alternate
      // between literal separators and node-derived content.
      output.WriteEndElement();
      output.WriteStartElementUnchecked("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      output.StartElementContentUnchecked();
      output.WriteStringUnchecked("--->");
      output.WriteEndElementUnchecked("td");
      output.WriteStartElementLocalName("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence outputs = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      outputs = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(outputs);
      System.Xml.Xsl.Runtime.ElementContentIterator ruleIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator ruleChildIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator outputIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.NodeKindContentIterator outputElements = default(System.Xml.Xsl.Runtime.NodeKindContentIterator);
      // Outputs come from the path with names at index 128, then 129, then 98 below rule. Every
      // match at each level is walked, so several intermediate nodes all contribute.
      ruleIterator.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
      while (ruleIterator.MoveNext())
      {
        ruleChildIterator.Create(ruleIterator.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
        while (ruleChildIterator.MoveNext())
        {
          outputIterator.Create(ruleChildIterator.Current, runtime.GetAtomizedName(98), runtime.GetAtomizedName(1));
          while (outputIterator.MoveNext())
          {
            outputElements.Create(outputIterator.Current, System.Xml.XPath.XPathNodeType.Element);
            while (outputElements.MoveNext())
            {
              outputs.AddClone(outputElements.Current);
            }
          }
        }
      }
      // This is the same null-set placeholder as for the inputs, written when that path yields no
      // element.
      if (outputs.Count == 0)
      {
        output.WriteStartElementLocalName("object");
        output.WriteStartAttributeUnchecked("type");
        output.WriteStringUnchecked("tPhonRuleNullSet");
        output.WriteEndAttributeUnchecked();
        output.WriteEndElement();
      }
      else
      {
        System.Xml.Xsl.Runtime.XmlQueryNodeSequence outputItem = null;
        for (int i = 0; i < outputs.Count; i++)
        {
          outputItem = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(outputItem, outputs[i]);
          dk(runtime, outputItem, "Y");
        }
      }
      output.WriteEndElement();
      output.WriteStartElementUnchecked("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      output.StartElementContentUnchecked();
      output.WriteStringUnchecked("/");
      output.WriteEndElementUnchecked("td");
      output.WriteStartElementLocalName("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      // Context elements are passed straight to dk as they are found, with no collection step. An
      // empty left context gives an empty cell rather than a null-set placeholder.
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence leftContextItem = null;
      System.Xml.Xsl.Runtime.ElementContentIterator leftRuleIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator leftRuleChildIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator leftContextIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.NodeKindContentIterator leftContextElements = default(System.Xml.Xsl.Runtime.NodeKindContentIterator);
      // The left context follows the same path as the outputs down to index 129, then takes
      // children named at index 130.
      leftRuleIterator.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
      while (leftRuleIterator.MoveNext())
      {
        leftRuleChildIterator.Create(leftRuleIterator.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
        while (leftRuleChildIterator.MoveNext())
        {
          leftContextIterator.Create(leftRuleChildIterator.Current, runtime.GetAtomizedName(130), runtime.GetAtomizedName(1));
          while (leftContextIterator.MoveNext())
          {
            leftContextElements.Create(leftContextIterator.Current, System.Xml.XPath.XPathNodeType.Element);
            while (leftContextElements.MoveNext())
            {
              leftContextItem = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(leftContextItem, leftContextElements.Current);
              dk(runtime, leftContextItem, "N");
            }
          }
        }
      }
      output.WriteEndElement();
      output.WriteStartElementUnchecked("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      output.StartElementContentUnchecked();
      output.WriteStringUnchecked("___");
      output.WriteEndElementUnchecked("td");
      output.WriteStartElementLocalName("td");
      output.WriteStartAttributeUnchecked("valign");
      output.WriteStringUnchecked("middle");
      output.WriteEndAttributeUnchecked();
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence rightContextItem = null;
      System.Xml.Xsl.Runtime.ElementContentIterator rightRuleIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator rightRuleChildIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.ElementContentIterator rightContextIterator = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.NodeKindContentIterator rightContextElements = default(System.Xml.Xsl.Runtime.NodeKindContentIterator);
      // The right context walk matches the left one except for the last step, which uses the name
      // at index 131.
      rightRuleIterator.Create(rule, runtime.GetAtomizedName(128), runtime.GetAtomizedName(1));
      while (rightRuleIterator.MoveNext())
      {
        rightRuleChildIterator.Create(rightRuleIterator.Current, runtime.GetAtomizedName(129), runtime.GetAtomizedName(1));
        while (rightRuleChildIterator.MoveNext())
        {
          rightContextIterator.Create(rightRuleChildIterator.Current, runtime.GetAtomizedName(131), runtime.GetAtomizedName(1));
          while (rightContextIterator.MoveNext())
          {
            rightContextElements.Create(rightContextIterator.Current, System.Xml.XPath.XPathNodeType.Element);
            while (rightContextElements.MoveNext())
            {
              rightContextItem = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(rightContextItem, rightContextElements.Current);
              dk(runtime, rightContextItem, "N");
            }
          }
        }
      }
      output.WriteEndElement();
      // The explicit tr close and the final WriteEndElement for the table must stay paired with
      // the opening calls at the top of the method.
      output.WriteEndElementUnchecked("tr");
      output.WriteEndElement();
    }
    
    /// <summary>
    /// For each child of context with the name at index 132, collects the parents of the nodes s
    /// finds for its attribute at name index 10. It then calls ci with the child, those parents and
    /// the attribute itself.
    /// </summary>
    private static void WriteAllomorphAdHocOthersCell(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator context)
    {
      System.Xml.Xsl.Runtime.ElementContentIterator items = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      items.Create(context, runtime.GetAtomizedName(132), runtime.GetAtomizedName(1));
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence parents = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      System.Xml.XPath.XPathNavigator attribute = default(System.Xml.XPath.XPathNavigator);
      System.Xml.XPath.XPathNavigator parent = default(System.Xml.XPath.XPathNavigator);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence keys = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      System.Xml.XPath.XPathNavigator keyAttribute = default(System.Xml.XPath.XPathNavigator);
      while (items.MoveNext())
      {
        System.Xml.XPath.XPathNavigator item = items.Current;
        // Both sequences are reset to empty at the start of each child, so values never carry over
        // from the previous child.
        parents = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(parents);
        attribute = SyncToNavigator(attribute, items.Current);
        if (attribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
        {
          // s is looked up with the child's own attribute value. A child without that attribute
          // leaves parents empty but still reaches ci.
          System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> matches = s(runtime, items.Current, attribute.Value);
          for (int i = 0; i < matches.Count; i++)
          {
            parent = SyncToNavigator(parent, matches[i]);
            // A match with no parent, which can only be a root, is skipped.
            if (parent.MoveToParent())
            {
              parents.AddClone(parent);
            }
          }
        }
        // Several matches under the same parent collapse to one entry, and the parents come out
        // sorted in document order.
        System.Collections.Generic.IList<System.Xml.XPath.XPathItem> distinctParents = System.Xml.Xsl.Runtime.XmlILStorageConverter.NavigatorsToItems(runtime.DocOrderDistinct(parents));
        keys = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(keys);
        keyAttribute = SyncToNavigator(keyAttribute, items.Current);
        if (keyAttribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
        {
          // keys holds at most one node, the attribute itself, so ci receives a sequence with
          // either zero items or one.
          keys.AddClone(keyAttribute);
        }
        ci(runtime, item, distinctParents, keys);
      }
    }
    
    /// <summary>
    /// For each matching child of context, WriteEntryCategoryMsaTable gets the child, the lexical
    /// entries that point at its id, and whatever LookupMsa finds for that id.
    /// </summary>
    private static void WriteMorphemeAdHocOthersCell(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator context)
    {
      System.Xml.Xsl.Runtime.ElementContentIterator items = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence ids = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      System.Xml.XPath.XPathNavigator attribute = default(System.Xml.XPath.XPathNavigator);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence entries = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      System.Xml.Xsl.Runtime.ElementContentIterator entryChildren = default(System.Xml.Xsl.Runtime.ElementContentIterator);
      System.Xml.XPath.XPathNavigator childAttribute = default(System.Xml.XPath.XPathNavigator);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence targets = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
      items.Create(context, runtime.GetAtomizedName(133), runtime.GetAtomizedName(1));
      while (items.MoveNext())
      {
        // ids is cleared for each child and holds zero or one attribute node, which is the child's
        // attribute at name index 10.
        ids = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(ids);
        attribute = SyncToNavigator(attribute, items.Current);
        if (attribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
        {
          ids.AddClone(attribute);
        }
        System.Xml.XPath.XPathNavigator item = items.Current;
        entries = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(entries);
        // Every lexical entry is scanned again for each child. The work grows with children times
        // entries times their matching sub-elements.
        System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> lexEntries = LexEntries(runtime);
        for (int i = 0; i < lexEntries.Count; i++)
        {
          System.Xml.XPath.XPathNavigator entry = lexEntries[i];
          entryChildren.Create(entry, runtime.GetAtomizedName(56), runtime.GetAtomizedName(1));
          while (entryChildren.MoveNext())
          {
            childAttribute = SyncToNavigator(childAttribute, entryChildren.Current);
            // Sub-elements without the attribute at index 10 cannot match and are passed over.
            if (!childAttribute.MoveToAttribute(runtime.GetAtomizedName(10), runtime.GetAtomizedName(1)))
            {
              continue;
            }
            bool matched = false;
            for (int j = 0; j < ids.Count; j++)
            {
              // Matching compares string values exactly, so ids that differ only in case or
              // whitespace do not match.
              if (string.Equals(childAttribute.Value, ids[j].Value))
              {
                matched = true;
                break;
              }
            }
            if (matched)
            {
              entries.AddClone(entry);
              // An entry is added once, at its first matching sub-element. The entries list keeps
              // the order LexEntries returns.
              break;
            }
          }
        }
        // Results from LookupMsa are appended as found, without removing duplicates or sorting.
        targets = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(targets);
        for (int i = 0; i < ids.Count; i++)
        {
          // LookupMsa is called with the current child and each id value.
          System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> found = LookupMsa(runtime, items.Current, ids[i].Value);
          for (int j = 0; j < found.Count; j++)
          {
            targets.AddClone(found[j]);
          }
        }
        // WriteEntryCategoryMsaTable is still called when the child has no id, with both sequences
        // empty.
        WriteEntryCategoryMsaTable(runtime, item, entries, targets);
      }
    }
}
