using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;
using NetLoc;
using Utilities;

namespace Synozo.BiblicalTerms
{
    /// <summary>
    /// A struct like class to hold information that uniquely identifies a user list.
    /// This is also used as a parameter string to identify which biblical terms list
    /// is to be displayed in a particular panel when translation notes are examined
    /// in this session, or next session. These are the user lists that Synozo knows
    /// about. Built in lists are identified by their <see cref="ListType"/>.
    /// 
    /// Use <see cref="ParameterString"/> to convert these to and from the string sent
    /// to the displayed panels. 
    /// </summary>
    public sealed class BiblicalTermsInfo
    {
        /// <summary>
        /// The "major" list of biblical terms, file name "BiblicalTerms.xml"
        /// </summary>
        public const string majorTermsFileName = "BiblicalTerms.xml";

        /// <summary>
        /// The "all" list of biblical terms, file name "AllBiblicalTerms.xml"
        /// </summary>
        public const string allTermsFileName = "AllBiblicalTerms.xml";

        /// <summary>
        /// The Pt6 list of biblical terms, file name "BiblicalTermsP6NT.xml"
        /// </summary>
        public const string pt6FileName = "BiblicalTermsP6NT.xml";

        /// <summary>
        /// My user list of biblical terms, file name "MyBiblicalTerms.xml"
        /// </summary>
        public const string myTermsFileName = "MyBiblicalTerms.xml";

        /// <summary>
        /// The project list of biblical terms, file name "ProjectBiblicalTerms.xml"
        /// </summary>
        public const string projectTermsFileName = "ProjectBiblicalTerms.xml";

        /// <summary>
        /// The check list of numbers in the NT, file name "Numbers.xml"
        /// </summary>
        public const string numbersFileName = "Numbers.xml";

        /// <summary>
        /// The check list of references to younger/older siblings in the NT, file name "YoungerOlderSibling.xml"
        /// </summary>
        public const string youngerOlderFileName = "YoungerOlderSibling.xml";

        /// <summary>
        /// The check list of references to inclusive/exclusive pronouns in the NT, file name "InclusiveExclusiveWe.xml"
        /// </summary>
        public const string weFilename = "InclusiveExclusiveWe.xml";

        /// <summary>
        /// Text used to separate information in <see cref="ParameterString"/>.
        /// </summary>
        private const char settingsSplitter = ':';

        /// <summary>
        /// The ScrText this info struct is associated with,
        /// </summary>
        private readonly ScrText scrText;

        /// <summary>
        /// The name of the ScrText this info struct is associated with,
        /// e.g. <seealso cref="ScrText.Name"/>.
        /// </summary>
        private readonly string scrTextName;

        /// <summary>
        /// The file name of the biblical terms list.
        /// It would not normally contain a <see cref="Path.DirectorySeparatorChar"/> or
        /// <see cref="Path.AltDirectorySeparatorChar"/>.
        /// It does contain a file name extension.
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// The user list type.
        /// </summary>
        private readonly Enum<BiblicalTermsListType> listType;

        /// <summary>
        /// Directory where lists are found in build.
        /// </summary>
        private static readonly string dataPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// From build directory get to lists sub directory.
        /// </summary>
        private static readonly string listPath = Path.Combine("BiblicalTerms", "Lists");

        /// <summary>
        /// Directory containing all built in lists.
        /// </summary>
        public static readonly string factoryFullListPath = Path.Combine(dataPath, listPath);

        // Cached caption string. If the caption string is empty or null and has not had a
        // value assigned then it will be loaded from the file.
        private string displayString;

        // Cached Description string. If Description string is empty or null and has not
        // had a value assigned then it will be loaded from the file.
        private string descriptionString;

        private static readonly Regex getDescriptionRegex = new Regex("<Description>(?<desc>.*)</Description>");

        private static readonly Regex getCaptionRegex = new Regex("<Caption>(?<cap>.*)</Caption>");

