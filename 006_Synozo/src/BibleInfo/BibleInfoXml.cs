/*
 * Loads a project's word-analysis XML and answers which analysis applies to a word at a given
 * position. One instance per project comes from the persisted-file cache, and its constructor
 * reads the file right away. A missing file leaves an empty list. On the first lookup, a
 * dictionary keyed by word text is built from the deserialized words. After that, lookups try the
 * exact text, then its lowercase form. The matching analysis is chosen by its reference list,
 * which holds WordRef values compared by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Utilities;
using System.Xml.Serialization;

namespace Synozo.BibleInfo
{
	public class BibleInfoWordAnalyses : PersistedProjectFile
	{
		public const string fileName = "WordAnalyses.xml";
		private BibleInfoWordAnalysesList biList;

		private BibleInfoWordAnalyses(string scrTextName, string relPath)
			: base(scrTextName, relPath)
		{
			Reload();
		}

		public static BibleInfoWordAnalyses Get(ScrText scrText)
		{
			// The cache key is the project directory joined with fileName, so repeated calls for
			// one project share an instance.
			return FromCache<BibleInfoWordAnalyses>(scrText.Name, fileName, file => new BibleInfoWordAnalyses(scrText.Name, fileName));
		}

		public Analysis GetAnalysis(string word, WordRef wref)
		{
			return biList.GetAnalysis(word, wref);
		}

		protected override void ReadFromDisk()
		{
			// If ReadXmlFile returns null, for example because the file is missing or unreadable,
			// an empty list is used so that GetAnalysis can still run.
			biList = ReadXmlFile<BibleInfoWordAnalysesList>(fileFullPath) ?? new BibleInfoWordAnalysesList();
		}

		protected override void WriteToDisk()
		{
			Memento.SetXml(biList, fileFullPath);
		}
	}

	/// <summary>
	/// This file contains the static data describing
	/// different analyses of words, including lemmas 
	/// and possible morphologies.
	/// </summary>
	[XmlRoot("WordAnalyses")]
	public class BibleInfoWordAnalysesList
	{
		[XmlElement("Word")]
		public List<Word> Words;
		public string Copyright { get; set; }

		/// <summary>
		/// This is built lazily on the first GetAnalysis call. If two words share the same text,
		/// the later one replaces the earlier.
		/// </summary>
		Dictionary<string, Word> wordDictionary;

		public Analysis GetAnalysis(string word, WordRef wref)
		{
			if (wordDictionary == null)
			{
				wordDictionary = new Dictionary<string, Word>();
				foreach (var w in Words ?? new List<Word>())
				{
					wordDictionary[w.WordText] = w;
				}
			}
			Word wordEntry = null;
			wordDictionary.TryGetValue(word, out wordEntry);
			if (wordEntry == null)
			{
				// The lowercase retry happens only after an exact miss, so the exact text is
				// preferred.
				word = word.ToLowerInvariant();
				wordDictionary.TryGetValue(word, out wordEntry);
			}
			if (wordEntry == null || wordEntry.Analyses.Count == 0)
				return null;
			// The search starts at index 1. Analysis 0 is returned as the fallback, whether or not
			// its own references list the position. A word with no analyses returns null.
			for (int i = 1; i < wordEntry.Analyses.Count; i++)
				if (wordEntry.Analyses[i].References.Contains(wref))
					return wordEntry.Analyses[i];
			return wordEntry.Analyses[0];
		}
	}

	public class Word
	{
		public string WordText;
		public List<Analysis> Analyses;

		public override string ToString()
		{
			return "Word(" + WordText + ")";
		}
	}

	public class Analysis
	{
		public List<Lemma> Lemmas;
		public List<WordRef> References;

		public override string ToString()
		{
			return string.Join(" ", (from lemma in Lemmas select lemma.ToString()).ToArray());
		}
	}

	public class Lemma
	{
		[XmlAttribute("text")]
		public string LemmaText;
		[XmlAttribute("tag")]
		public string Tag;
		public override string ToString()
		{
			return "Lemma(" + LemmaText + "," + Tag + ")";
		}
	}

	[XmlRoot("WordRef")]
	public class WordRef
	{
		public WordRef(VerseRef vref, int wordNum)
		{
			// This builds "book.chapter.verse.word". Example: book B, chapter 5, verse 3, word 2
			// gives "B.5.3.2".
			Id = vref.Book + "." + vref.Chapter + "." + vref.Verse + "." + wordNum;
		}
		[XmlText]
		public string Id;
		public WordRef(string id)
		{
			Id = id;
		}

		public WordRef()
		{
		}

		public override string ToString()
		{
			return "WordRef(" + Id + ")";
		}

		/// <summary>
		/// Equality compares only Id. List.Contains in GetAnalysis relies on this.
		/// </summary>
		public override bool Equals(object obj)
		{
			var wr = obj as WordRef;
			if (wr == null)
				return false;
			return Id == wr.Id;
		}
	}
}
