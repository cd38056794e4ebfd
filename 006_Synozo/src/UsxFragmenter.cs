/*
 * Turns a USX XML tree back into USFM text and records where each text node lands in that text.
 * FindFragments walks the document in document order from a start node. It writes each element's
 * opening marker from GetStartUsfm before the element's content and its closing marker from
 * GetEndUsfm after it. Each text node becomes a TextFragment holding the text, its character
 * offset in the growing USFM and a clone of its navigator. The walk stops at the first node
 * matching an optional XPath, or when it cannot climb above the root.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;

namespace Synozo
{
	public class UsxFragmenter
	{
		/// <summary>
		/// Compiled once and shared by both marker builders, which use it to find an element's
		/// parent when deciding whether a char marker is nested.
		/// </summary>
		private static XPathExpression parentNodeExpr = XPathExpression.Compile("..");

		/// <summary>
		/// Returns the fragments in document order and the full USFM through usfm. The walk is not
		/// limited to start's subtree: after the last descendant it goes on through the following
		/// siblings of start and of its ancestors. So stopXPath is what bounds it, and a null
		/// stopXPath runs to the end of the document.
		/// </summary>
		public static List<TextFragment> FindFragments(XPathNavigator start, String stopXPath, out String usfm)
		{
			StringBuilder stringBuilder = new StringBuilder();
			List<TextFragment> list = new List<TextFragment>();
			// Cloned so that moving through the tree leaves the caller's start navigator where it
			// was.
			XPathNavigator xPathNavigator = start.CreateNavigator();
			bool done = false;
			do
			{
				bool needsSpace;
				if (xPathNavigator.NodeType == XPathNodeType.Text)
				{
					// Non-breaking spaces become '~', the USFM tilde. The offset is read before
					// appending, so each fragment's text begins at that index of usfm; e.g. with
					// "\v 1 " already built, the fragment starts at 5.
					string text = xPathNavigator.Value.Replace('\u00a0', '~');
					TextFragment item = new TextFragment(text, stringBuilder.Length, xPathNavigator.CreateNavigator());
					list.Add(item);
					stringBuilder.Append(text);
				}
				else
				{
					string startUsfm = GetStartUsfm(xPathNavigator, out needsSpace);
					// Block markers get one separating space unless the output is empty or already
					// ends in a space; e.g. "word" followed by a para start gives "word \p ".
					if (needsSpace && stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
					{
						stringBuilder.Append(' ');
					}
					stringBuilder.Append(startUsfm);
				}
				// A leaf, including every text node, is closed at once. Otherwise the walk
				// descends, and the element's end marker is written later when the walk climbs
				// back out of it.
				if (!xPathNavigator.MoveToFirstChild())
				{
					string endUsfm = GetEndUsfm(xPathNavigator, out needsSpace);
					if (needsSpace && stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
					{
						stringBuilder.Append(' ');
					}
					stringBuilder.Append(endUsfm);
					// With no next sibling, the walk climbs one level and closes that ancestor,
					// repeating until a sibling exists; failing to move above the root ends the
					// walk.
					while (!xPathNavigator.MoveToNext())
					{
						if (!xPathNavigator.MoveToParent())
						{
							done = true;
							break;
						}
						endUsfm = GetEndUsfm(xPathNavigator, out needsSpace);
						if (needsSpace && stringBuilder.Length > 0 && stringBuilder[stringBuilder.Length - 1] != ' ')
						{
							stringBuilder.Append(' ');
						}
						stringBuilder.Append(endUsfm);
					}
				}
				// Tested on the node just moved to, before it is emitted, so the matching node and
				// everything after it are left out.
				if (stopXPath != null && xPathNavigator.Matches(stopXPath))
				{
					done = true;
				}
			}
			while (!done);
			usfm = stringBuilder.ToString();
			return list;
		}

		private static string GetStartUsfm(XPathNavigator nav, out bool prefixSpace)
		{
			prefixSpace = false;
			if (nav.NodeType != XPathNodeType.Element)
			{
				return "";
			}

			string localName = nav.LocalName;
			// Only these block elements ask for a leading space, and the flag is set whatever the
			// lookup below returns.
			if (localName != null && (localName == "chapter" || localName == "book" || localName == "para" || localName == "row" || localName == "sidebar"))
			{
				prefixSpace = true;
			}
			string elementName = nav.LocalName;
			if (elementName != null)
			{
				Dictionary<string, int> dictionary = new Dictionary<string, int>(16)
				{
					{
						"chapter",
						0
					},
					{
						"verse",
						1
					},
					{
						"book",
						2
					},
					{
						"row",
						3
					},
					{
						"para",
						4
					},
					{
						"char",
						5
					},
					{
						"note",
						6
					},
					{
						"unmatched",
						7
					},
					{
						"usx",
						8
					},
					{
						"annot",
						9
					},
					{
						"table",
						0xa
					},
					{
						"link",
						0xb
					},
					{
						"figure",
						0xc
					},
					{
						"cell",
						0xd
					},
					{
						"sidebar",
						0xe
					},
					{
						"optbreak",
						0xf
					}
				};
				// Names missing from the table produce no marker.
				if (dictionary.TryGetValue(elementName, out int value))
				{
					switch (value)
					{
						case 0:
						{
							string altNumber = nav.GetAttribute("altnumber", "");
							string pubNumber = nav.GetAttribute("pubnumber", "");
							string altText = ((altNumber == "") ? "" : $" \\ca {altNumber}\\ca*");
							string pubText = ((pubNumber == "") ? "" : $" \\cp {pubNumber}");
							string numbers = altText + pubText;
							// E.g. style "c", number "3", altnumber "2" gives "\c 3 \ca 2\ca* ".
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("number", "")}{numbers} ";
						}
						case 1:
						{
							string altNumber = nav.GetAttribute("altnumber", "");
							string pubNumber = nav.GetAttribute("pubnumber", "");
							string altText = ((altNumber == "") ? "" : $"\\va {altNumber}\\va*");
							string pubText = ((pubNumber == "") ? "" : $"\\vp {pubNumber}\\vp*");
							string numbers = altText + pubText;
							// Unlike chapter, the alternate and published numbers follow the
							// trailing space: number "5" with altnumber "4" gives "\v 5 \va
							// 4\va*".
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("number", "")} {numbers}";
						}
						case 2:
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("code", "")} ";
						case 3:
						case 4:
							return $"\\{nav.GetAttribute("style", "")} ";
						case 5:
						{
							XPathNavigator parent = nav.SelectSingleNode(parentNodeExpr);
							// A char directly inside another char gets the '+' nesting prefix,
							// e.g. "\+nd ".
							bool nested = parent?.LocalName == "char";
							return $"\\{(nested ? "+" : "")}{nav.GetAttribute("style", "")} ";
						}
						case 6:
						{
							string category = nav.GetAttribute("category", "");
							if (category != "")
							{
								return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("caller", "")} \\cat {category}\\cat*";
							}
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("caller", "")} ";
						}
						case 7:
							// Writes the raw marker text with no trailing space.
							return $"\\{nav.GetAttribute("marker", "")}";
						case 8:
						case 9:
						case 10:
							return "";
						case 11:
							// A link writes its whole marker here, with display and target
							// separated by '|', and writes nothing at its end.
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("display", "")}|{nav.GetAttribute("target", "")}\\{nav.GetAttribute("style", "")}*";
						case 12:
							// The figure's attributes are written here, and GetEndUsfm appends ref
							// and the closing marker after any content.
							return $"\\{nav.GetAttribute("style", "")} {nav.GetAttribute("desc", "")}|{nav.GetAttribute("file", "")}|{nav.GetAttribute("size", "")}|{nav.GetAttribute("loc", "")}|{nav.GetAttribute("copy", "")}|";
						case 13:
							return $"\\{nav.GetAttribute("style", "")} ";
						case 14:
						{
							string category = nav.GetAttribute("category", "");
							if (category != "")
							{
								return $"\\{nav.GetAttribute("style", "")} \\cat {category}\\cat*";
							}
							return $"\\{nav.GetAttribute("style", "")} ";
						}
						case 15:
							return "//";
					}
				}
			}
			return "";
		}

		private static string GetEndUsfm(XPathNavigator nav, out bool prefixSpace)
		{
			prefixSpace = false;
			if (nav.NodeType != XPathNodeType.Element)
			{
				return "";
			}

			string elementName = nav.LocalName;
			if (elementName != null)
			{
				Dictionary<string, int> dictionary = new Dictionary<string, int>(15)
				{
					{
						"usx",
						0
					},
					{
						"chapter",
						1
					},
					{
						"verse",
						2
					},
					{
						"book",
						3
					},
					{
						"para",
						4
					},
					{
						"unmatched",
						5
					},
					{
						"annot",
						6
					},
					{
						"link",
						7
					},
					{
						"table",
						8
					},
					{
						"row",
						9
					},
					{
						"cell",
						10
					},
					{
						"note",
						11
					},
					{
						"char",
						12
					},
					{
						"figure",
						13
					},
					{
						"sidebar",
						14
					}
				};
				if (dictionary.TryGetValue(elementName, out int value))
				{
					switch (value)
					{
						case 0:
						case 1:
						case 2:
						case 3:
						case 4:
						case 5:
						case 6:
						case 7:
						case 8:
						case 9:
						case 10:
							return "";
						case 11:
							// A note is closed only when its closed attribute is absent or "true";
							// closed="false" leaves the end marker out.
							if (nav.Matches("*[not(@closed) or @closed='true']"))
							{
								return $"\\{nav.GetAttribute("style", "")}*";
							}
							return "";
						case 12:
						{
							// The nesting test mirrors GetStartUsfm, so the '+' prefix on the
							// closing marker matches the opening one.
							XPathNavigator parent = nav.SelectSingleNode(parentNodeExpr);
							bool nested = parent?.LocalName == "char";
							if (nav.Matches("*[not(@closed) or @closed='true']"))
							{
								return $"\\{(nested ? "+" : "")}{nav.GetAttribute("style", "")}*";
							}
							return "";
						}
						case 13:
							return $"|{nav.GetAttribute("ref", "")}\\{nav.GetAttribute("style", "")}*";
						case 14:
							// The space is requested even when no end marker is written. The
							// closing marker is the style plus 'e'; e.g. style "esb" gives "\esbe
							// ".
							prefixSpace = true;
							if (nav.Matches("*[not(@closed) or @closed='true']"))
							{
								return $"\\{nav.GetAttribute("style", "")}e ";
							}
							return "";
					}
				}
			}
			return "";
		}
	}
}
