/*
 * An editable HTML view of an XML document: a forward XSLT turns the XML source into XHTML for the
 * editor, and a reverse XSLT turns the edited XHTML back into XML. The main Setup stores both
 * transforms and the resolver, builds the base page from the CSS and passes the edit handlers to
 * the base class. It also tells the base class whether a reverse transform exists. The shorter
 * Setup overloads give only a forward transform and then make the control read-only. Both
 * conversions build a fresh argument list each time, with the extension object and the current
 * XslParams.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Synozo;
using Utilities;
using quavitra;
using NetLoc;
using System.Text.RegularExpressions;

namespace Synozo.FormattedEditor
{
	[WMClass("synozo", "Synozo")]
	public class XmlEditorControl : FormattedEditorControl
	{
		/// <summary>
		/// Kept so GetHtmlSource can rebuild the base page with the same CSS.
		/// </summary>
		private string css;
		/// <summary>
		/// Turns the XML source into the XHTML the editor shows.
		/// </summary>
		protected XslCompiledTransform xslForward;
		/// <summary>
		/// Turns edited XHTML back into XML; null in the read-only Setup overloads.
		/// </summary>
		protected XslCompiledTransform xslReverse;
		/// <summary>
		/// Passed to both Transform calls to resolve external resources the stylesheets reference;
		/// may be null.
		/// </summary>
		private XmlResolver xmlResolver;

		/// <summary>
		/// Each entry becomes an XSLT parameter in the empty namespace for both directions.
		/// </summary>
		private readonly Dictionary<string, object> xslParams = new Dictionary<string, object>();
		private System.ComponentModel.IContainer components;

		public XmlEditorControl()
		{
			this.InitializeComponent();
			Localizer.Ctrl(this);

			// When the factory reports Firefox, pre-wrap white space is turned off; the cast
			// expects HtmlEditor to be an HtmlEditorAdaptor.
			if (HtmlEditorFactory.IsFireFox())
			{
				((HtmlEditorAdaptor)HtmlEditor).WhiteSpacePreWrap = false;
			}

		}

		/// <summary>
		/// The base Setup is told that reverse conversion is possible only when xslReverse is not
		/// null. Editable is set only after that base Setup has run.
		/// </summary>
		public void Setup(string css, XslCompiledTransform xslForward, XslCompiledTransform xslReverse,
		                  XmlResolver xmlResolver, List<EditHandler> editHandlers, bool editable)
		{
			this.css = css;
			this.xslForward = xslForward;
			this.xslReverse = xslReverse;
			this.xmlResolver = xmlResolver;

			string baseHtml = EditorBaseHtml.Replace("{$CSS}", css);
			Setup(editHandlers, baseHtml, xslReverse != null);
			Editable = editable;
		}

		/// <summary>
		/// Parses and compiles the text with default XsltSettings, then makes the control
		/// read-only.
		/// </summary>
		public void Setup(string css, string xslt)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			transform.Load(XmlReader.Create(new StringReader(xslt)));
			this.Setup(css, transform, null, null, null, false);
			MakeReadOnly();
		}

		public void Setup(String css, XslCompiledTransform xslt)
		{
			this.Setup(css, xslt, null, null, null, false);
			MakeReadOnly();
		}

		/// <summary>
		/// XsltSettings(true, true) enables the document() function and embedded script. The null
		/// resolver passed to Load leaves xsl:import and xsl:include unresolved. The stream is
		/// closed after a successful load.
		/// </summary>
		public static XslCompiledTransform LoadXslt(Stream stream)
		{
			XslCompiledTransform transform = new XslCompiledTransform();
			XsltSettings settings = new XsltSettings(true, true);
			transform.Load(XmlReader.Create(stream), settings, null);
			stream.Close();
			return transform;
		}

		/// <summary>
		/// The getter yields null when Source is not a string. The setter asks the base class to
		/// keep the current selection.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(false)]
		public string Xml
		{
			get { return this.Source as string; }
			set { this.SetSource(value, SetSourceProperties.KeepSelection); }
		}

		public Dictionary<string, object> XslParams
		{
			get { return xslParams; }
		}

		/// <summary>
		/// Needs a loaded document with a body; the body's innerHTML replaces the "&lt;!-- body
		/// --&gt;" marker.
		/// </summary>
		public string GetHtmlSource()
		{
			return EditorBaseHtml.Replace("{$CSS}", css).Replace("<!-- body -->", HtmlEditor.HtmlDocument2.GetBody().innerHTML);
		}


		/// <summary>
		/// Uses the reverse transform's output settings. The resolver given to Setup is passed to
		/// Transform, and the text written to the StringWriter is returned as the new source.
		/// </summary>
		protected override object ConvertXhtmlToSource(string xhtml)
		{
			XsltArgumentList args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new XsltExtensions());

			foreach (string key in this.xslParams.Keys)
			{
				args.AddParam(key, "", this.xslParams[key]);
			}

			using (StringWriter sw = new StringWriter())
			using (XmlWriter writer = XmlWriter.Create(sw, this.xslReverse.OutputSettings))
			{
				xslReverse.Transform(XmlReader.Create(new StringReader(xhtml)), args, writer, xmlResolver);

				return sw.ToString();
			}
		}

		/// <summary>
		/// Any failure in the forward transform is traced along with the source XML, raised as a
		/// Trace.Fail assertion and then rethrown unchanged.
		/// </summary>
		protected override string ConvertSourceToXhtml(object source)
		{
			XsltArgumentList args = new XsltArgumentList();
			args.AddExtensionObject("urn:extensions", new XsltExtensions());

			foreach (string key in this.xslParams.Keys)
			{
				args.AddParam(key, "", this.xslParams[key]);
			}

			using (StringWriter sw = new StringWriter())
			using (XmlWriter writer = XmlWriter.Create(sw, this.xslForward.OutputSettings))
			{
				try
				{
					xslForward.Transform(XmlReader.Create(new StringReader(source as string)), args, writer, xmlResolver);
					writer.Flush();
					return sw.ToString();
				}
				catch (Exception ex)
				{
					//without the assertion, our tests don't catch this.
					Trace.TraceError("XML Exception = {0}", ex.ToString());
					Trace.TraceError("Source XML = {0}", source as string);
					Trace.Fail("FB 23652", "Could not convert XML to XHTML - see log for XML string");
					throw;
				}
			}
		}

		protected override void CheckRoundtripIntegrity(object source, object roundTrippedSource)
		{
			source = HandleEmptyTagConsistently(source);
			roundTrippedSource = HandleEmptyTagConsistently(roundTrippedSource);
		}

		// The editor may write empty elements as <foo /> or as <foo></foo>, so
		// for the comparison we'll normalize to the long (<foo></foo>) form.
		private static object HandleEmptyTagConsistently(object input)
		{
			string xml = input as string;
			if (xml == null)
				return input;
			// "<br />" becomes "<br></br>"; only a bare name followed by exactly " />" matches, so
			// "<br/>" and "<a href='x' />" stay as they are.
			xml = Regex.Replace(xml, @"<(\w+) />", "<$1></$1>");
			return xml;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}
}
