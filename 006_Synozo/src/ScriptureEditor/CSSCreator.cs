using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Turns a stylesheet's markers into CSS: one class "usfm_marker" per marker, with the
	/// marker's font, size, margins, alignment and character formatting, sized at a zoom.
	/// </summary>
	public static class CSSCreator
	{
		/// <summary>The size the stylesheet's font sizes are written for.</summary>
		private const double stylesheetBaseFontSize = 12;

		public static string CreateCSS(ScrStylesheet scrStylesheet, string defaultFont, string defaultFontFeature,
			string defaultHtmlLang, int defaultFontSize, bool rightToLeft, double zoom, bool vertical)
		{
			StringBuilder css = new StringBuilder();
			double scale = zoom * (defaultFontSize > 0 ? defaultFontSize : stylesheetBaseFontSize) / stylesheetBaseFontSize;

			css.Append("body { font-family: \"" + defaultFont + "\"; ");
			css.Append("font-size: " + Pt((defaultFontSize > 0 ? defaultFontSize : stylesheetBaseFontSize) * zoom) + "; ");
			css.Append("direction: " + (rightToLeft ? "rtl" : "ltr") + "; ");
			if (vertical)
				css.Append("writing-mode: vertical-rl; ");
			if (!string.IsNullOrEmpty(defaultFontFeature))
				css.Append("font-feature-settings: " + FontFeatures(defaultFontFeature) + "; ");
			css.AppendLine("}");

			foreach (ScrTag tag in scrStylesheet.Tags)
			{
				// end-marker tags ("nd*") share their start marker's class
				if (tag.Marker.EndsWith("*") || tag.Marker == "")
					continue;
				css.Append(".usfm_" + tag.Marker + " { ");
				if (tag.Fontname != "")
					css.Append("font-family: \"" + tag.Fontname + "\"; ");
				if (tag.FontSize > 0)
					css.Append("font-size: " + Pt(tag.FontSize * scale) + "; ");
				if (tag.Bold)
					css.Append("font-weight: bold; ");
				if (tag.Italic)
					css.Append("font-style: italic; ");
				if (tag.Underline)
					css.Append("text-decoration: underline; ");
				if (tag.SmallCaps)
					css.Append("font-variant: small-caps; ");
				if (tag.Superscript)
					css.Append("vertical-align: super; font-size: smaller; ");
				if (tag.Subscript)
					css.Append("vertical-align: sub; font-size: smaller; ");
				if (tag.Color != 0)
				{
					System.Drawing.Color color = tag.ColorValue;
					css.AppendFormat("color: #{0:x2}{1:x2}{2:x2}; ", color.R, color.G, color.B);
				}
				if (tag.StyleType == ScrStyleType.scParagraphStyle)
					AppendParagraphCss(css, tag, rightToLeft);
				css.AppendLine("}");
			}
			return css.ToString();
		}

		private static void AppendParagraphCss(StringBuilder css, ScrTag tag, bool rightToLeft)
		{
			css.Append("display: block; ");
			// margins and the indent are stored in thousandths of an inch
			string start = rightToLeft ? "right" : "left";
			string end = rightToLeft ? "left" : "right";
			if (tag.LeftMargin != 0)
				css.Append("margin-" + start + ": " + Inches(tag.LeftMargin) + "; ");
			if (tag.RightMargin != 0)
				css.Append("margin-" + end + ": " + Inches(tag.RightMargin) + "; ");
			if (tag.FirstLineIndent != 0)
				css.Append("text-indent: " + Inches(tag.FirstLineIndent) + "; ");
			css.Append("margin-top: " + Pt(tag.SpaceBefore) + "; ");
			css.Append("margin-bottom: " + Pt(tag.SpaceAfter) + "; ");
			switch (tag.JustificationType)
			{
				case ScrJustificationType.scCenter:
					css.Append("text-align: center; ");
					break;
				case ScrJustificationType.scRight:
					css.Append("text-align: " + end + "; ");
					break;
				case ScrJustificationType.scBoth:
					css.Append("text-align: justify; ");
					break;
			}
		}

		private static string Pt(double size)
		{
			return size.ToString("0.##", CultureInfo.InvariantCulture) + "pt";
		}

		private static string Inches(int thousandths)
		{
			return (thousandths / 1000.0).ToString("0.###", CultureInfo.InvariantCulture) + "in";
		}

		/// <summary>
		/// "liga=0,smcp=1" (the project's form) as CSS: "liga" 0, "smcp" 1.
		/// </summary>
		private static string FontFeatures(string features)
		{
			return string.Join(", ", features.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(f => f.Split('='))
				.Select(p => "\"" + p[0] + "\"" + (p.Length > 1 ? " " + p[1] : "")).ToArray());
		}

		/// <summary>
		/// One class per language of the projects folder, "language_&lt;safe name&gt;" (as the note
		/// editor marks text written in that language), with the language's font, size and direction.
		/// </summary>
		public static string CreateLanguagesCss()
		{
			StringBuilder css = new StringBuilder();
			foreach (string name in ScrLanguage.GetLanguageNames())
			{
				ScrLanguage language = new ScrLanguage(name);
				css.Append(".language_" + SynozoUser.SafeNameFromName(name) + " { ");
				css.Append("font-family: \"" + language.FontName + "\"; ");
				css.Append("font-size: " + Pt(language.FontSize) + "; ");
				css.AppendLine("direction: " + (language.RightToLeft ? "rtl" : "ltr") + "; }");
			}
			return css.ToString();
		}
	}
}
