/*
 * Provides one shared access object that keeps the lists in LogosModule, loads saved choices into
 * them, and works with an external application over COM. The properties read and write
 * LogosModule's static fields directly, so every caller and the module see the same lists. The
 * constructor sets this up in order: it initializes ScrTextCollection, creates the lists, fills
 * the type catalogue, records which source texts exist, loads settings, and imports an ini file
 * only when the installed version is 3. Other methods create a new Logos4Lib.LogosLauncher on each
 * call to check the running application, launch it, or send it a verse reference or a headword.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Synozo;

namespace LogosResources
{
    public class LogosAccess : ILogosAccess
    {
        /// <summary>
        /// Backing field for SingleInstance. It is static, so every caller gets the same object
        /// once it has been built.
        /// </summary>
        private static ILogosAccess _singleInstance;

        /// <summary>
        /// Each entry has the form "display name|type id". The setter swaps the module's list
        /// object, so a list held from an earlier read no longer reflects later changes.
        /// </summary>
        public List<string> Types
        {
            get { return LogosModule.gTypes; }
            set { LogosModule.gTypes = value; }
        }

        /// <summary>
        /// LoadData fills this list from saved settings. SelectResources cuts each entry at its
        /// first '|', so entries are expected to contain one.
        /// </summary>
        public List<string> SelectedTypes
        {
            get { return LogosModule.gSelectedTypes; }
            set { LogosModule.gSelectedTypes = value; }
        }

        public List<string> Resources
        {
            get { return LogosModule.gResources; }
            set { LogosModule.gResources = value; }
        }

        public List<string> SelectedResources
        {
            get { return LogosModule.gSelectedResources; }
            set { LogosModule.gSelectedResources = value; }
        }

        /// <summary>
        /// Fills both dialog lists with the text before the first '|' of each entry. For example,
        /// "Bible|text.monograph.bible" is shown as "Bible". The first selected type is preselected
        /// only when at least one exists, because index 0 must exist before it can be selected.
        /// </summary>
        public void SelectResources()
        {
            var myForm = new SelectResources();
            if (LogosModule.gSelectedTypes != null && (LogosModule.gSelectedTypes.Count > 0))
            {
                foreach (string tTheType in LogosModule.gSelectedTypes)
                {
                    int tIndex = tTheType.IndexOf("|");
					var tKey = tTheType.Substring(0, tIndex);
                    myForm.lstSelectedTypes.Items.Add(tKey);
                }
                myForm.lstSelectedTypes.SelectedIndex = 0;
            }
            foreach (string tTheType in LogosModule.gTypes)
            {
                int tIndex = tTheType.IndexOf("|");
				var tKey = tTheType.Substring(0, tIndex);
                myForm.lstTypes.Items.Add(tKey);
            }

            // ShowDialog blocks until the dialog closes, so Dispose runs only after the user is
            // finished with it.
            myForm.ShowDialog();
            myForm.Dispose();
        }

        /// <summary>
        /// The first read runs the whole constructor, including the settings load and the version
        /// check. Every later read returns that same object.
        /// </summary>
        public static ILogosAccess SingleInstance
        {
            get
            {
                if (_singleInstance == null)
                {
                    _singleInstance = new LogosAccess();
                }
                return _singleInstance;
            }
        }

        /// <summary>
        /// Reached from outside the assembly only through SingleInstance or a subclass. The lists
        /// must be created before GetAvailableSourceTexts and LoadData run, because both methods
        /// only Add to them.
        /// </summary>
        protected internal LogosAccess()
        {
            // Runs first because GetAvailableSourceTexts reads
            // ScrTextCollection.SettingsDirectory.
            ScrTextCollection.Initialize();
            LogosModule.gTypes = new List<string>();
            // Fixed catalogue in "display name|type id" form. The part before '|' is what the
            // selection dialog displays.
            LogosModule.gTypes.Add("Calendar Devotional|lbx.calendar-devotional");
            LogosModule.gTypes.Add("Media Collection|lbx.media");
            LogosModule.gTypes.Add("Timeline|lbx.timelines");
            LogosModule.gTypes.Add("Manual|text.manual");
            LogosModule.gTypes.Add("Monograph|text.monograph");
            LogosModule.gTypes.Add("Ancient Manuscript|text.monograph.ancient-manuscript");
            LogosModule.gTypes.Add("Bible|text.monograph.bible");
            LogosModule.gTypes.Add("Commentary|text.monograph.commentary");
            LogosModule.gTypes.Add("Bible Commentary|text.monograph.commentary.bible");
            LogosModule.gTypes.Add("Bible Concordance|text.monograph.concordance.bible");
            LogosModule.gTypes.Add("Apparatus|text.monograph.critical-apparatus");
            LogosModule.gTypes.Add("Bible Apparatus|text.monograph.critical-apparatus.bible");
            LogosModule.gTypes.Add("Cross-Reference Index|text.monograph.cross-references");
            LogosModule.gTypes.Add("Bible Cross-Reference Index|text.monograph.cross-references.bible");
            LogosModule.gTypes.Add("Dictionary|text.monograph.dictionary");
            LogosModule.gTypes.Add("Encyclopedia|text.monograph.encyclopedia");
            LogosModule.gTypes.Add("Grammar|text.monograph.grammar");
            LogosModule.gTypes.Add("Bible Harmony|text.monograph.harmony.bible");
            LogosModule.gTypes.Add("Lectionary|text.monograph.lectionary.bible");
            LogosModule.gTypes.Add("Lexicon|text.monograph.lexicon");
            LogosModule.gTypes.Add("Bible Notes|text.monograph.notes.bible");
            LogosModule.gTypes.Add("Thesaurus|text.monograph.thesaurus");
            LogosModule.gTypes.Add("Journal|text.serial.journal");
            LogosModule.gTypes.Add("Magazine|text.serial.magazine");
            LogosModule.gTypes.Add("Clause Visualization|text.visualization.bible");

            // Each list starts empty here, which replaces any lists left by an earlier
            // construction. LoadData appends to these lists instead of allocating them.
            LogosModule.gSourceTextList = new List<string>();
            LogosModule.gSelectedTypes = new List<string>();
            LogosModule.gSelectedResources = new List<string>();
            LogosModule.gResources = new List<string>();

            LogosModule.gResourcesHEB = new List<string>();
            LogosModule.gResourcesARM = new List<string>();
            LogosModule.gResourcesGRK = new List<string>();
            LogosModule.gResourcesLXX = new List<string>();
            LogosModule.gResourcesSYR = new List<string>();
            LogosModule.gResourcesOTH = new List<string>();
            // Application title, passed through the localizer.
            LogosModule.gApplication = NetLoc.Localizer.Str("Logos 4 Access");

            // Source-text detection and the settings load come before the version check, so
            // CheckDataVersion3 can see whether saved per-language lists already exist.
            GetAvailableSourceTexts();
            LogosModule.LoadData();
            // GetLogosVersion returns 3 only when the first ProgID resolves and the second does
            // not.
            if (GetLogosVersion() == 3)
            {
                CheckDataVersion3();
            }
        }

        /// <summary>
        /// Starts at 0, becomes 3 if the first ProgID is registered, then 4 if the second is. When
        /// both are registered, the result is 4. GetTypeFromProgID returns null for an unregistered
        /// ProgID, and any exception is swallowed and leaves the value unchanged.
        /// </summary>
        public int GetLogosVersion()
        {
            int iVersion = 0;
            try
            {
                var tType = Type.GetTypeFromProgID("LibronixDLS.LbxApplication");
                if (tType != null)
                {
                    iVersion = 3;
                }
            }
            catch
            {
            }
            try
            {
                var tType = Type.GetTypeFromProgID("LogosBibleSoftware.Application");
                if (tType != null)
                {
                    iVersion = 4;
                }
            }
            catch
            {
            }
            return iVersion;
        }

        /// <summary>
        /// Starts the application with an empty argument only when a new launcher reports no
        /// running Application. Exceptions are ignored, and false is returned on every path, so the
        /// return value says nothing about whether a launch happened.
        /// </summary>
        public bool LaunchLogos4()
        {
            try
            {
                Logos4Lib.LogosLauncher tLauncher = new Logos4Lib.LogosLauncher();
                if (tLauncher.Application == null)
                {
                    tLauncher.LaunchApplication(string.Empty);
                }
            }
            catch
            {
            }
            return false;
        }
		
        /// <summary>
        /// Returns true only when a new launcher sees a non-null Application. Any COM failure, such
        /// as the launcher not being available, gives false.
        /// </summary>
        public bool IsLogos4Running()
        {
            var bReturn = false;
            try
            {
                Logos4Lib.LogosLauncher tLauncher = new Logos4Lib.LogosLauncher();
                if (tLauncher.Application != null)
                {
                    bReturn = true;
                }
            }
            catch
            {
            }
            return bReturn;
        }

        /// <summary>
        /// Returns true only when the application is running and reports ApiVersion 1 or higher.
        /// The application not running, or any exception, gives false.
        /// </summary>
        public bool IsCorrectVersion()
        {
            var bReturn = false;
            try
            {
                Logos4Lib.LogosLauncher tLauncher = new Logos4Lib.LogosLauncher();
                if (tLauncher.Application != null)
                    if (tLauncher.Application.ApiVersion >= 1)
                    {
                        bReturn = true;
                    }
            }
            catch
            {
            }
            return bReturn;
        }

        /// <summary>
        /// Maps a case-insensitive code to its module list, so "grk" returns gResourcesGRK. The
        /// module's own list is returned, so adding to it changes shared state. An unrecognized
        /// code, including "DC", returns a new empty list. A null code throws inside the try and
        /// also returns that empty list.
        /// </summary>
        public List<string> GetResourcesSourceTexts(string tText)
        {
            List<string> tStrings = new List<string>();
            try
            {
                switch (tText.ToUpper())
                {
                    case "HEB":
                        tStrings = LogosModule.gResourcesHEB;
                        break;
                    case "ARM":
                        tStrings = LogosModule.gResourcesARM;
                        break;
                    case "GRK":
                        tStrings = LogosModule.gResourcesGRK;
                        break;
                    case "LXX":
                        tStrings = LogosModule.gResourcesLXX;
                        break;
                    case "SYR":
                        tStrings = LogosModule.gResourcesSYR;
                        break;
                    case "OTH":
                        tStrings = LogosModule.gResourcesOTH;
                        break;
                }
            }
            catch
            {
            }
            return tStrings;
        }

        /// <summary>
        /// Stores the caller's list object itself as the module list. Unrecognized or null codes
        /// change nothing. The change reaches settings only when SaveDataVersion3 later calls
        /// SaveData.
        /// </summary>
        public void SetResourcesSourceTexts(string tText, List<string> tList)
        {
            try
            {
                switch (tText.ToUpper())
                {
                    case "HEB":
                        LogosModule.gResourcesHEB = tList;
                        break;
                    case "ARM":
                        LogosModule.gResourcesARM = tList;
                        break;
                    case "GRK":
                        LogosModule.gResourcesGRK = tList;
                        break;
                    case "LXX":
                        LogosModule.gResourcesLXX = tList;
                        break;
                    case "SYR":
                        LogosModule.gResourcesSYR = tList;
                        break;
                    case "OTH":
                        LogosModule.gResourcesOTH = tList;
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Appends a code for each settings file found in SettingsDirectory. HEB7.SSF adds both HEB
        /// and ARM, and each of the other files adds one code. OTH is never added here.
        /// </summary>
        private void GetAvailableSourceTexts()
        {
            var iniFile = Path.Combine(ScrTextCollection.SettingsDirectory, "HEB7.SSF");
            if (File.Exists(iniFile))
            {
                LogosModule.gSourceTextList.Add("HEB");
                LogosModule.gSourceTextList.Add("ARM");
            }
            iniFile = Path.Combine(ScrTextCollection.SettingsDirectory, "GRK7.SSF");
            if (File.Exists(iniFile))
            {
                LogosModule.gSourceTextList.Add("GRK");
            }
            iniFile = Path.Combine(ScrTextCollection.SettingsDirectory, "LXX7.SSF");
            if (File.Exists(iniFile))
            {
                LogosModule.gSourceTextList.Add("LXX");
            }
            iniFile = Path.Combine(ScrTextCollection.SettingsDirectory, "SYR7.SSF");
            if (File.Exists(iniFile))
            {
                LogosModule.gSourceTextList.Add("SYR");
            }
        }

        /// <summary>
        /// Builds "book name chapter:verse" from Canon.BookNumberToName and the reference's
        /// numbers. For example, chapter 3, verse 16 gives "&lt;name&gt; 3:16". That text is parsed
        /// with the application's "Bible" data type and navigated to. Null or invalid references, a
        /// non-running application, and any failure all do nothing.
        /// </summary>
        public void SendReference(VerseRef tRef)
        {
            try
            {
                if (tRef != null && tRef.Valid)
                {
                    var tRefString = Canon.BookNumberToName(tRef.BookNum);
                    tRefString = tRefString + " " + tRef.Chapter + ":" + tRef.Verse;
                    Logos4Lib.LogosLauncher tLauncher = new Logos4Lib.LogosLauncher();
                    if (tLauncher.Application != null)
                    {
                        var theNavigationRequest = tLauncher.Application.CreateNavigationRequest();
                        var tReference = tLauncher.Application.DataTypes.GetDataType("Bible").ParseReference(tRefString);
                        theNavigationRequest.reference = tReference;
                        tLauncher.Application.Navigate(theNavigationRequest);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Splits the ID set on '|' and sends one headword navigation for each non-blank ID. The
        /// same request object is reused, and its fields are overwritten before each Navigate. For
        /// example, " a | b " sends two requests. A blank ID set returns before the launcher is
        /// created.
        /// </summary>
        public void SendHeadWord(string tResourceIDSet, string tWord, string tText)
        {
            tResourceIDSet = tResourceIDSet.Trim();
            if (string.IsNullOrEmpty(tResourceIDSet))
            {
                return;
            }

            try
            {
                var tResourceIDs = tResourceIDSet.Split(new char[] {'|'});
				var tLauncher = new Logos4Lib.LogosLauncher();
                if (tLauncher.Application != null)
                {
                    var theNavigationRequest = tLauncher.Application.CreateNavigationRequest();
                    foreach (string t in tResourceIDs)
                    {
                        var tResID = t.Trim();
                        tWord = tWord.Trim();
                        // A blank word skips every ID. Because each ID has its own try, a failure
                        // on one ID, including a null tText, does not stop the others.
                        if ((!string.IsNullOrEmpty(tResID)) & (!string.IsNullOrEmpty(tWord)))
                          try
                          {
                            // The language follows the source-text code: HEB and ARM give "he",
                            // GRK, LXX and DC give "el", SYR gives "sy", and any other code keeps
                            // "en".
                            var tLang = "en";
                            switch (tText.ToUpper())
                            {
                              case "HEB":
                              case "ARM":
                                tLang = "he";
                                break;
                              case "GRK":
                              case "LXX":
                              case "DC":
                                tLang = "el";
                                break;
                              case "SYR":
                                tLang = "sy";
                                break;
                            }

                            theNavigationRequest.ResourceId = tResID;
                            theNavigationRequest.HeadwordLanguage = tLang;
                            theNavigationRequest.Headword = tWord;
                            tLauncher.Application.Navigate(theNavigationRequest);
                          }
                          catch
                          {
                          }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Used to check for references valid in version 3
        /// </summary>
        public void CheckDataVersion3()
        {
            // Only HEB, GRK, SYR and OTH are checked. The ini import runs only when all four are
            // empty, so lists loaded from settings take precedence over the file.
            var bHasStuff = false;
            if (LogosModule.gResourcesHEB != null && LogosModule.gResourcesHEB.Count > 0)
            {
                bHasStuff = true;
            }
            if (LogosModule.gResourcesGRK != null && LogosModule.gResourcesGRK.Count > 0)
            {
                bHasStuff = true;
            }
            if (LogosModule.gResourcesSYR != null && LogosModule.gResourcesSYR.Count > 0)
            {
                bHasStuff = true;
            }
            if (LogosModule.gResourcesOTH != null && LogosModule.gResourcesOTH.Count > 0)
            {
                bHasStuff = true;
            }
            if (!bHasStuff)
            {
                // This ScrText is created only to read its SettingsDirectory.
                var t1 = new ScrText();
                var sDir = t1.SettingsDirectory;
                var iniFile = Path.Combine(sDir, "Libronix.ini");
                if (File.Exists(iniFile))
                {
                    var sr = new StreamReader(iniFile);
                    // Each trimmed line is matched against its prefix with a case-sensitive
                    // ordinal test, and the result goes to one list: \heb to HEB, \grk to GRK,
                    // \syr to SYR, \eng to OTH. Other lines are ignored.
                    while (!sr.EndOfStream)
                    {
						var tLine = sr.ReadLine().Trim();
                        if (!string.IsNullOrEmpty(tLine) && tLine.Length > 5)
                        {
                            // Lines look like "\heb id": Substring(5) drops the four-character tag
                            // and one separator. Lines too short to hold an id are skipped.
                            if (tLine.IndexOf(@"\heb", StringComparison.Ordinal) == 0)
                            {
                                LogosModule.gResourcesHEB.Add(tLine.Substring(5));
                            }
                            else if (tLine.IndexOf(@"\grk", StringComparison.Ordinal) == 0)
                            {
                                LogosModule.gResourcesGRK.Add(tLine.Substring(5));
                            }
                            else if (tLine.IndexOf(@"\syr", StringComparison.Ordinal) == 0)
                            {
                                LogosModule.gResourcesSYR.Add(tLine.Substring(5));
                            }
                            else if (tLine.IndexOf(@"\eng", StringComparison.Ordinal) == 0)
                            {
                                LogosModule.gResourcesOTH.Add(tLine.Substring(5));
                            }
                        }
                    }
                    // Closed after the last line has been read.
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// Used to save custom data
        /// </summary>
        public void SaveDataVersion3()
        {
            // Persists all module lists through LogosModule.SaveData, not only lists imported from
            // the version-3 file.
            LogosModule.SaveData();
        }
    }
}
