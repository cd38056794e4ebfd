/*
 * Checks IniFile writing and reading. Values survive a save and load even with backslashes, line
 * breaks or equals signs in them, and WriteSection replaces a section's keys.
 */
using System.IO;
using Utilities;
using Xunit;

namespace Synozo.Tests.Utilities
{
	public class IniFileTests
	{
		[Fact]
		public void ValuesWrittenToAFileReadBackAsWritten()
		{
			string path = Path.GetTempFileName();
			try
			{
				IniFile ini = new IniFile();
				ini.Write("Paths", "Projects", @"C:\new\root\My Projects");
				ini.Write("Paths", "Notes", "line one\r\nline two");
				ini.Write("General", "Name", "a=b");
				// Writing the same key again replaces its value, and the section keeps its first
				// position.
				ini.Write("Paths", "Projects", @"D:\Texts\");
				ini.Save(path);

				IniFile read = new IniFile(path);
				Assert.Equal(@"D:\Texts\", read.Read("Paths", "Projects"));
				Assert.Equal("line one\r\nline two", read.Read("Paths", "Notes"));
				Assert.Equal("a=b", read.Read("General", "Name"));
				// A key from another section is not found here and reads as null.
				Assert.Null(read.Read("General", "Projects"));
				Assert.Equal(new[] { "Paths", "General" }, read.GetSections());
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void WriteSectionReplacesTheWholeSection()
		{
			// The lines are given directly, without a file.
			IniFile ini = new IniFile(new[] { "[A]", "x=1", "y=2", "", "[B]", "z=3" });
			ini.WriteSection("A", new[] { new System.Collections.Generic.KeyValuePair<string, string>("w", "0") });
			Assert.Null(ini.Read("A", "x"));
			Assert.Equal("0", ini.Read("A", "w"));
			Assert.Equal("3", ini.Read("B", "z"));
		}
	}
}