        /// <summary>
        /// Create an info struct to identify a user list.
        /// </summary>
        /// <param name="fileName">
        /// The file name or path and file name for the biblical terms list. The type will use
        /// the <paramref name="scrText"/> to aid in completing the full path name.
        /// When converting <seealso cref="BiblicalTermsInfo"/> to a parameter string
        /// the <see cref="BiblicalTermsInfo.FileName"/> will store only the file name here with any path.
        /// </param>
        /// <param name="scrText">
        /// The ScrText this info struct is associated with. Can be null meaning there is no ScrText
        /// associated with this list type.
        /// </param>
        public BiblicalTermsInfo(string fileName, ScrText scrText)
            : this(fileName, scrText, BiblicalTermsListType.Unknown)
        {
        }

        /// <summary>
        /// Create an info struct to identify a user list.
        /// </summary>
        /// <param name="fileName">
        /// The file name or path and file name for the biblical terms list. The type will use
        /// the <paramref name="scrText"/> and <paramref name="listType"/> to aid in completing the
        /// full names. When converting <seealso cref="BiblicalTermsInfo"/> to a parameter string
        /// the <see cref="BiblicalTermsInfo.FileName"/> will store only the file name here with any path.
        /// </param>
        /// <param name="scrText">
        /// The ScrText this info struct is associated with. Can be null meaning there is no ScrText
        /// associated with this List type.
        /// </param>
        /// <param name="listType">The type of list.</param>
        public BiblicalTermsInfo(string fileName, ScrText scrText, Enum<BiblicalTermsListType> listType)
        {
            this.fileName = fileName ?? "";
            this.scrText = scrText;
            scrTextName = scrText == null ? "" : scrText.Name;
            this.listType = listType;
        }

        /// <summary>
        /// Create an info struct to identify a user list.
        /// </summary>
        /// <param name="btSettingsString"> A specially formatted string created e.g. by
        /// <see cref="ParameterString"/> that contains all the information about this user list,
        /// including both the <seealso cref="scrTextName"/> and <seealso cref="fileName"/>.</param>
        public BiblicalTermsInfo(string btSettingsString)
        {
            // the string should have easily recognisible divisions, e.g. a colon(:) may separate the different parts of the string.
            var splitString = btSettingsString.Split(new[] { settingsSplitter }, 3);

            if (splitString.Length > 0 && !string.IsNullOrEmpty(splitString[0]))
            {
                listType = new Enum<BiblicalTermsListType>(splitString[0]);
            }
            else
            {
                listType = BiblicalTermsListType.Major;
            }

            if (splitString.Length > 1 && !string.IsNullOrEmpty(splitString[1]))
            {
                scrTextName = splitString[1];
                scrText = ScrTextCollection.Find(scrTextName);
            }

            if (splitString.Length > 2 && !string.IsNullOrEmpty(splitString[2]))
            {
                fileName = splitString[2];
            }
        }

        /// <summary>
        /// Get the name of the ScrText. If there is no ScrText it will return "";
        /// </summary>
        public string ScrTextName
        {
            get
            {
                return scrTextName;
            }
        }

        /// <summary>
        /// Get the user list type.
        /// </summary>
        public Enum<BiblicalTermsListType> ListType
        {
            get
            {
                if (listType != BiblicalTermsListType.Unknown)
                {
                    return listType;
                }

                switch (fileName)
                {
                    case numbersFileName:
                    case youngerOlderFileName:
                    case weFilename:
                        return BiblicalTermsListType.CheckList;

                    case majorTermsFileName:
                        return BiblicalTermsListType.Major;

                    case allTermsFileName:
                        return BiblicalTermsListType.All;

                    case pt6FileName:
                        return BiblicalTermsListType.Pt6;

                    case myTermsFileName:
                        return BiblicalTermsListType.My;

                    case projectTermsFileName:
                        return BiblicalTermsListType.Project;

                    default:
                        return BiblicalTermsListType.Unknown;
                }
            }
        }

