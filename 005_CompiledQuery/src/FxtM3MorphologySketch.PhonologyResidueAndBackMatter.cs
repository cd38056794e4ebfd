/*
 * Writes a run of report sections as XML through the runtime's shared output writer: exception
 * features, allomorphy and natural classes; then phonological rules and the phonological feature
 * system; then back matter with language definitions, unclassified affixes and ad hoc constraints.
 * Each section is written only when a query returns nodes, except the allomorphy and
 * natural-classes sections, which always appear. Every method ends by calling a further method
 * with the same runtime, so the methods form a chain whose call order fixes the order of the
 * output. Element starts and ends must stay paired on the one writer. Document-wide searches
 * re-root the input navigator before walking down fixed element paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Xml.Xsl;
using System.Xml.Xsl.Runtime;
using System.Xml.XPath;

public static partial class FxtM3MorphologySketch
{
	/// <summary>
	/// Writes the exception-feature section, the allomorphy section and the natural-classes
	/// section, in that order, and then hands on to WritePhonologicalRulesAndFeatures. The calls
	/// chain from one method to the next, so the order of the calls sets the order of the sections
	/// in the document.
	/// </summary>
	private static void WriteExceptionFeaturesAllomorphyAndNaturalClasses(XmlQueryRuntime runtime, XPathNavigator input, XPathNavigator prmLangName)
	{
		XmlQueryOutput output = runtime.Output;
		// When ProdRestrict returns no nodes, none of this section is written, and the allomorphy
		// section follows at once.
		if (ProdRestrict(runtime).Count != 0)
		{
			output.WriteStartElementLocalName("section1");
			output.WriteStartAttributeUnchecked("id");
			output.WriteStringUnchecked("sProdRestrict");
			output.WriteEndAttributeUnchecked();
			output.WriteStartAttributeUnchecked("type");
			output.WriteStringUnchecked("tH1");
			output.WriteEndAttributeUnchecked();
			output.StartElementContentUnchecked();
			output.WriteStartElementUnchecked("secTitle");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("\n\t\t\t\t\t\tException ");
			// Raw output passes the two entity references through as written instead of treating
			// them as character data, so the curly quotation marks survive.
			output.WriteRawUnchecked("&ldquo;Features&rdquo;");
			output.WriteEndElementUnchecked("secTitle");
			output.WriteStartElementLocalName("p");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("This analysis of ");
			output.WriteStringUnchecked(prmLangName.Value);
			output.WriteStringUnchecked(" has the following ");
			// WriteExceptionFeatureTerm supplies the term that goes before the literal "s.", so the
			// two together produce the plural form of the term inside the sentence.
			WriteExceptionFeatureTerm(runtime, "s.");
			output.WriteStringUnchecked("   These are used to restrict the productivity of certain affixes so that they only co-occur with stems that are tagged with the same set of ");
			WriteExceptionFeatureTerm(runtime, "s.");
			output.WriteEndElement();
			// The paragraph is already closed and the section is still open, so anything gj writes
			// lands inside this section, after the paragraph.
			gj(runtime, prmLangName);
			output.WriteEndElement();
		}
		// The allomorphy section is always written, even when no affix allomorph qualifies. In
		// that case WriteAllomorphConditioning receives an empty sequence.
		output.WriteStartElementLocalName("section1");
		output.WriteStartAttributeUnchecked("id");
		output.WriteStringUnchecked("sAllomorphy");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("type");
		output.WriteStringUnchecked("tH1");
		output.WriteEndAttributeUnchecked();
		output.StartElementContentUnchecked();
		output.WriteStartElementUnchecked("secTitle");
		output.StartElementContentUnchecked();
		output.WriteStringUnchecked("Allomorphy");
		output.WriteEndElementUnchecked("secTitle");
		// Keeps, in the order MoAffixAllomorphs returns them, each allomorph that has a child of
		// atom 154 whose child of atom 70 has a child of atom 135 or, failing that, of atom 89.
		// Each allomorph is tested once, so none is added twice.
		XmlQueryNodeSequence affixAllomorphs = new XmlQueryNodeSequence();
		IList<XPathNavigator> allomorphs = MoAffixAllomorphs(runtime);
		int allomorphIndex = 0;
		while (allomorphIndex < allomorphs.Count)
		{
			XPathNavigator allomorph = allomorphs[allomorphIndex];
			// The flag stops every loop at the first hit. For example, an allomorph whose only
			// atom-70 grandchild holds just an atom-89 child fails the first scan, passes the
			// second and is added once.
			bool matched = false;
			ElementContentIterator outerIterator = new ElementContentIterator();
			outerIterator.Create(allomorph, runtime.GetAtomizedName(154), runtime.GetAtomizedName(1));
			while (!matched && outerIterator.MoveNext())
			{
				ElementContentIterator middleIterator = new ElementContentIterator();
				middleIterator.Create(outerIterator.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
				while (!matched && middleIterator.MoveNext())
				{
					ElementContentIterator innerIterator = new ElementContentIterator();
					innerIterator.Create(middleIterator.Current, runtime.GetAtomizedName(135), runtime.GetAtomizedName(1));
					matched = innerIterator.MoveNext();
				}
				// The second scan runs only for the current atom-154 child, and only when the
				// atom-135 scan found nothing under it.
				if (!matched)
				{
					ElementContentIterator secondMiddleIterator = new ElementContentIterator();
					secondMiddleIterator.Create(outerIterator.Current, runtime.GetAtomizedName(70), runtime.GetAtomizedName(1));
					while (!matched && secondMiddleIterator.MoveNext())
					{
						ElementContentIterator secondInnerIterator = new ElementContentIterator();
						secondInnerIterator.Create(secondMiddleIterator.Current, runtime.GetAtomizedName(89), runtime.GetAtomizedName(1));
						matched = secondInnerIterator.MoveNext();
					}
				}
			}
			if (matched)
			{
				// The iterators keep moving over the tree, so a clone is stored rather than the
				// live navigator.
				affixAllomorphs.AddClone(allomorph);
			}
			allomorphIndex++;
		}
		WriteAllomorphConditioning(runtime, affixAllomorphs, prmLangName);
		output.WriteEndElement();
		output.WriteStartElementLocalName("section1");
		output.WriteStartAttributeUnchecked("id");
		output.WriteStringUnchecked("sNaturalClasses");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("type");
		output.WriteStringUnchecked("tH1");
		output.WriteEndAttributeUnchecked();
		output.StartElementContentUnchecked();
		output.WriteStartElementUnchecked("secTitle");
		output.StartElementContentUnchecked();
		output.WriteStringUnchecked("Natural Classes");
		output.WriteEndElementUnchecked("secTitle");
		XmlQueryNodeSequence classNodes = new XmlQueryNodeSequence();
		// Moving to the root makes the search start at the top of the document, whatever node the
		// input navigator was on.
		XPathNavigator classRoot = SyncToNavigator(null, input);
		classRoot.MoveToRoot();
		ElementContentIterator classIterator1 = new ElementContentIterator();
		// Gathers every element on the path 0/40/155/76 from the root, in document order and
		// without any filtering.
		classIterator1.Create(classRoot, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
		while (classIterator1.MoveNext())
		{
			ElementContentIterator classIterator2 = new ElementContentIterator();
			classIterator2.Create(classIterator1.Current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
			while (classIterator2.MoveNext())
			{
				ElementContentIterator classIterator3 = new ElementContentIterator();
				classIterator3.Create(classIterator2.Current, runtime.GetAtomizedName(155), runtime.GetAtomizedName(1));
				while (classIterator3.MoveNext())
				{
					ElementContentIterator classIterator4 = new ElementContentIterator();
					classIterator4.Create(classIterator3.Current, runtime.GetAtomizedName(76), runtime.GetAtomizedName(1));
					while (classIterator4.MoveNext())
					{
						classNodes.AddClone(classIterator4.Current);
					}
				}
			}
		}
		// Gathers the atom-77 elements on the path 0/40/155/77 that have at least one atom-38
		// child whose value does not contain "Created automatically". A node with no atom-38
		// children is left out.
		XmlQueryNodeSequence filteredClassNodes = new XmlQueryNodeSequence();
		XPathNavigator filteredRoot = SyncToNavigator(null, input);
		filteredRoot.MoveToRoot();
		ElementContentIterator filteredIterator1 = new ElementContentIterator();
		filteredIterator1.Create(filteredRoot, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
		while (filteredIterator1.MoveNext())
		{
			ElementContentIterator filteredIterator2 = new ElementContentIterator();
			filteredIterator2.Create(filteredIterator1.Current, runtime.GetAtomizedName(40), runtime.GetAtomizedName(1));
			while (filteredIterator2.MoveNext())
			{
				ElementContentIterator filteredIterator3 = new ElementContentIterator();
				filteredIterator3.Create(filteredIterator2.Current, runtime.GetAtomizedName(155), runtime.GetAtomizedName(1));
				while (filteredIterator3.MoveNext())
				{
					ElementContentIterator filteredIterator4 = new ElementContentIterator();
					filteredIterator4.Create(filteredIterator3.Current, runtime.GetAtomizedName(77), runtime.GetAtomizedName(1));
					while (filteredIterator4.MoveNext())
					{
						ElementContentIterator filteredIterator5 = new ElementContentIterator();
						filteredIterator5.Create(filteredIterator4.Current, runtime.GetAtomizedName(38), runtime.GetAtomizedName(1));
						while (filteredIterator5.MoveNext())
						{
							if (!XsltFunctions.Contains(filteredIterator5.Current.Value, "Created automatically"))
							{
								// The break stops the scan after the first qualifying child. For
								// example, a node with two atom-38 children that both lack the
								// phrase is added once, not twice.
								filteredClassNodes.AddClone(filteredIterator4.Current);
								break;
							}
						}
					}
				}
			}
		}
		// The counts are passed as doubles because WriteNaturalClassTable works with XPath numbers.
		// For example, 3 atom-76 nodes and 2 kept atom-77 nodes produce a total of 5, a filtered
		// count of 2 and a class count of 3.
		double classCount = XsltConvert.ToDouble(classNodes.Count);
		double filteredClassCount = XsltConvert.ToDouble(filteredClassNodes.Count);
		WriteNaturalClassTable(
			runtime,
			(classCount + filteredClassCount),
			filteredClassCount,
			classCount,
			filteredClassNodes,
			classNodes,
			prmLangName
		);
		// Closes the natural-classes section before the chain moves on, so the next sections are
		// siblings of it rather than nested inside it.
		output.WriteEndElement();
		WritePhonologicalRulesAndFeatures(runtime, input, prmLangName);
	}

	/// <summary>
	/// Writes the phonological-rules section when PhonologicalRules returns nodes and the
	/// feature-system section when PhonologicalFeatureSystem does, then always calls fk.
	/// </summary>
	private static void WritePhonologicalRulesAndFeatures(XmlQueryRuntime runtime, XPathNavigator input, XPathNavigator prmLangName)
	{
		XmlQueryOutput output = runtime.Output;
		if (PhonologicalRules(runtime).Count != 0)
		{
			output.WriteStartElementLocalName("section1");
			output.WriteStartAttributeUnchecked("id");
			output.WriteStringUnchecked("sPhonologicalRules");
			output.WriteEndAttributeUnchecked();
			output.WriteStartAttributeUnchecked("type");
			output.WriteStringUnchecked("tH1");
			output.WriteEndAttributeUnchecked();
			output.StartElementContentUnchecked();
			output.WriteStartElementUnchecked("secTitle");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("Phonological Rules");
			output.WriteEndElementUnchecked("secTitle");
			output.WriteStartElementUnchecked("p");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("This analysis of ");
			output.WriteStringUnchecked(prmLangName.Value);
			output.WriteStringUnchecked(" has the following phonological rule");
			// The plural and the ordering sentence appear only for more than one rule. With one
			// rule the text ends "phonological rule."; with three it reads "phonological rules.
			// They are applied in the order given."
			if (PhonologicalRules(runtime).Count > 1)
			{
				output.WriteStringUnchecked("s");
			}
			output.WriteStringUnchecked(".");
			if (PhonologicalRules(runtime).Count > 1)
			{
				output.WriteStringUnchecked("  They are applied in the order given.");
			}
			output.WriteEndElementUnchecked("p");
			// Called while the section is still open, so the per-rule output falls inside it,
			// after the introductory paragraph.
			WritePhonologicalRuleSections(runtime, prmLangName);
			output.WriteEndElement();
		}
		if (PhonologicalFeatureSystem(runtime).Count != 0)
		{
			// The same feature-system node list is queried once for the test and again for the
			// argument.
			WriteFeatureSystemSection(runtime, "phonological", "Ph", PhonologicalFeatureSystem(runtime), prmLangName, "N");
		}
		// fk is reached whether or not either section above was written.
		fk(runtime, input, prmLangName);
	}

	/// <summary>
	/// Writes a backMatter element holding two appendices, each given a text fragment built from
	/// the language name. It then writes a sibling languages element with vernacular, gloss and IPA
	/// entries, and finally calls bs.
	/// </summary>
	private static void WriteBackMatter(XmlQueryRuntime runtime, XPathNavigator input, XPathNavigator prmLangName)
	{
		XmlQueryOutput output = runtime.Output;
		output.WriteStartElementLocalName("backMatter");
		WriteMorphsByTypeAppendix(runtime, runtime.TextRtfConstruction(prmLangName.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
		WriteMorphsByCategoryAppendix(runtime, runtime.TextRtfConstruction(prmLangName.Value, "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl"));
		output.WriteEndElement();
		output.WriteStartElementLocalName("languages");
		output.StartElementContentUnchecked();
		output.WriteStartElementUnchecked("language");
		output.WriteStartAttributeUnchecked("id");
		output.WriteStringUnchecked("lVern");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("name");
		output.WriteStringUnchecked("vernacular");
		output.WriteEndAttributeUnchecked();
		// rtl="yes" is written only when some returned node has a string value exactly equal to
		// "1". For example, values "0" and "1" give the attribute, "true" alone does not, and an
		// empty list leaves it out.
		IList<XPathNavigator> vernacularRightToLeft = bVernRightToLeft(runtime);
		bool vernacularIsRightToLeft = false;
		int vernacularIndex = 0;
		while (vernacularIndex < vernacularRightToLeft.Count)
		{
			if (string.Equals(vernacularRightToLeft[vernacularIndex].Value, "1"))
			{
				vernacularIsRightToLeft = true;
				break;
			}
			vernacularIndex++;
		}
		if (vernacularIsRightToLeft)
		{
			output.WriteStartAttributeUnchecked("rtl");
			output.WriteStringUnchecked("yes");
			output.WriteEndAttributeUnchecked();
		}
		// The font-size attribute is left out when the parameter converts to false under XPath
		// rules, as an empty string does. Otherwise its string form becomes the value.
		if (XsltConvert.ToBoolean(prmVernacularFontSize(runtime)))
		{
			output.WriteStartAttributeUnchecked("font-size");
			output.WriteStringUnchecked(XsltConvert.ToString(prmVernacularFontSize(runtime)));
			output.WriteEndAttributeUnchecked();
		}
		// The attribute is opened before the search because the search writes nothing to the
		// output. The value is then filled in once the font has been found.
		output.WriteStartAttributeUnchecked("font-family");
		// Starts as the empty string, so when no atom-156 node exists on the 0/2/3/4 path the
		// attribute is still written, with an empty value.
		string vernacularFont = "";
		bool vernacularFontFound = false;
		XPathNavigator vernacularRoot = SyncToNavigator(null, input);
		vernacularRoot.MoveToRoot();
		ElementContentIterator vernacularIterator1 = new ElementContentIterator();
		vernacularIterator1.Create(vernacularRoot, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
		while (!vernacularFontFound && vernacularIterator1.MoveNext())
		{
			ElementContentIterator vernacularIterator2 = new ElementContentIterator();
			vernacularIterator2.Create(vernacularIterator1.Current, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
			while (!vernacularFontFound && vernacularIterator2.MoveNext())
			{
				ElementContentIterator vernacularIterator3 = new ElementContentIterator();
				vernacularIterator3.Create(vernacularIterator2.Current, runtime.GetAtomizedName(3), runtime.GetAtomizedName(1));
				while (!vernacularFontFound && vernacularIterator3.MoveNext())
				{
					ElementContentIterator vernacularIterator4 = new ElementContentIterator();
					vernacularIterator4.Create(vernacularIterator3.Current, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
					while (!vernacularFontFound && vernacularIterator4.MoveNext())
					{
						ElementContentIterator vernacularIterator5 = new ElementContentIterator();
						vernacularIterator5.Create(vernacularIterator4.Current, runtime.GetAtomizedName(156), runtime.GetAtomizedName(1));
						// Only the first atom-156 child of each atom-4 node is looked at, and the
						// first one found anywhere ends every loop through the flag.
						if (vernacularIterator5.MoveNext())
						{
							vernacularFont = vernacularIterator5.Current.Value;
							vernacularFontFound = true;
						}
					}
				}
			}
		}
		output.WriteStringUnchecked(vernacularFont);
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("font-weight");
		output.WriteStringUnchecked("bold");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("color");
		output.WriteStringUnchecked("blue");
		output.WriteEndAttributeUnchecked();
		// Content is started and the element closed at once, so the language entry carries
		// attributes and no children.
		output.StartElementContentUnchecked();
		output.WriteEndElementUnchecked("language");
		output.WriteStartElementUnchecked("language");
		output.WriteStartAttributeUnchecked("id");
		output.WriteStringUnchecked("lGloss");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("name");
		output.WriteStringUnchecked("gloss");
		output.WriteEndAttributeUnchecked();
		// The gloss entry repeats the vernacular steps with the same "1" test and the same
		// fallback to an empty font. Its path goes through atom 6 instead of atom 3, and it has no
		// weight or colour attributes.
		IList<XPathNavigator> glossRightToLeft = bGlossRightToLeft(runtime);
		bool glossIsRightToLeft = false;
		int glossIndex = 0;
		while (glossIndex < glossRightToLeft.Count)
		{
			if (string.Equals(glossRightToLeft[glossIndex].Value, "1"))
			{
				glossIsRightToLeft = true;
				break;
			}
			glossIndex++;
		}
		if (glossIsRightToLeft)
		{
			output.WriteStartAttributeUnchecked("rtl");
			output.WriteStringUnchecked("yes");
			output.WriteEndAttributeUnchecked();
		}
		if (XsltConvert.ToBoolean(prmGlossFontSize(runtime)))
		{
			output.WriteStartAttributeUnchecked("font-size");
			output.WriteStringUnchecked(XsltConvert.ToString(prmGlossFontSize(runtime)));
			output.WriteEndAttributeUnchecked();
		}
		output.WriteStartAttributeUnchecked("font-family");
		string glossFont = "";
		bool glossFontFound = false;
		XPathNavigator glossRoot = SyncToNavigator(null, input);
		glossRoot.MoveToRoot();
		ElementContentIterator glossIterator1 = new ElementContentIterator();
		glossIterator1.Create(glossRoot, runtime.GetAtomizedName(0), runtime.GetAtomizedName(1));
		while (!glossFontFound && glossIterator1.MoveNext())
		{
			ElementContentIterator glossIterator2 = new ElementContentIterator();
			glossIterator2.Create(glossIterator1.Current, runtime.GetAtomizedName(2), runtime.GetAtomizedName(1));
			while (!glossFontFound && glossIterator2.MoveNext())
			{
				ElementContentIterator glossIterator3 = new ElementContentIterator();
				glossIterator3.Create(glossIterator2.Current, runtime.GetAtomizedName(6), runtime.GetAtomizedName(1));
				while (!glossFontFound && glossIterator3.MoveNext())
				{
					ElementContentIterator glossIterator4 = new ElementContentIterator();
					glossIterator4.Create(glossIterator3.Current, runtime.GetAtomizedName(4), runtime.GetAtomizedName(1));
					while (!glossFontFound && glossIterator4.MoveNext())
					{
						ElementContentIterator glossIterator5 = new ElementContentIterator();
						glossIterator5.Create(glossIterator4.Current, runtime.GetAtomizedName(156), runtime.GetAtomizedName(1));
						if (glossIterator5.MoveNext())
						{
							glossFont = glossIterator5.Current.Value;
							glossFontFound = true;
						}
					}
				}
			}
		}
		output.WriteStringUnchecked(glossFont);
		output.WriteEndAttributeUnchecked();
		output.StartElementContentUnchecked();
		output.WriteEndElementUnchecked("language");
		// The third entry has fixed attributes only, with no direction or size lookup.
		output.WriteStartElementUnchecked("language");
		output.WriteStartAttributeUnchecked("id");
		output.WriteStringUnchecked("lIPA");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("name");
		output.WriteStringUnchecked("IPA");
		output.WriteEndAttributeUnchecked();
		output.WriteStartAttributeUnchecked("font-family");
		output.WriteStringUnchecked("Charis SOLTATRO");
		output.WriteEndAttributeUnchecked();
		output.StartElementContentUnchecked();
		output.WriteEndElementUnchecked("language");
		// Closes the languages element before bs is called, so whatever bs writes follows it.
		output.WriteEndElement();
		bs(runtime);
	}

	/// <summary>
	/// Writes a second-level section for the nodes from UnmarkedAffixes, with one table of the
	/// affixes in sorted order, then always calls fo.
	/// </summary>
	private static void WriteUnclassifiedAffixesSection(XmlQueryRuntime runtime, XPathNavigator input, XPathNavigator prmLangName)
	{
		XmlQueryOutput output = runtime.Output;
		if (UnmarkedAffixes(runtime).Count != 0)
		{
			output.WriteStartElementLocalName("section2");
			output.WriteStartAttributeUnchecked("id");
			output.WriteStringUnchecked("sResidueUnmarkedAffixes");
			output.WriteEndAttributeUnchecked();
			output.WriteStartAttributeUnchecked("type");
			output.WriteStringUnchecked("tH2");
			output.WriteEndAttributeUnchecked();
			output.StartElementContentUnchecked();
			output.WriteStartElementUnchecked("secTitle");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("Unclassified Affixes");
			output.WriteEndElementUnchecked("secTitle");
			output.WriteStartElementUnchecked("p");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("This analysis of ");
			output.WriteStringUnchecked(prmLangName.Value);
			output.WriteStringUnchecked(" has the following unclassified affix");
			// This branch runs only when the count is non-zero, so one affix keeps the singular
			// and two or more get "es".
			if (UnmarkedAffixes(runtime).Count != 1)
			{
				output.WriteStringUnchecked("es");
			}
			output.WriteStringUnchecked(".  (Unclassified affixes are those which have not yet been classified as being either inflectional or derivational.)  Any categories which the affix can attach to are shown.  If none are shown, then the affix can attach to any category.\n\t\t\t\t\t\t\t");
			output.WriteEndElementUnchecked("p");
			output.WriteStartElementLocalName("table");
			output.WriteStartAttributeUnchecked("type");
			output.WriteStringUnchecked("tLeftOffset");
			output.WriteEndAttributeUnchecked();
			// Each affix gets two string sort keys under collation 0: the value of its first
			// atom-113 child, then that of its first atom-60 child. A missing child gives the
			// empty string. Ties on the first key are broken by the second.
			XmlQueryNodeSequence sortedAffixes = new XmlQueryNodeSequence();
			XmlSortKeyAccumulator sortKeys = new XmlSortKeyAccumulator();
			sortKeys.Create();
			IList<XPathNavigator> unmarkedAffixes = UnmarkedAffixes(runtime);
			int affixIndex = 0;
			while (affixIndex < unmarkedAffixes.Count)
			{
				XPathNavigator affix = unmarkedAffixes[affixIndex];
				sortedAffixes.AddClone(affix);
				XmlCollation primaryCollation = runtime.GetCollation(0);
				ElementContentIterator primaryKey = new ElementContentIterator();
				primaryKey.Create(affix, runtime.GetAtomizedName(113), runtime.GetAtomizedName(1));
				sortKeys.AddStringSortKey(primaryCollation, !primaryKey.MoveNext() ? "" : primaryKey.Current.Value);
				XmlCollation secondaryCollation = runtime.GetCollation(0);
				ElementContentIterator secondaryKey = new ElementContentIterator();
				secondaryKey.Create(affix, runtime.GetAtomizedName(60), runtime.GetAtomizedName(1));
				sortKeys.AddStringSortKey(secondaryCollation, !secondaryKey.MoveNext() ? "" : secondaryKey.Current.Value);
				// Must follow the two keys for an item, so that each key set lines up with the
				// clone added in the same pass.
				sortKeys.FinishSortKeys();
				affixIndex++;
			}
			// Reorders the clones by their keys. Sorting happens before any output, so fw sees the
			// affixes in the sorted order.
			sortedAffixes.SortByKeys(sortKeys.Keys);
			int sortedIndex = 0;
			while (sortedIndex < sortedAffixes.Count)
			{
				XPathNavigator sortedAffix = sortedAffixes[sortedIndex];
				// Called once per affix while the table is open, so its output becomes the table's
				// content.
				fw(runtime, sortedAffix, prmLangName);
				sortedIndex++;
			}
			output.WriteEndElement();
			output.WriteEndElement();
		}
		fo(runtime, input, prmLangName);
	}

	/// <summary>
	/// Writes the section when any of the three prohibition lists is non-empty: a paragraph, a list
	/// of links to sub-parts, then fu's output, then always calls fq.
	/// </summary>
	private static void WriteAdHocConstraintsSection(XmlQueryRuntime runtime, XPathNavigator input, XPathNavigator prmLangName)
	{
		XmlQueryOutput output = runtime.Output;
		if (MoMorphAdhocProhibs(runtime).Count != 0 || MoAlloAdhocProhibs(runtime).Count != 0 || MoAdhocProhibGrs(runtime).Count != 0)
		{
			output.WriteStartElementLocalName("section2");
			output.WriteStartAttributeUnchecked("id");
			output.WriteStringUnchecked("sResidueAdHocs");
			output.WriteEndAttributeUnchecked();
			output.WriteStartAttributeUnchecked("type");
			output.WriteStringUnchecked("tH2");
			output.WriteEndAttributeUnchecked();
			output.StartElementContentUnchecked();
			output.WriteStartElementUnchecked("secTitle");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("Ad hoc constraints");
			output.WriteEndElementUnchecked("secTitle");
			output.WriteStartElementUnchecked("p");
			output.StartElementContentUnchecked();
			output.WriteStringUnchecked("The following sets of morphemes or allomorphs never co-occur in the same wordform, but the morphological description given above does not yet offer an explanation.  They are listed as follows:");
			output.WriteEndElementUnchecked("p");
			// The three titles are built once. They serve as the link text here and are passed to
			// fu, so the list and fu share the same wording.
			XPathNavigator groupedTitle = runtime.TextRtfConstruction("Grouped ad hoc sequences", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
			XPathNavigator morphemeTitle = runtime.TextRtfConstruction("Morpheme ad hoc sequences", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
			XPathNavigator allomorphTitle = runtime.TextRtfConstruction("Allomorph ad hoc sequences", "file:///d:/a/FieldWorks/FieldWorks/Src/Transforms/Application/FxtM3MorphologySketch.xsl");
			output.WriteStartElementLocalName("ul");
			// The grouped entry depends only on MoAdhocProhibGrs being non-empty.
			if (MoAdhocProhibGrs(runtime).Count != 0)
			{
				output.StartElementContentUnchecked();
				output.WriteStartElementUnchecked("li");
				output.StartElementContentUnchecked();
				output.WriteStartElementUnchecked("genericRef");
				output.WriteStartAttributeUnchecked("gref");
				output.WriteStringUnchecked("sResidueGroup");
				output.WriteEndAttributeUnchecked();
				output.StartElementContentUnchecked();
				output.WriteStringUnchecked(groupedTitle.Value);
				output.WriteEndElementUnchecked("genericRef");
				output.WriteEndElementUnchecked("li");
			}
			IList<XPathNavigator> morphProhibitions = MoMorphAdhocProhibs(runtime);
			bool hasUngroupedMorphProhibition = false;
			int morphIndex = 0;
			while (morphIndex < morphProhibitions.Count)
			{
				// A morph prohibition counts as ungrouped when it has no ancestor passing name
				// filter 9; the false argument leaves the node itself out of the ancestors. The
				// loop stops at the first ungrouped one.
				AncestorDocOrderIterator morphAncestors = new AncestorDocOrderIterator();
				morphAncestors.Create(morphProhibitions[morphIndex], runtime.GetNameFilter(9), false);
				if (!morphAncestors.MoveNext())
				{
					hasUngroupedMorphProhibition = true;
					break;
				}
				morphIndex++;
			}
			// If every morph prohibition has such an ancestor, this entry is left out even though
			// the list is not empty.
			if (hasUngroupedMorphProhibition)
			{
				output.WriteStartElementLocalName("li");
				output.StartElementContentUnchecked();
				output.WriteStartElementUnchecked("genericRef");
				output.WriteStartAttributeUnchecked("gref");
				output.WriteStringUnchecked("sResidueMorphemes");
				output.WriteEndAttributeUnchecked();
				output.StartElementContentUnchecked();
				output.WriteStringUnchecked(morphemeTitle.Value);
				output.WriteEndElementUnchecked("genericRef");
				output.WriteEndElement();
			}
			// The allomorph entry follows the same ancestor test as the morph entry, using the
			// allomorph prohibitions.
			IList<XPathNavigator> alloProhibitions = MoAlloAdhocProhibs(runtime);
			bool hasUngroupedAlloProhibition = false;
			int alloIndex = 0;
			while (alloIndex < alloProhibitions.Count)
			{
				AncestorDocOrderIterator alloAncestors = new AncestorDocOrderIterator();
				alloAncestors.Create(alloProhibitions[alloIndex], runtime.GetNameFilter(9), false);
				if (!alloAncestors.MoveNext())
				{
					hasUngroupedAlloProhibition = true;
					break;
				}
				alloIndex++;
			}
			if (hasUngroupedAlloProhibition)
			{
				output.WriteStartElementLocalName("li");
				output.StartElementContentUnchecked();
				output.WriteStartElementUnchecked("genericRef");
				output.WriteStartAttributeUnchecked("gref");
				output.WriteStringUnchecked("sResidueAllomorphs");
				output.WriteEndAttributeUnchecked();
				output.StartElementContentUnchecked();
				output.WriteStringUnchecked(allomorphTitle.Value);
				output.WriteEndElementUnchecked("genericRef");
				output.WriteEndElement();
			}
			output.WriteEndElement();
			// Called after the list is closed and before the section is, so fu's output follows
			// the list inside the section.
			fu(runtime, allomorphTitle, morphemeTitle, groupedTitle, prmLangName);
			output.WriteEndElement();
		}
		fq(runtime, input, prmLangName);
	}
}
