using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// A projects folder written by a test into a fresh temporary folder: an English language file
	/// and projects with their books. Initialize makes it the folder ScrTextCollection works on.
	/// </summary>
	public sealed class ProjectsFolder : IDisposable
	{
		public const string Matthew =
			"\\id MAT Test\r\n\\c 1\r\n\\p\r\n\\v 1 One a.\r\n\\v 2 One b.\r\n\\c 2\r\n\\p\r\n\\v 1 Two a.\r\n";

		public readonly string Path;

		public ProjectsFolder()
		{
			Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "synozo-projects-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path);
			WriteLanguage("English", "a/A b/B c/C d/D e/E f/F g/G h/H i/I j/J k/K l/L m/M n/N o/O p/P q/Q r/R s/S t/T u/U v/V w/W x/X y/Y z/Z", "'", "");
		}

		public void Initialize()
		{
			ScrTextCollection.Initialize(Path);
		}

		public void WriteLanguage(string name, string characters, string medial, string diacritics)
		{
			File.WriteAllLines(System.IO.Path.Combine(Path, name + ".lds"), new[]
			{
				"[General]", "name=" + name, "font=Arial", "size=12", "RTL=F", "separator=/",
				"[Characters]", "Chr01=" + characters,
				"[Punctuation]", "medial=" + medial, "diacritics=" + diacritics, "diacriticsfollow=Yes"
			}, Encoding.UTF8);
		}

		/// <summary>
		/// Writes "&lt;name&gt;.ssf" and the project folder with the given books (book id, USFM),
		/// filed as "41MAT&lt;name&gt;.SFM"; BooksPresent lists them. More settings may be given as
		/// XML elements.
		/// </summary>
		public string WriteProject(string name, string extraSettings, params string[] bookIdsAndTexts)
		{
			string dir = System.IO.Path.Combine(Path, name);
			Directory.CreateDirectory(dir);
			char[] present = Enumerable.Repeat('0', Canon.LastBook).ToArray();
			for (int i = 0; i + 1 < bookIdsAndTexts.Length; i += 2)
			{
				int bookNum = Canon.BookIdToNumber(bookIdsAndTexts[i]);
				File.WriteAllText(BookFile(name, bookIdsAndTexts[i]), bookIdsAndTexts[i + 1], new UTF8Encoding(false));
				present[bookNum - 1] = '1';
			}
			File.WriteAllText(System.IO.Path.Combine(Path, name + ".ssf"),
				"<ScriptureText><Name>" + name + "</Name><FullName>" + name + " test</FullName>" +
				"<Language>English</Language><Editable>T</Editable><Encoding>65001</Encoding>" +
				"<BooksPresent>" + new string(present) + "</BooksPresent>" + extraSettings +
				"<Naming PrePart=\"\" PostPart=\"" + name + ".SFM\" BookNameForm=\"41MAT\" /></ScriptureText>");
			return dir;
		}

		/// <summary>
		/// Writes project ABC holding Matthew, initializes ScrTextCollection on this folder and
		/// returns the project from it.
		/// </summary>
		public ScrText OpenMatthewProject()
		{
			WriteProject("ABC", "", "MAT", Matthew);
			Initialize();
			return ScrTextCollection.Get("ABC");
		}

		public string BookFile(string project, string bookId)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			string num = bookNum < 10 ? "0" + bookNum : bookNum < 40 ? bookNum.ToString() : (bookNum + 1).ToString();
			return System.IO.Path.Combine(Path, project, num + bookId + project + ".SFM");
		}

		public void Dispose()
		{
			ScrTextCollection.Initialize(null);
			try
			{
				Directory.Delete(Path, true);
			}
			catch (IOException)
			{
				// a file still open; the temporary folder is left behind
			}
		}
	}
}
