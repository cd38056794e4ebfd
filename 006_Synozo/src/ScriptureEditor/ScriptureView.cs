using System.Collections.Generic;
using System.Xml;
using NetLoc;
using Synozo.FormattedEditor;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// One way of showing Scripture in the editor: the forward XSLT (USX to XHTML), the reverse
	/// XSLT (XHTML to USFM; null for a read-only view), the view's CSS and its settings. Views are
	/// built by ScriptureViewSource from the files "Name.xslt", "Name-Reverse.xslt", "Name.css"
	/// and "Name.xml".
	/// </summary>
	public class ScriptureView
	{
		private readonly string name;
		private readonly string xsltForward;
		private readonly string xsltReverse;
		private readonly string css;
		private readonly ScriptureViewSettings settings;

		public ScriptureView(string name, string xsltForward, string xsltReverse, string css, ScriptureViewSettings settings)
		{
			this.name = name;
			this.xsltForward = xsltForward;
			this.xsltReverse = xsltReverse;
			this.css = css ?? "";
			this.settings = settings ?? new ScriptureViewSettings();
		}

		public string Name
		{
			get { return name; }
		}

		/// <summary>The key under which the view's name is localized.</summary>
		public LocKey NameLocKey
		{
			get { return new LocKey("ScriptureView." + name, name); }
		}

		/// <summary>The view's name and the strings its transforms localize.</summary>
		public List<LocKey> GetLocKeys()
		{
			List<LocKey> locKeys = new List<LocKey> { NameLocKey };
			locKeys.AddRange(new[] { xsltForward ?? "", xsltReverse ?? "" }.FindXsltLocKeys());
			return locKeys;
		}

		public string XsltForward
		{
			get { return xsltForward; }
		}

		/// <summary>Null when the view cannot be edited.</summary>
		public string XsltReverse
		{
			get { return xsltReverse; }
		}

		public string Css
		{
			get { return css; }
		}

		public ScriptureViewSettings Settings
		{
			get { return settings; }
		}

		/// <summary>Resolves the transforms' imports ("view:Name.xslt" loads another view's file).</summary>
		public XmlResolver XmlResolver { get; set; }

		/// <summary>The source the view came from, which finds its secondary views.</summary>
		public ScriptureViewSource ViewSource { get; set; }

		/// <summary>
		/// CSS every view shares, after the stylesheet's CSS: how verse numbers, callers, notes,
		/// figures, links and markup the stylesheet does not allow look.
		/// </summary>
		public const string ScriptureBaseCSS =
			".verse { color: #804000; margin: 0 0.15em; }\r\n" +
			".caller { color: #0000c0; font-weight: bold; cursor: pointer; vertical-align: super; font-size: 0.75em; }\r\n" +
			".caller_highlight, .callee_highlight { background-color: #ffff80; }\r\n" +
			".figure { color: #006000; border: 1px dotted #006000; }\r\n" +
			".figlink, .link { color: #0000c0; text-decoration: underline; cursor: pointer; }\r\n" +
			".unknown, .invalid, .unmatched { color: red; }\r\n" +
			".unknown, .invalid { text-decoration: underline wavy red; }\r\n";

		/// <summary>Two views are equal when they show and convert text the same way.</summary>
		public override bool Equals(object obj)
		{
			ScriptureView other = obj as ScriptureView;
			return other != null && other.name == name && other.xsltForward == xsltForward &&
				other.xsltReverse == xsltReverse && other.css == css;
		}

		public override int GetHashCode()
		{
			return (name ?? "").GetHashCode();
		}
	}
}
