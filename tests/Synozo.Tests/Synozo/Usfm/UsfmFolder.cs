/*
 * Builds a throwaway projects folder for the USFM tests. The shipped data files are copied in
 * first, then the TST project is written. Only after that is the folder initialized, so
 * ScrTextCollection can find TST and the stylesheet path already exists. Each test class makes its
 * own instance and disposes it, which disposes the folder.
 */
using System;
using System.IO;
using Synozo.Tests.Synozo.Projects;

namespace Synozo.Tests.Synozo.Usfm
{
	/// <summary>
	/// A projects folder with the shipped usfm.sty and eng.vrs (copied in by the program's start)
	/// and a project "TST" holding the small book Matthew below.
	/// </summary>
	public sealed class UsfmFolder : IDisposable
	{
		/// <summary>
		/// Covers headings, a footnote, a cross reference, poetry, a figure with all seven fields
		/// and a verse bridge. Several tests read tokens and USX elements from it.
		/// </summary>
		public const string Matthew =
			"\\id MAT Test book\r\n" +
			"\\h Matthew\r\n" +
			"\\toc1 The Gospel of Matthew\r\n" +
			"\\toc2 Matthew\r\n" +
			"\\toc3 Mat\r\n" +
			"\\mt Matthew\r\n" +
			"\\c 1\r\n" +
			"\\s The beginning\r\n" +
			"\\p\r\n" +
			"\\v 1 The book of the \\nd Lord\\nd* begins.\\f + \\fr 1.1 \\ft A note.\\f*\r\n" +
			"\\v 2 Abraham was the father.\\x - \\xo 1:2 \\xt Gen 21:3\\x*\r\n" +
			"\\q1\r\n" +
			"\\v 3 Poetry line \\add added\\add* here.\r\n" +
			"\\p\r\n" +
			"\\v 4 \\fig A picture|pic.jpg|col|1.4-5|(c) Me|The caption|1.4\\fig*Text after.\r\n" +
			"\\c 2\r\n" +
			"\\p\r\n" +
			"\\v 1 Second chapter first verse.\r\n" +
			"\\v 2-3 A bridge.\r\n";

		public readonly ProjectsFolder Folder = new ProjectsFolder();
		public readonly ScrStylesheet Stylesheet;

		public UsfmFolder()
		{
			Program.CopyMissingDataFiles(Folder.Path);
			Folder.WriteProject("TST", "", "MAT", Matthew);
			Folder.Initialize();
			Stylesheet = new ScrStylesheet(System.IO.Path.Combine(Folder.Path, "usfm.sty"));
		}

		public ScrText ScrText
		{
			get { return ScrTextCollection.Get("TST"); }
		}

		public string Path
		{
			get { return Folder.Path; }
		}

		public void Dispose()
		{
			Folder.Dispose();
		}
	}
}
