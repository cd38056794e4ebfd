using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Synozo
{

	#region HTMLBuilder

	/// <summary>
	/// This class helps manage and combine HTML chunks.
	/// (Variables are enclosed in {} and chunks are enclosed in =_=)
	/// </summary>
	public class HTMLBuilder
	{
		string[] templateParts;

		string template;
		Dictionary<string, string> variables = new Dictionary<string, string>(); // HTML variables
		StringBuilder result = new StringBuilder();

		/// <summary>
		/// When creating a builder, you need to provide a template (which consists
		/// of containing  the variable names enclosed in {} and chunks enclosed in =x=
		/// </summary>
		/// <param name="template"></param>
		public HTMLBuilder(string template)
		{
			this.template = template;
			// Splitting with a capture group keeps the markers. "head=a=\nX{n}Y=b=Z" gives "head",
			// "=a=\n", "X{n}Y", "=b=", "Z". Markers sit at odd indexes with the chunk body after
			// each, and the text before the first marker is never output.
			templateParts = Regex.Split(template, @"(=\w=\s*)");
		}

		/// <summary>
		///  Outputs the chunk of HTML, identified by the specified id
		/// </summary>
		/// <param name="id"></param>
		public void Output(string id)
		{
			int i = 1;
			for (; i < templateParts.Length; i += 2)
			{
				// Only the single character after "=" is compared, so a longer id never matches.
				// The first match wins.
				if (templateParts[i].Substring(1, 1) == id)
					break;
			}
			if (i >= templateParts.Length)
			{
				result.Append("MISSING CHUNK =" + id + "=!!!!\n");
				return;
			}

			string[] chunkParts = Regex.Split(templateParts[i + 1], @"(\{\w+\})");

			// write out the HTML with the replacing of the {} variables
			for (i = 1; i < chunkParts.Length; i += 2)
			{
				String varName = chunkParts[i].Substring(1, chunkParts[i].Length - 2); // strips {}
				string value = null;
				variables.TryGetValue(varName, out value);
				// Both unset names and names set to null print a placeholder instead of failing.
				if (value == null)
					value = "MISSSING " + varName + "!!!!";
				chunkParts[i] = value;
			}
			// Values are inserted verbatim; only SetVarAsHTML escapes them.
			result.Append(String.Join("", chunkParts));

		}
		/// <summary>
		///  Returns the HTML composed up to this point.
		/// </summary>
		/// <returns>The complete composed string.</returns>
		public override string ToString()
		{
			return result.ToString();
		}
		/// <summary>
		/// Adds a new variable and value to the list of variables for replacement
		/// </summary>
		/// <param name="variableName">variable name</param>
		/// <param name="variableValue">variable value</param>
		public void SetVar(string variableName, string variableValue)
		{
			variables[variableName] = variableValue;
		}

		/// <summary>
		/// Adds a new variable and value to the list of variables for replacement where
		/// the value has special characters that need to have entities set.
		/// (eg. &lt;em&gt; becomes &amp;lt&lt;em&gt;gt&lt;/em&gt;)
		/// </summary>
		/// <param name="variableName"></param>
		/// <param name="value"></param>
		public void SetVarAsHTML(string variableName, string value)
		{
			// Null is stored as empty text, whereas SetVar with null later prints the placeholder.
			if (value == null)
				variables[variableName] = "";
			// need to replace out the necessary chars.
			else variables[variableName] = EscapeSpecialCharacters(value);
		}

		/// <summary>
		/// Turns all HTML special characters into their entity representations.
		/// </summary>
		/// <param name="value">HTML string to convert</param>
		/// <returns>Converted HTML string.</returns>
		public static string EscapeSpecialCharacters(string value)
		{
			// "&" is replaced first so that the entities added next are not escaped again. For
			// example, "a<b&c" becomes "a&lt;b&amp;c".
			value = value.Replace("&", "&amp;");
			value = value.Replace("<", "&lt;");
			value = value.Replace(">", "&gt;");
			return value;
		}

		/// <summary>
		/// Adds a whole dictionary of variables/values to the variables dictionary.
		/// </summary>
		/// <param name="varDictionary"></param>
		public void SetDictionary(Dictionary<string, string> varDictionary)
		{
			foreach (string key in varDictionary.Keys)
				variables[key] = varDictionary[key];
		}
		/// <summary>
		///  Resets the composed string to empty.
		/// </summary>
		public void Clear()
		{
			// Variables are kept; only the composed output is reset.
			result = new StringBuilder();
		}
		/// <summary>
		/// Appends a string to the end of the currently composed string.
		/// </summary>
		/// <param name="text"></param>
		public void Append(string text)
		{
			result.Append(text);
		}
	}

	#endregion

}