        /// <summary>
        /// The absolute and fully qualified path of this list, used to load/write this list.
        /// </summary>
        /// <exception cref="InvalidOperationException">if there is a list type and list file 
        /// that can not work with or there is no list type and no list file.</exception>
        public string FullPath
        {
            get
            {
                var type = ListType;

                if (type == BiblicalTermsListType.All)
                {
                    return Path.Combine(factoryFullListPath, allTermsFileName);
                }

                if (type == BiblicalTermsListType.Major)
                {
                    return Path.Combine(factoryFullListPath, majorTermsFileName);
                }

                if (type == BiblicalTermsListType.Pt6)
                {
                    return Path.Combine(factoryFullListPath, pt6FileName);
                }

                if (type == BiblicalTermsListType.My)
                {
                    return Path.Combine(ScrTextCollection.SettingsDirectory, myTermsFileName);
                }

                if (type == BiblicalTermsListType.Project)
                {
                    if (scrText == null)
                    {
                        throw new InvalidOperationException("Can not get the full path of a Project Biblical Terms without a ScrText name");
                    }

                    return Path.Combine(scrText.Directory, projectTermsFileName);
                }

                if (type == BiblicalTermsListType.OtherProject)
                {
                    if (scrText == null)
                    {
                        throw new InvalidOperationException("Can not get the full path of a Other Project Biblical Terms without a ScrText name");
                    }

                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new InvalidOperationException("Can not get the full path of a Other Project Biblical Terms without a file name");
                    }

                    return Path.Combine(scrText.Directory, fileName);
                }

                if (type == BiblicalTermsListType.OtherUser)
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new InvalidOperationException("Can not get the full path of a Other User Biblical Terms without a file name");
                    }

                    return Path.Combine(ScrTextCollection.SettingsDirectory, fileName);
                }

                if (type == BiblicalTermsListType.CheckList)
                {
                    if (string.IsNullOrEmpty(fileName))
                    {
                        throw new InvalidOperationException("Can not get the full path of a Check List Biblical Terms without a file name");
                    }

                    return Path.Combine(factoryFullListPath, fileName);
                }

