// Stand-in for Palaso.WritingSystems.StandardTags and its subtag classes (the Palaso library),
// which can't be had here. The language, script and region lists come from the platform's own
// culture tables; no registered variants are known.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Palaso.WritingSystems
{
	/// <summary>An ISO 639 language: its three-letter code and its English name.</summary>
	public class Iso639LanguageCode
	{
		public Iso639LanguageCode(string code, string name)
		{
			Code = code;
			Name = name;
		}

		public string Code { get; private set; }
		public string Name { get; private set; }
	}

	/// <summary>An ISO 15924 script: its four-letter code and its English label.</summary>
	public class Iso15924Script
	{
		public Iso15924Script(string label, string code)
		{
			Label = label;
			Code = code;
		}

		public string Label { get; private set; }
		public string Code { get; private set; }
	}

	/// <summary>A registered subtag (here: an ISO 3166 region) and its description.</summary>
	public class IanaSubtag
	{
		public IanaSubtag(string subtag, string description)
		{
			Subtag = subtag;
			Description = description;
		}

		public string Subtag { get; private set; }
		public string Description { get; private set; }
	}

	public static class StandardTags
	{
		/// <summary>A registered variant subtag.</summary>
		public class IanaVariantSubtag : IanaSubtag
		{
			public IanaVariantSubtag(string subtag, string description) : base(subtag, description)
			{
			}
		}

		private static List<Iso639LanguageCode> languages;
		private static List<Iso15924Script> scripts;
		private static List<IanaSubtag> regions;

		/// <summary>
		/// One entry per neutral culture of the platform: its three-letter code with its English
		/// name.
		/// </summary>
		public static IEnumerable<Iso639LanguageCode> ValidIso639LanguageCodes
		{
			get
			{
				if (languages == null)
				{
					languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
						.Where(c => !string.IsNullOrEmpty(c.Name) && c.Name.IndexOf('-') < 0 &&
							c.ThreeLetterISOLanguageName.Length == 3 && c.ThreeLetterISOLanguageName != "ivl")
						.Select(c => new Iso639LanguageCode(c.ThreeLetterISOLanguageName, c.EnglishName))
						.GroupBy(l => l.Code, StringComparer.OrdinalIgnoreCase)
						.Select(g => g.First())
						.ToList();
				}
				return languages;
			}
		}

		/// <summary>The scripts named in the platform's culture names (e.g. "Latn" in "sr-Latn").</summary>
		public static IEnumerable<Iso15924Script> ValidIso15924Scripts
		{
			get
			{
				if (scripts == null)
				{
					var known = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
					{
						{ "Latn", "Latin" }, { "Cyrl", "Cyrillic" }, { "Arab", "Arabic" }, { "Grek", "Greek" },
						{ "Hebr", "Hebrew" }, { "Deva", "Devanagari" }, { "Hans", "Han (Simplified variant)" },
						{ "Hant", "Han (Traditional variant)" }, { "Thai", "Thai" }, { "Ethi", "Ethiopic" },
						{ "Geor", "Georgian" }, { "Armn", "Armenian" }, { "Syrc", "Syriac" }, { "Khmr", "Khmer" },
						{ "Mong", "Mongolian" }, { "Tibt", "Tibetan" }, { "Beng", "Bengali" }, { "Taml", "Tamil" }
					};
					scripts = known.Select(kv => new Iso15924Script(kv.Value, kv.Key)).ToList();
				}
				return scripts;
			}
		}

		/// <summary>The countries the platform knows, by two-letter code and English name.</summary>
		public static IEnumerable<IanaSubtag> ValidIso3166Regions
		{
			get
			{
				if (regions == null)
				{
					var found = new Dictionary<string, IanaSubtag>(StringComparer.OrdinalIgnoreCase);
					foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
					{
						try
						{
							RegionInfo r = new RegionInfo(c.Name);
							if (r.TwoLetterISORegionName.Length == 2 && !found.ContainsKey(r.TwoLetterISORegionName))
								found.Add(r.TwoLetterISORegionName, new IanaSubtag(r.TwoLetterISORegionName, r.EnglishName));
						}
						catch (ArgumentException)
						{
							// a culture without a region
						}
					}
					regions = found.Values.ToList();
				}
				return regions;
			}
		}

		/// <summary>No registered variants are known to this stand-in.</summary>
		public static IEnumerable<IanaVariantSubtag> ValidRegisteredVariants
		{
			get { return new IanaVariantSubtag[0]; }
		}
	}
}
