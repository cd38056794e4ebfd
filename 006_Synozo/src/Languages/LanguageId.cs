using System;
using System.Linq;
using System.Text;
using Palaso.WritingSystems;

namespace Synozo.Languages
{
	/// <summary>
	/// A language identifier complying with ISO 639-3 and RFC 5646 "Tags for Identifying Languages".
	/// This class is a librarian for processing raw strings from the user or IdText files to create properly-formed tags.
	/// It renames unknown codes to "x-" and lowercases variants codes.
	/// </summary>
	/// <remarks>
	/// This class reduces duplicate code that would translate users' raw language subtags into LanguageId properties.
	/// Parts of the following structure are repeated in many places:
	/// <code>
	/// bool needUnknownLanguagePrefix = false;
	///	if (!string.IsNullOrEmpty(userLanguageCode))
	///	{
	///		Iso639LanguageCode code = StandardTags.ValidIso639LanguageCodes.FirstOrDefault(language =>
	///			EIsh(language.Code, code));
	///		if (code != null)
	///			Code = code.Code;
	///		else
	///		{
	///			Code = LanguageTag.GetCustomSubTag(false, userLanguageCode.Replace(" ", string.Empty).ToLowerInvariant(), 3);
	///			needUnknownLanguagePrefix = true;
	///		}
	///	}
	///	if (!string.IsNullOrEmpty(userScriptCode))
	///	{
	///		Iso15924Script code = StandardTags.ValidIso15924Scripts.FirstOrDefault(script =>
	///			EIsh(script.Label, userScriptCode) || EIsh(script.Code, userScriptCode));
	///		if (code != null)
	///			Script = code.Code;
	///		else
	///		{
	///			Script = LanguageTag.GetCustomSubTag(needUnknownLanguagePrefix, StringUtils.ConvertToTitleCase(userScriptCode.Replace(" ", string.Empty)), 4);
	///			needUnknownLanguagePrefix = true;
	///		}
	///	}
	///	if (!string.IsNullOrEmpty(userRegionCode))
	///	{
	///		IanaSubtag code = StandardTags.ValidIso3166Regions.FirstOrDefault(region =>
	///			EIsh(region.Description, userRegionCode) || EIsh(region.Subtag, userRegionCode));
	///		if (code != null)
	///			Region = code.Subtag;
	///		else
	///		{
	///			Region = LanguageTag.GetCustomSubTag(needUnknownLanguagePrefix, userRegionCode.Replace(" ", string.Empty).ToUpperInvariant(), 2);
	///			needUnknownLanguagePrefix = true;
	///		}
	///	}
	///	if (!string.IsNullOrEmpty(userVariantCode))
	///	{
	///		IanaVariantSubtag code = StandardTags.ValidRegisteredVariants.FirstOrDefault(variant =>
	///			EIsh(variant.Description, userVariantCode) || EIsh(variant.Subtag, userVariantCode));
	///		if (code != null)
	///			Variant = code.Subtag;
	///		else
	///			Variant = LanguageTag.GetCustomSubTag(needUnknownLanguagePrefix, userVariantCode.Replace(" ", string.Empty).ToLowerInvariant(), 8);
	///	}
	/// </code>
	/// </remarks>
	/// <seealso href="http://tools.ietf.org/html/rfc5646">RFC 5646</seealso>
	public sealed class LanguageId
	{
		/// <summary>Creates a new instance of the <see cref="LanguageId"/> class with specified ISO-defined parts.</summary>
		public LanguageId(
			string codeFromUser = "",
			string scriptFromUser = "",
			string regionFromUser = "",
			string variantFromUser = "")
		{
			// Only the first unrecognised part gets the "x-" prefix. Later unrecognised parts
			// follow it unprefixed, so Id reads as one private-use sequence, for example
			// "x-abc-ZZ".
			bool foundFirstCustomField = false;

			if (!string.IsNullOrEmpty(codeFromUser))
			{
				// The language is matched only on its code, not on its name, unlike script, region
				// and variant, which also match the label or description.
				Iso639LanguageCode language = StandardTags.ValidIso639LanguageCodes.FirstOrDefault(
					l => EIsh(l.Code, codeFromUser));
				if (language != null)
					Code = language.Code;
				else
				{
					// Spaces are removed, then the text is lowercased and cut to 3 characters
					// before the prefix, so "Ab cde" becomes "x-abc". Input of only spaces becomes
					// just "x-".
					Code = GetCustomSubTag(false, codeFromUser.Replace(" ", string.Empty).ToLowerInvariant(), 3);
					foundFirstCustomField = true;
				}
			}

			if (!string.IsNullOrEmpty(scriptFromUser))
			{
				Iso15924Script script = StandardTags.ValidIso15924Scripts.FirstOrDefault(
					s => EIsh(s.Label, scriptFromUser) || EIsh(s.Code, scriptFromUser));
				if (script != null)
					Script = script.Code;
				else
				{
					// Script is title-cased rather than upper- or lowercased, then cut to 4
					// characters.
					Script = GetCustomSubTag(foundFirstCustomField,
						Utilities.StringUtils.ConvertToTitleCase(scriptFromUser.Replace(" ", string.Empty)), 4);
					foundFirstCustomField = true;
				}
			}

			if (!string.IsNullOrEmpty(regionFromUser))
			{
				IanaSubtag region = StandardTags.ValidIso3166Regions.FirstOrDefault(r =>
					EIsh(r.Description, regionFromUser) || EIsh(r.Subtag, regionFromUser));
				if (region != null)
					Region = region.Subtag;
				else
				{
					// Region is uppercased and cut to 2 characters, for example "zzz" becomes
					// "ZZ", or "x-ZZ" when it is the first unrecognised part.
					Region = GetCustomSubTag(foundFirstCustomField, regionFromUser.Replace(" ", string.Empty).ToUpperInvariant(), 2);
					foundFirstCustomField = true;
				}
			}

			// An unrecognised variant is the last part, so it does not need to set
			// foundFirstCustomField.
			if (!string.IsNullOrEmpty(variantFromUser))
			{
				StandardTags.IanaVariantSubtag variant = StandardTags.ValidRegisteredVariants.FirstOrDefault(v =>
					EIsh(v.Description, variantFromUser) || EIsh(v.Subtag, variantFromUser));
				if (variant != null)
					Variant = variant.Subtag;
				else
					Variant = GetCustomSubTag(foundFirstCustomField, variantFromUser.Replace(" ", string.Empty).ToLowerInvariant(), 8);
			}
		}
			
