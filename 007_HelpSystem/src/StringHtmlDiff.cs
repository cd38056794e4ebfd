using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Utilities;

namespace HelpSystem
{
	/// <summary>
	/// Compares two texts word by word and gives each as HTML, with the words only the old text
	/// has marked "diffremove" and the words only the new text has marked "diffadd".
	/// </summary>
	public class StringHtmlDiff
	{
		private static readonly Regex words = new Regex(@"\s+|\S+");

		public void Diff(string oldText, string newText, out string oldHtml, out string newHtml)
		{
			string[] oldWords = words.Matches(oldText).Cast<Match>().Select(m => m.Value).ToArray();
			string[] newWords = words.Matches(newText).Cast<Match>().Select(m => m.Value).ToArray();
			DiffEngine.Item[] changes = DiffEngine.Diff(oldWords, newWords);
			oldHtml = ToHtml(oldWords, changes.Select(c => new[] { c.StartA, c.deletedA }).ToArray(), "diffremove");
			newHtml = ToHtml(newWords, changes.Select(c => new[] { c.StartB, c.insertedB }).ToArray(), "diffadd");
		}

		/// <summary>
		/// The words as HTML, each run of changed words (start and count) in a span of the class.
		/// </summary>
		private static string ToHtml(string[] textWords, int[][] runs, string changedClass)
		{
			var sb = new StringBuilder();
			int next = 0;
			foreach (int[] run in runs)
			{
				for (; next < run[0]; next++)
					sb.Append(HttpUtility.HtmlEncode(textWords[next]));
				if (run[1] == 0)
					continue;
				sb.Append("<span class=\"" + changedClass + "\">");
				for (; next < run[0] + run[1]; next++)
					sb.Append(HttpUtility.HtmlEncode(textWords[next]));
				sb.Append("</span>");
			}
			for (; next < textWords.Length; next++)
				sb.Append(HttpUtility.HtmlEncode(textWords[next]));
			return sb.ToString();
		}
	}
}
