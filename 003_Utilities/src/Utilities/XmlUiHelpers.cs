using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace Utilities
{
	public class XmlUiHelpers
	{
		/// <summary>
		/// Matches only unquoted url() values made of word characters, dots and slashes.
		/// </summary>
		private static Regex CssUrlRE = new Regex(@"url\(([\w./]+?)\)");

		public static string PatchCssString(string css)
		{
			string cssUrlReplacement = "url(file:///" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "$1") + ")";
			// Backslashes become forward slashes so the file URL uses URL separators.
			cssUrlReplacement = Regex.Replace(cssUrlReplacement, "\\\\", "/");
			return CssUrlRE.Replace(css, cssUrlReplacement);
		}

		public static string PatchCssFile(string filename)
		{
			string content = File.ReadAllText(filename, Encoding.UTF8);
			content = PatchCssString(content);
			return content;
		}

		public static string InDeployDir(string relativePath)
		{
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
		}

		private static void WriteXhtmlDoctype(XmlWriter output)
		{
			output.WriteDocType("html", "-//W3C//DTD XHTML 1.1//EN", "http://www.w3.org/TR/xhtml11/DTD/xhtml11.dtd", null);
		}

		/// <summary>
		/// Add a link or script element to a page, but only if content is non-null and non-empty.
		/// </summary>
		/// <param name="output">XMl document to write</param>
		/// <param name="element">"link" for css or "script" for header script tag</param>
		/// <param name="typeattribute">"text/css" for css, "text/javascript" for script element</param>
		/// <param name="content">text content to write as comment. Omit if "" or null.</param>
		private static void AddHeaderResource(XmlWriter output, string element, string typeattribute, string content)
		{
			// Null or empty content writes nothing, not even the element.
			if (String.IsNullOrEmpty(content))
				return;

			output.WriteStartElement(element);
			output.WriteAttributeString("type", typeattribute);
			// The content is written as an XML comment inside the element.
			output.WriteComment(content);
			output.WriteEndElement();
		}

		public static object XmlToObj(Type type, string Xml)
		{
			XmlSerializer serializer = Memento.CreateXmlSerializer(type);
			using (TextReader reader = new StringReader(Xml))
			{
				return serializer.Deserialize(reader);
			}
		}

		public static string ObjToXml(Type theType, object theObject)
		{
			// Declarations
			StringBuilder output = new StringBuilder();

			// Make basic serializer object
			XmlSerializer serializer = Memento.CreateXmlSerializer(theType);

			// Serialize object to xml
			using (StringWriter writer = new StringWriter(output))
				serializer.Serialize(writer, theObject);

			return output.ToString();
		}
	}
}