                throw new InvalidOperationException("Can not get path for list type " + type);
            }
        }

        /// <summary>
        /// The file name without its path, suitable for displaying in a GUI.
        /// </summary>
        /// <exception cref="InvalidOperationException">if there is a list type and list file 
        /// that can not work with or there is no list type and no list file.</exception>
        public string FileName
        {
            get
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    return fileName;
                }

                var type = ListType;

                if (type == BiblicalTermsListType.All)
                {
                    return allTermsFileName;
                }

                if (type == BiblicalTermsListType.Major)
                {
                    return majorTermsFileName;
                }

                if (type == BiblicalTermsListType.Pt6)
                {
                    return pt6FileName;
                }

                if (type == BiblicalTermsListType.My)
                {
                    return myTermsFileName;
                }

                if (type == BiblicalTermsListType.Project)
                {
                    return projectTermsFileName;
                }

                if (type == BiblicalTermsListType.OtherProject)
                {
                    throw new InvalidOperationException("Can not guess the file name of an Other Project Biblical Terms");
                }

                if (type == BiblicalTermsListType.OtherUser)
                {
                    throw new InvalidOperationException("Can not guess the file name of an Other User Biblical Terms");
                }

                if (type == BiblicalTermsListType.CheckList)
                {
                    throw new InvalidOperationException("Can not guess the file name of a Check List Biblical Terms");
                }

                throw new InvalidOperationException("Can not get file name for list type " + type);
            }
        }

        /// <summary>
        /// Display one of these user lists.
        /// </summary>
        /// <returns>The display string for this user list.</returns>
        public string Display
        {
            get
            {
                var type = ListType;

                if (type == BiblicalTermsListType.Major)
                {
                    return Localizer.Str("Major Biblical Terms");
                }

                if (type == BiblicalTermsListType.All)
                {
                    return Localizer.Str("All Biblical Terms");
                }

                if (type == BiblicalTermsListType.Pt6)
                {
                    return Localizer.Str("NT Key Biblical Terms (SOLTATRO)");
                }

                if (type == BiblicalTermsListType.My)
                {
                    return Localizer.Str("My Biblical Terms");
                }

                if (type == BiblicalTermsListType.Project)
                {
                    return String.Format(Localizer.Str("{0} Project Biblical Terms"), ScrTextName);
                }

                if (type == BiblicalTermsListType.CheckList)
                {
                    switch (FileName)
                    {
                        case numbersFileName:
                            return Localizer.Str("Numbers");

                        case youngerOlderFileName:
                            return Localizer.Str("Younger/Older Siblings");

                        default:
                            return Localizer.Str("Inclusive/Exclusive Pronouns");
                    }
                }

                if (displayString == null)
                {
                    LoadDescriptionAndCaptionFromFile();
                }

                return string.IsNullOrEmpty(displayString) ? Path.GetFileNameWithoutExtension(FileName) : displayString;
            }
        }

        /// <summary>
        /// Get a <see langword="string"/> to identify the list identified by this
        /// info struct. Use this parameter string to translate this list later.
        /// </summary>
        public string ParameterString
        {
            get
            {
                return ListType + ":" + ScrTextName + ":" + FileName;
            }
        }

        /// <summary>
        /// Get a description to display for this info struct.
        /// </summary>
        /// <param name="currentScrTextName">The name of the project currently in use.</param>
        /// <returns>a describing string</returns>
        public string GetDescription(string currentScrTextName)
        {
            var type = ListType;

            if (type == BiblicalTermsListType.Major)
            {
                return Localizer.Str("A list of important Greek, Hebrew, and Aramaic words. This is the only list with glosses available in languages other than English. For the New Testament, there are more than 1,500 terms and 200 additional senses of meaning for the terms. Terms are classified by category and semantic domain.");
            }

            if (type == BiblicalTermsListType.All)
            {
                return Localizer.Str("A comprehensive list of every Greek, Hebrew, and Aramaic word that occurs 500 times or less. For the New Testament, there are more than 5000 words. The words in this list do not have senses, categories, or semantic domains.");
            }

            if (type == BiblicalTermsListType.Pt6)
            {
                return Localizer.Str("A list of concepts in the New Testament that have particular theological importance for translators. There are more than 100 terms divided into about 800 senses. This is the list that came with Synozo 6. You must use this list if you have entered renderings in Synozo 6 and you wish to access them in Synozo 7.");
            }

            if (type == BiblicalTermsListType.My)
            {
                return Localizer.Str("An obsolete list from Synozo 7.3 that is superceded by Project Biblical Terms.");
            }

            if (type == BiblicalTermsListType.Project)
            {
                var myProject = ScrTextName;

                if (myProject == currentScrTextName)
                {
                    return Localizer.Str("A custom list of biblical terms to which the project administrator can add terms from one or more built-in lists.");
                }
                return string.Format(Localizer.Str("A custom list of biblical terms to which the {0} project administrator" +
                                                   " has added terms from one or more built-in lists. If you select this item you will see only" +
                                                   " these terms BUT the renderings for these terms will still be taken from the {1} project," +
                                                   " not the {0} project."), myProject, currentScrTextName);
            }

            if (type == BiblicalTermsListType.CheckList)
            {
                switch (FileName)
                {
                    case numbersFileName:
                        return Localizer.Str("A list of verses in the New Testament containing a number or a measurement. For example, Matthew 14:20: \"And they took up twelve baskets full of the broken pieces left over.\"");

                    case weFilename:
                        return Localizer.Str("A list of verses in the New Testament containing inclusive or exclusive use of pronouns. Inclusive" +
                                             " pronouns are when the speaker includes the person addressed. For example, the Sadduccees' words" +
                                             " to Jesus in Matthew 22:24: \"Moses told us\". Exclusive pronouns are when the speaker excludes" +
                                             " the person addressed. For example, the disciples words to Jesus in Matthew 13:36: \"Explain to" +
                                             " us the parable\".");

                    default:
                        return Localizer.Str("A list of verses in the New Testament containing sibling relationships. For example, Jesus' words in John 11:23: \"Your brother will rise again.\"");
                }
            }

            if (descriptionString == null)
            {
                LoadDescriptionAndCaptionFromFile();
            }

            return string.IsNullOrEmpty(descriptionString) ? Localizer.Str("No further description available.") : descriptionString;
        }

        /// <summary>
        /// Returns a hash code based on the full path of the list.
        /// </summary>
