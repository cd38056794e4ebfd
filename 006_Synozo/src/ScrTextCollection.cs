using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Synozo
{
	/// <summary>
	/// The projects of the settings directory (the projects folder): each is a "&lt;name&gt;.ssf"
	/// settings file there with its books in a folder. Projects are looked up by name, ignoring
	/// case; languages (.lds files of the same folder) are cached by name.
	/// </summary>
	public static class ScrTextCollection
	{
		private static string settingsDirectory;
		private static readonly Dictionary<string, ScrText> scrTexts =
			new Dictionary<string, ScrText>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, ScrLanguage> languages =
			new Dictionary<string, ScrLanguage>(StringComparer.OrdinalIgnoreCase);
		private static readonly object syncHandle = new object();

		/// <summary>Raised with the project's name when its BooksPresent changes.</summary>
		public static event Action<string> ScrTextBooksPresentChanged;

		/// <summary>Raised with project name, book id and message when a book can't be split into chapters.</summary>
		public static event Action<string, string, string> ScrTextChapterizationError;

		/// <summary>
		/// The projects folder, or null before the first Initialize.
		/// </summary>
		public static string SettingsDirectory
		{
			get { return settingsDirectory; }
		}

		/// <summary>
		/// Loads again every project of the current settings directory.
		/// </summary>
		public static void Initialize()
		{
			Initialize(settingsDirectory);
		}

		/// <summary>
		/// Makes the folder the settings directory and loads every project whose settings file
		/// is in it. A project that fails to load (e.g. a resource text for an unregistered user)
		/// is left out and traced.
		/// </summary>
		public static void Initialize(string settingsDir)
		{
			lock (syncHandle)
			{
				scrTexts.Clear();
				languages.Clear();
				settingsDirectory = settingsDir;
				if (string.IsNullOrEmpty(settingsDir) || !Directory.Exists(settingsDir))
					return;

				foreach (string ssfFile in Directory.GetFiles(settingsDir, "*.ssf"))
				{
					string name = Path.GetFileNameWithoutExtension(ssfFile);
					ScrText scrText = Load(name, false);
					if (scrText != null)
						scrTexts[scrText.Name] = scrText;
				}
			}
		}

		/// <summary>
		/// Loads a project from the settings directory, or returns null when its settings file is
		/// missing. Load errors are thrown when asked, else traced and null is returned.
		/// </summary>
		private static ScrText Load(string name, bool throwErrors)
		{
			if (settingsDirectory == null || string.IsNullOrEmpty(name) ||
				!File.Exists(Path.Combine(settingsDirectory, name + ".ssf")))
				return null;
			try
			{
				return new ScrText(name);
			}
			catch (Exception e)
			{
				if (throwErrors)
					throw;
				Trace.TraceWarning("Project {0} could not be loaded: {1}", name, e.Message);
				return null;
			}
		}

		/// <summary>
		/// The project of that name (any case), or null when there is none. A project whose
		/// settings file appeared after Initialize is loaded then.
		/// </summary>
		public static ScrText Find(string name)
		{
			return Find(name, false);
		}

		private static ScrText Find(string name, bool throwErrors)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			lock (syncHandle)
			{
				ScrText scrText;
				if (scrTexts.TryGetValue(name, out scrText))
					return scrText;
				scrText = Load(name, throwErrors);
				if (scrText != null)
					scrTexts[scrText.Name] = scrText;
				return scrText;
			}
		}

		/// <summary>
		/// The project of that name; throws ProjectNotFoundException when there is none, and
		/// passes on why a present project could not be loaded.
		/// </summary>
		public static ScrText Get(string name)
		{
			ScrText scrText = Find(name, true);
			if (scrText == null)
				throw new ProjectNotFoundException(name);
			return scrText;
		}

		public static bool IsPresent(string name)
		{
			return Find(name) != null;
		}

		/// <summary>
		/// The loaded projects in name order, leaving out resource texts and note projects unless
		/// asked for.
		/// </summary>
		public static IEnumerable<ScrText> ScrTexts(bool includeResources, bool includeNotes)
		{
			List<ScrText> list;
			lock (syncHandle)
			{
				list = scrTexts.Values.OrderBy(s => s.Name, StringComparer.OrdinalIgnoreCase).ToList();
			}
			return list.Where(s => (includeResources || !s.IsResourceText) &&
				(includeNotes || !s.TranslationInfo.Type.IsNoteType())).ToList();
		}

		/// <summary>
		/// Names, in lower case, of the projects present.
		/// </summary>
		public static ICollection<string> SLTTexts
		{
			get
			{
				lock (syncHandle)
				{
					return new HashSet<string>(scrTexts.Keys.Select(n => n.ToLowerInvariant()));
				}
			}
		}

		public static void Remove(ScrText scrText)
		{
			lock (syncHandle)
			{
				ScrText present;
				if (scrTexts.TryGetValue(scrText.Name, out present) && present == scrText)
					scrTexts.Remove(scrText.Name);
			}
		}

		/// <summary>
		/// The language of that name, loaded from "&lt;language&gt;.lds" once and then shared.
		/// </summary>
		public static ScrLanguage GetLanguage(string language)
		{
			lock (syncHandle)
			{
				ScrLanguage scrLanguage;
				if (!languages.TryGetValue(language, out scrLanguage))
				{
					scrLanguage = new ScrLanguage(language);
					languages[language] = scrLanguage;
				}
				return scrLanguage;
			}
		}

		/// <summary>
		/// A language was saved: it replaces the cached one, and the loaded projects written in it
		/// are reloaded so that they use it.
		/// </summary>
		public static void ReloadLanguage(ScrLanguage language)
		{
			string name = Path.GetFileNameWithoutExtension(language.FileName);
			List<ScrText> users;
			lock (syncHandle)
			{
				languages[name] = language;
				users = scrTexts.Values.Where(s => string.Equals(s.Language, name, StringComparison.OrdinalIgnoreCase)).ToList();
			}
			foreach (ScrText scrText in users)
				scrText.Reload();
		}

		/// <summary>
		/// Whether the user holds a valid registration; resource texts need one.
		/// </summary>
		public static bool RegistrationOK
		{
			get { return RegistrationInfo.IsRegistrationValid(); }
		}

		public static void OnScrTextBooksPresentChanged(string scrTextName)
		{
			Action<string> handler = ScrTextBooksPresentChanged;
			if (handler != null)
				handler(scrTextName);
		}

		public static void OnScrTextChapterizationError(string scrTextName, string book, string message)
		{
			Trace.TraceWarning("Chapterization error in {0} {1}: {2}", scrTextName, book, message);
			Action<string, string, string> handler = ScrTextChapterizationError;
			if (handler != null)
				handler(scrTextName, book, message);
		}
	}
}