		/// <summary>
		/// The (currently) four fields of an identifier separated by colons. This constructor creates a LanguageId
		/// from this identifier, rather than from its parts.
		/// </summary>
		public LanguageId(string languageIsoStr)
		{
			// This parses the form written by ToString. A part that itself holds a colon would
			// shift the later fields.
			if (languageIsoStr == null)
				// Leave language code info blank
				return;

			string[] splits = languageIsoStr.Split(':');
			// All four fields are needed, or every field stays empty. Fields after the fourth are
			// ignored.
			if (splits.Length < 4)
				// Leave language code info blank
				return;

			Code = splits[0];
			Script = splits[1];
			Region = splits[2];
			Variant = splits[3];
		}

		/// <summary>Language code: a three-letter lowercase code in the ISO 639 or the "x-" prefix.</summary>
		public readonly string Code = "";
		/// <summary>Script title (four uppercase letters) without prefix.</summary>
		public readonly string Script = "";
		/// <summary>Region/country/territory/area code two uppercase letters or the "x-" prefix.</summary>
		public readonly string Region = "";
		/// <summary>Variant designation: IANA-registered subtag or subtag prefixed with "x-".</summary>
		public readonly string Variant = "";

		/// <summary>Gets the identifier.</summary>
		/// <value>String with all four identifier fields separated by hyphens</value>
		public string Id
		{
			get
			{
				// The capacity is only a starting size, and the builder grows if the parts are
				// longer.
				var builder = new StringBuilder(7 + 8 + 2 + 6); // max lengths of each field + separator
				builder.Append(Code);
				// Empty parts are left out along with their hyphen, so "abc::US:" gives "abc-US".
				if (!string.IsNullOrEmpty(Script))
					builder.Append("-").Append(Script);
				if (!string.IsNullOrEmpty(Region))
					builder.Append("-").Append(Region);
				if (!string.IsNullOrEmpty(Variant))
					builder.Append("-").Append(Variant);

				return builder.ToString();
			}
		}

		/// <summary>
		/// Language code based on an Ethnologue Code. This constructor also handles the "x-" codes.
		/// </summary>
		public static LanguageId FromEthnologueCode(string ethnologueCode)
		{
			if (!string.IsNullOrEmpty(ethnologueCode))
			{
				// Empty entries are dropped, so "-abc" reads as "abc", and a string of only
				// hyphens gives no parts and ends in a blank id.
				string[] splits = ethnologueCode.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
				if (splits.Length >= 1)
				{
					// this prefix is not a valid ISO-639 code
					if (splits[0] != "x" || splits.Length == 1)
						return new LanguageId(splits[0], null, null, null);
				}

				// Only an "x" prefix reaches here. The subtag after it is looked up as a language
				// code, so "x-abc" keeps "abc" when registered, or becomes "x-abc" again as a
				// private-use code.
				if (splits.Length >= 2)
					return new LanguageId(splits[1], null, null, null);
			}

			// The cast selects the colon-form constructor, which leaves every field empty.
			return new LanguageId(null);
		}

		public override string ToString()
		{
			// Empty fields still get their colon, so the result always has four fields and the
			// string constructor can read it back.
			return Code + ":" + Script + ":" + Region + ":" + Variant;
		}

		/// <summary>
		/// Gets whether one string's case-insensitive representation is identical (ignoring cultural
		/// differences in sorting or casing) to the other string.
		/// </summary>
		internal static bool EIsh(string s1, string s2)
		{
			// The comparison is ordinal, so it gives the same result under any current culture.
			return string.Equals(s1, s2, StringComparison.OrdinalIgnoreCase);
		}

		private string GetCustomSubTag(bool foundFirstCustomField, string tagText, int maxLength)
		{
			// Use first maxLength characters in all cases. If validation fails we should still save the user's work.
			// Ref: Palaso ValidateString()
			string tag = tagText.Substring(0, Math.Min(tagText.Length, maxLength));
			// First subtag must be preceded with the x- prefix; others just without separaters
			if (!foundFirstCustomField)
				tag = "x-" + tag;
			// The prefix is added after truncation, so a first custom part can be up to maxLength
			// plus 2 characters long.
			return tag;
		}
	}

	/// <summary>
	/// Custom exception for signaling that a language ID was required in a situation where it was not present.
	/// </summary>
	public class MissingLanguageIdException : Exception
	{
		/// <summary>
		/// Instantiate a MissingLanguageIdException.
		/// </summary>
		public MissingLanguageIdException() : base() {}
	}
}