#if CS_50
        [SuppressMessage("Gendarme.Rules.Performance", "OverrideGetHashCodeMustBeCorrectRule", Justification = "..")]
#endif
        public override int GetHashCode()
        {
            return FullPath.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param>
#if CS_50
        [SuppressMessage("Gendarme.Rules.Correctness", "OverrideWithDifferentVisibilityIsUnverifiableRule", Justification = "..")]
#endif
        public override bool Equals(object obj)
        {
            var st1 = obj as string;
            if (st1 != null)
            {
                return st1 == FullPath;
            }

            var st2 = obj as BiblicalTermsInfo;
            if (st2 != null)
            {
                return st2.FullPath == FullPath;
            }

            return false;
        }

        /// <summary>
        /// Returns a String that represents the current Object
        /// </summary>
        /// <returns>The current Object in String format</returns>
#if CS_50
        [SuppressMessage("Gendarme.Rules.NamingConventions", "OverrideMethodsCallSubclassExtensionsRule", Justification = "..")]
#endif
        public override string ToString()
        {
            return Display;
        }

        /// <summary>
        /// Load the description and the caption from the list file.
        /// </summary>
        private void LoadDescriptionAndCaptionFromFile()
        {
            string lookThrough;

            try
            {
                lookThrough = File.ReadAllText(FullPath);
            }
            catch
            {
                lookThrough = null;
            }

            descriptionString = lookThrough == null ? "" : GetDescriptionInStr(lookThrough);
            displayString = lookThrough == null ? "" : GetCaptionInStr(lookThrough);
        }

        /// <summary>
        /// Return the description from the string
        /// </summary>
#if CS_50
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "Only one known way to do it, here's the function so others can use it.")]
#endif
        private static string GetDescriptionInStr(string fileDump)
        {
            Match m = getDescriptionRegex.Match(fileDump);

            if (!m.Success)
            {
                return "";
            }

            return m.Groups["desc"].Value;
        }

        /// <summary>
        /// Return the caption from the string
        /// </summary>
#if CS_50
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic",
            Justification = "Only one known way to do it, here's the function so others can use it.")]
