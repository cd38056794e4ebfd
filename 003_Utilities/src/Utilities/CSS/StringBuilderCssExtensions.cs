using System;
using System.Globalization;
using System.Text;

namespace Utilities.CSS
{
	/// <summary>
	/// Writes CSS declarations for a project's font into a style sheet being built.
	/// </summary>
	public static class StringBuilderCssExtensions
	{
		/// <summary>
		/// An @font-face rule for each file of the font that FontFileFinder finds, so an editor
		/// engine that does not see installed fonts can load it.
		/// </summary>
		public static void AppendCssFontFace(this StringBuilder sb, string fontName)
		{
			foreach (string file in FontFileFinder.Default.GetFilesForFont(fontName))
			{
				sb.AppendLine("@font-face {");
				sb.AppendFormat("font-family: \"{0}\";", fontName).AppendLine();
				sb.AppendFormat("src: url(\"{0}\");", new Uri(file).AbsoluteUri).AppendLine();
				sb.AppendLine("}");
			}
		}

		/// <summary>
		/// The font family, size (in points) and, where given, the OpenType feature settings
		/// (already in CSS form, e.g. "smcp" 1). The language is not a CSS matter: it goes in the
		/// document's lang attribute, so it adds nothing here.
		/// </summary>
		public static void AppendCssFontDetails(this StringBuilder sb, string fontName, int fontSize,
			string fontFeatureSettings, string lang)
		{
			sb.AppendFormat("font-family: \"{0}\";", fontName).AppendLine();
			sb.AppendFormat(CultureInfo.InvariantCulture, "font-size: {0}pt;", fontSize).AppendLine();
			if (!string.IsNullOrEmpty(fontFeatureSettings))
			{
				sb.AppendFormat("-moz-font-feature-settings: {0};", fontFeatureSettings).AppendLine();
				sb.AppendFormat("font-feature-settings: {0};", fontFeatureSettings).AppendLine();
			}
		}
	}
}