#endif
        private static string GetCaptionInStr(string fileDump)
        {
            Match m = getCaptionRegex.Match(fileDump);

            if (!m.Success)
            {
                return "";
            }

            return m.Groups["cap"].Value;
        }
    }

    /// <summary>
    /// Represents the types of biblical terms lists.
    /// </summary>
    public sealed class BiblicalTermsListType : EnumType
    {
        /// <summary>
        /// A private constructor to prevent this class from being initialized with
        /// invalid values. That is all constructed values will match the static ones
        /// below and therefore be valid.
        /// </summary>
        private BiblicalTermsListType()
        {
        }

        /// <summary>
        /// A built in list, loaded from <see cref="BiblicalTermsInfo.majorTermsFileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> Major = new Enum<BiblicalTermsListType>("Major");

        /// <summary>
        /// A built in list, loaded from <see cref="BiblicalTermsInfo.allTermsFileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> All = new Enum<BiblicalTermsListType>("All");

        /// <summary>
        /// A built in list, loaded from <see cref="BiblicalTermsInfo.pt6FileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> Pt6 = new Enum<BiblicalTermsListType>("Pt6");

        /// <summary>
        /// A user list, loaded from <see cref="BiblicalTermsInfo.myTermsFileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> My = new Enum<BiblicalTermsListType>("My");

        /// <summary>
        /// A user list, loaded from <see cref="BiblicalTermsInfo.fileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> OtherUser = new Enum<BiblicalTermsListType>("OtherUser");

        /// <summary>
        /// A user list with a special relationship to a particular project, loaded from
        /// <see cref="BiblicalTermsInfo.projectTermsFileName"/> in the <see cref="ScrText"/>
        /// directory whose name is in <see cref="BiblicalTermsInfo.scrTextName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> Project = new Enum<BiblicalTermsListType>("Project");

        /// <summary>
        /// A user list with a special relationship to a particular project, loaded from
        /// <see cref="BiblicalTermsInfo.fileName"/> in the <see cref="ScrText"/> directory
        /// whose name is in <see cref="BiblicalTermsInfo.scrTextName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> OtherProject = new Enum<BiblicalTermsListType>("OtherProject");

        /// <summary>
        /// Check lists of verses loaded from a check list file e.g. <see cref="BiblicalTermsInfo.numbersFileName"/>.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> CheckList = new Enum<BiblicalTermsListType>("CheckList");

        /// <summary>
        /// The user list from an unknown (invalid) source. The manifestation of such a user list
        /// will typically not work in any way.
        /// </summary>
        public static readonly Enum<BiblicalTermsListType> Unknown = new Enum<BiblicalTermsListType>("Unknown");
    }

    /// <summary>
    /// Helper methods to classify <see cref="BiblicalTermsListType"/> values.
    /// </summary>
    public static class BiblicalTermsListTypeExtensions
    {
        /// <summary>
        /// Determines if the list type is one of them that the user has to create and
        /// therefore manage for themselves. The list types this applies to are
        /// <see cref="BiblicalTermsListType.My"/> and
        /// <see cref="BiblicalTermsListType.OtherUser"/>.
        /// </summary>
        /// <param name="listType">The enum to determine the value of.</param>
        /// <returns>
        /// true if the list type is one of these ones created by the user and for the
        /// user, false otherwise.
        /// </returns>
        public static bool IsUserList(this Enum<BiblicalTermsListType> listType)
        {
            return listType == BiblicalTermsListType.My
                || listType == BiblicalTermsListType.OtherUser;
        }

        /// <summary>
        /// Determines if the list type is one of the built in lists. The list types this applies to are
        /// <see cref="BiblicalTermsListType.All"/>, <see cref="BiblicalTermsListType.Major"/>,
        /// <see cref="BiblicalTermsListType.Pt6"/> and <see cref="BiblicalTermsListType.CheckList"/>.
        /// </summary>
        /// <param name="listType">The enum to determine the value of.</param>
        /// <returns>
        /// true if the list type is one of those that match <see cref="BiblicalTermsInfo.factoryFullListPath"/>,
        /// false otherwise.
        /// </returns>
        public static bool IsFactoryList(this Enum<BiblicalTermsListType> listType)
        {
            return listType == BiblicalTermsListType.All
                || listType == BiblicalTermsListType.Major
                || listType == BiblicalTermsListType.Pt6
                || listType == BiblicalTermsListType.CheckList;
        }

        /// <summary>
        /// Determines if the list type is one of them that belongs to a particular project.
        /// The list types this applies to are
        /// <see cref="BiblicalTermsListType.Project"/> and
        /// <see cref="BiblicalTermsListType.OtherProject"/>.
        /// </summary>
        /// <param name="listType">The enum to determine the value of.</param>
        /// <returns>
        /// true if the list type is one of these ones created by the user and for a
        /// particular project, false otherwise.
        /// </returns>
        public static bool IsProjectList(this Enum<BiblicalTermsListType> listType)
        {
            return listType == BiblicalTermsListType.Project
                || listType == BiblicalTermsListType.OtherProject;
        }
    }
}
