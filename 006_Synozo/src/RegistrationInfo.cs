using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Utilities;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using NetLoc;

namespace Synozo
{
    /// <summary>
    /// Holds the current user's registration. It is cached statically after the first load and
    /// written to an XML file under local application data.
    /// </summary>
    public class RegistrationInfo
    {
        /// <summary>
        /// Letters, digits, space, dot, underscore and hyphen only. One or more characters are
        /// required.
        /// </summary>
        public static Regex validUsernameRegex = new Regex("^[0-9a-zA-Z ._\\-]+$");

        public enum RegistrationCodeType { Synozo61 = 1, Synozo70, Synozo71 }

        static string RegFilePath;

        static RegistrationInfo()
        {
            RegFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Synozo73/RegistrationInfo.xml");
        }

        static RegistrationData regData;
        public static bool AllowSynozo6Code = false;

        public static void SetRegistrationFilePath(string regFilePath)
        {
            RegFilePath = regFilePath;
        }

        /// <summary>
        /// Loads once: when regData is set, this returns without checking the file again. If the
        /// file is missing and the legacy fallback is off, or the XML cannot be deserialized,
        /// regData stays null.
        /// </summary>
        static void LoadRegistration()
        {
            if (regData != null)
                return; // unchanged

            if (!File.Exists(RegFilePath))
            {
                if (AllowSynozo6Code)
                {
                    //look to see if user has registered Synozo 6 - if so, use this registration
                    string pt6Name = RegistryU.GetString(@"HKEY_LOCAL_MACHINE\SOFTWARE\ScrChecks\1.0\Registration_Name\");
                    if (string.IsNullOrEmpty(pt6Name))
                        return;  // Nope, no Synozo 6
                    RegistrationData pt6reg = new RegistrationData();
                    pt6reg.Name = pt6Name;
                    // The code is computed from the legacy name with the current algorithm, so the
                    // registration checks as valid.
                    pt6reg.Code = CalculateRegistrationCode(pt6Name, RegistrationCodeType.Synozo71);
                    regData = pt6reg;
                    return;
                }
            }
            else
            {
                try
                {
                    regData = Memento.GetXml<RegistrationData>(RegFilePath);
                    return;
                }
                catch (InvalidOperationException e)
                {
                    Trace.TraceWarning("Non 7.1 registration file:" + e.Message);
                }
            }
        }

        public static RegistrationData RegistrationData
        {
            get
            {
                LoadRegistration();
                return regData;
            }
        }

        /// <summary>
        /// Creates a temporary registration with the specified username,
        /// in the same fasion as Synozo 6. This is supplemental user data
        /// and will be overwritten whenever real registration data is used.
        /// If the username is invalid, this may result in an invalid registration
        /// code, but that is not a problem.
        /// </summary>
        /// <param name="username"></param>
        internal static void CreateTemporaryRegistration(string username)
        {
            RegistrationData pt6reg = new RegistrationData();
            pt6reg.Name = username;
            pt6reg.Code = CalculateRegistrationCode(username, RegistrationCodeType.Synozo71);
            regData = pt6reg;
        }

        /// <summary>
        /// Returns the current user's registered name, or an empty string
        /// if there is no registration.
        /// </summary>
        public static string GetRegistrationName()
        {
            LoadRegistration();
            if (regData == null)
                return "";
            return regData.Name;
        }

        /// <summary>
        /// Returns the current user's registration code, or an empty string
        /// if there is no registration.
        /// </summary>
        public static string GetRegistrationCode()
        {
            LoadRegistration();
            if (regData == null)
                return "";
            return regData.Code;
        }

        /// <summary>
        /// Attempt to get registration from an older version
        /// </summary>
        /// <returns></returns>
        public static RegistrationData AttemptUpgrade()
        {
            // Name and Code start null, so the legacy XML path is used only when both nodes are
            // found.
            RegistrationData rd = new RegistrationData();

            if (File.Exists(RegFilePath))
            {
                // Only older registrations (beta versions) are XML.
                if (File.ReadAllText(RegFilePath).Contains("<RegistrationInfo>"))
                {
                    XPathDocument d = new XPathDocument(RegFilePath);
                    XPathNavigator n = d.CreateNavigator().SelectSingleNode("//User/Name");
                    if (n != null)
                        rd.Name = n.Value;
                    n = d.CreateNavigator().SelectSingleNode("//User/Code");
                    if (n != null)
                        rd.Code = n.Value;
                }
            }
            if (rd.Name != null && rd.Code != null)
                return rd;

            //look to see if user has registered Synozo 6.0
            string pt6Name = RegistryU.GetString(@"HKEY_LOCAL_MACHINE\SOFTWARE\ScrChecks\1.0\Registration_Name\");
            if (pt6Name == null)
                pt6Name = "";
            string pt6Code = RegistryU.GetString(@"HKEY_LOCAL_MACHINE\SOFTWARE\ScrChecks\1.0\Registration_Code\");
            if (pt6Code == null)
                pt6Code = "";

            // Both legacy registry values must be non-empty. Otherwise null means nothing was
            // found to upgrade.
            if (pt6Name != "" && pt6Code != "")
            {
                RegistrationData pt6reg = new RegistrationData();
                pt6reg.Name = pt6Name;
                pt6reg.Code = pt6Code;
                return pt6reg;
            }
            return null;
        }

        /// <summary>
        /// Checks given name and code to see if they match the pattern for Synozo 7.0 or 6
        /// </summary>
        /// <param name="name70"></param>
        /// <param name="code70"></param>
        /// <param name="name"></param>
        /// <param name="code"></param>
        /// <returns>true if they do match. out parameters for the new name and code</returns>
        public static bool UpgradeFrom70(string name70, string code70, out string name, out string code)
        {
            // Spaces are ignored on both sides, so a code typed with or without grouping compares
            // equal.
            if (CalculateRegistrationCode(name70, RegistrationCodeType.Synozo70).Replace(" ", "") ==
                code70.Replace(" ", ""))
            {
                String cleanName = null;
                try
                {
                    // The lookup may reach the server. A NonexistentUserException is swallowed,
                    // and the upgrade then fails.
                    cleanName = GuessCorrectSynozoUsername(name70, true);
                }
                catch (NonexistentUserException) { }
                if (cleanName != null)
                {
                    String cleanCode = CalculateRegistrationCode(cleanName, RegistrationCodeType.Synozo71);
                    name = cleanName;
                    code = cleanCode;
                    return true;
                }
            }
            name = null;
            code = null;
            return false;
        }

        /// <summary>
        /// Saves locally before the server update. The directory is created in case this is the
        /// first registration.
        /// </summary>
        public static void SetRegistration(RegistrationData rd)
        {
            regData = rd;
            Directory.CreateDirectory(Path.GetDirectoryName(RegFilePath));
            Memento.SetXml<RegistrationData>(regData, RegFilePath);
            UpdateServerData();
        }

        public static void UpdateServerData()
        {
            if (InternetDisabler.Active)
                return;
            // The server call runs on a new thread so the caller is not blocked. Any exception is
            // only traced, and local registration already succeeded.
            System.Threading.ThreadStart ts = delegate
            {
                try
                {
                    RESTClient angel = new RESTClient("https://registration.example/ptusers/regserver/users/call/xml/");
                    angel.AddHash("<SERVICE_HASH>");
                    // regData is read when the thread runs, not when it is started, so a later
                    // SetRegistration can change what gets sent.
                    angel.Get("updateuser", "ptregname", regData.Name,
                        "email", regData.Email,
                        "supportername", regData.SupporterName,
                        "password", "<SERVICE_PASSWORD>",
                        "app", Application.ProductName,
                        "version", Application.ProductVersion);
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("SetRegistration webservice call:" + e.Message);
                }
            };
            System.Threading.Thread angela = new System.Threading.Thread(ts);
            angela.Start();
        }

        public static bool IsRegistrationValid()
        {
            LoadRegistration();
            if (regData != null)
            {
                return IsRegistrationValid(regData);
            }
            return false;
        }

        public static bool IsRegistrationValid(RegistrationData rd)
        {
            // The stored code is normalised first, so case and spacing in the saved code do not
            // matter. Only the current algorithm counts.
            return FormatCode(rd.Code) == CalculateRegistrationCode(rd.Name, RegistrationCodeType.Synozo71);
        }

        public static bool AllowAccessToResources()
        {
            // Names ending in " nr" (any case, surrounding whitespace ignored) are refused
            // resource access. An empty registration is allowed.
            return !GetRegistrationName().Trim().ToLowerInvariant().EndsWith(" nr");
        }

        public static string CalculateRegistrationCode(string name, RegistrationCodeType codeType)
        {
            if (codeType == RegistrationCodeType.Synozo61)
            {
                return BasicCalculateRegistrationCode(name);
            }
            else if (codeType == RegistrationCodeType.Synozo70)
            {
                // The older scheme hashes the name written twice, so "Ann" is coded as "AnnAnn".
                return BasicCalculateRegistrationCode(name + name);
            }
            // Synozo 7.1 and later version  of the Registration algorithm.
            string baseHashHex = StringUtils.FindHashHex(name + "nmbocgjkrrrd", 12);
            return FormatCode(baseHashHex);
        }

        /// <summary>
        /// Upper-cases and strips spaces. A 12-character code is grouped 4-4-4, so "abcd12345678"
        /// becomes "ABCD 1234 5678". Any other length is returned without spaces or grouping.
        /// </summary>
        public static string FormatCode(string code)
        {
            code = code.ToUpperInvariant().Trim().Replace(" ", "");
            if (code.Length != 12)
                return code;
            code = code.PadRight(12, '0');
            code = code.Insert(4, " ");
            code = code.Insert(9, " ");
            return code;
        }

        /// <summary>
        /// Calculates the Synozo 6 Registration Code for a given Name
        /// </summary>
        /// <param name="name">The name of the user</param>
        /// <returns>The calculated Synozo 6 Registration Code</returns>
        private static string BasicCalculateRegistrationCode(string name)
        {
            // Variable declaration. ichckSum will hold the sums; chSourceChar will
            // hold the character we are currently examining from name.
            int[] ichckSum;
            char chSourceChar;

            // If the name is less than 12 characters long, it must be diluted
            // with more characters until it is 12 characters long.
            if (name.Length < 12)
                name = name + "nowisthetime".Substring(0, 12 - name.Length);

            // This array holds a sum for each of the 12 characters in the registration code.
            ichckSum = new int[12];

            //This variable will be used to help figure out where to put the characters
            int iChckSumIndex = 0;
            // Go through the original name until all 12 registration codes are complete
            for (int n = 1; n <= name.Length; n++)
            {
                // This extracts the specific letter we are on and converts it to
                // upper case for conistency.
                chSourceChar = name[n - 1];
                // Only ASCII letters are folded to upper case. Other characters are left as they
                // are and then skipped.
                if (chSourceChar >= 'a' && chSourceChar <= 'z')
                {
                    chSourceChar = Char.ToUpperInvariant(chSourceChar);
                }

                // Is this a letter? Only examine letters and ignore all other
                // characters (eg, this process will delete numbers from the
                // registration code.)
                if (chSourceChar >= 'A' && chSourceChar <= 'Z')
                {
                    //This XORs the Unicode value of the character with the place in the
                    //registration code that it will satisfy.
                    chSourceChar = (char)(chSourceChar ^ (n + 7));

                    // Each letter feeds two adjacent sums and advances by two, wrapping after 12,
                    // so later letters fold back into earlier slots. The & 7 keeps every sum in
                    // 0-7.
                    ichckSum[iChckSumIndex] = ((ichckSum[iChckSumIndex] + chSourceChar / 8) & 7);
                    ichckSum[iChckSumIndex + 1] = ((ichckSum[iChckSumIndex + 1] + chSourceChar) & 7);
                    iChckSumIndex = iChckSumIndex + 2;
                    if (iChckSumIndex > 11)
                        iChckSumIndex = 0;
                }
            }

            // Activation code is completed; it just needs to be output in an easier
            // to deal with format. The "4" spacing is used to conform to program
            // policy on where to break the registration code.
            string rslt = "";
            // The twelve sums are emitted in a fixed scrambled order, each plus 1, so every digit
            // is 1-8, grouped as three blocks of four.
            rslt += (ichckSum[7] + 1).ToString();
            rslt += (ichckSum[1] + 1).ToString();
            rslt += (ichckSum[10] + 1).ToString();
            rslt += (ichckSum[8] + 1).ToString();
            rslt += " ";
            rslt += (ichckSum[3] + 1).ToString();
            rslt += (ichckSum[11] + 1).ToString();
            rslt += (ichckSum[2] + 1).ToString();
            rslt += (ichckSum[4] + 1).ToString();
            rslt += " ";
            rslt += (ichckSum[6] + 1).ToString();
            rslt += (ichckSum[0] + 1).ToString();
            rslt += (ichckSum[9] + 1).ToString();
            rslt += (ichckSum[5] + 1).ToString();
            return rslt;
        }

        /// <summary>
        /// Takes an approximation of the username and returns the Synozo username,
        /// or throws an exception if the user is not registered.
        /// </summary>
        /// <param name="approxName"></param>
        /// <param name="useServer"></param>
        /// <returns></returns>
        public static String GuessCorrectSynozoUsername(String approxName, bool useServer)
        {
            // Users are looked up in an embedded list, keyed by a hash of the name's Roman
            // letters. Each entry is decrypted with those letters, so only a matching
            // approximation recovers the names.
            XPathDocument doc = new XPathDocument(System.Reflection.Assembly.GetExecutingAssembly()
                .GetManifestResourceStream(typeof(RegistrationInfo), "EncryptedSynozoUsers.xml"));
            String romanLetters = StringUtils.GetRomanLetters(approxName);
            String hash = StringUtils.FindHashBase64(romanLetters, PasswordHashSize);
            List<String> approxMatches = new List<String>();

            XPathNodeIterator iter = doc.CreateNavigator().Select("//user[@hash='" + hash + "']/text()");
            foreach (XPathNavigator nav in iter)
            {
                String encrypted = nav.Value;
                String name;
                try
                {
                    name = StringUtils.DecryptStringFromBase64(encrypted, romanLetters);
                    approxMatches.Add(name);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    continue;
                }
            }
            // A single match is taken as the answer. With several matches, only an exact match is
            // accepted.
            if (approxMatches.Count == 1)
                return approxMatches[0];
            else if (approxMatches.Contains(approxName))
                return approxName;
            // The server result (or exception) replaces the local fallback entirely.
            if (useServer)
                return CheckUsernameOnServer(approxName);
            // Without a local or server match, a name with invalid characters is rejected. A valid
            // one gives null, meaning unknown but allowed.
            if (!validUsernameRegex.IsMatch(approxName))
            {
                throw new NonexistentUserException();
            }
            return null;
        }

        public static String CheckUsernameOnServer(string approxName)
        {
            // An empty name is always rejected, even when the internet is disabled.
            if (approxName == "")
                throw new NonexistentUserException();
            if (InternetDisabler.Active)
                return null;
            try
            {
                RESTClient angel = new RESTClient("https://registration.example/ptusers/regserver/users/call/xml/");
                angel.AddHash("<SERVICE_HASH>");
                String xml = angel.Get("lookup", "search", approxName, "password", "<SERVICE_PASSWORD>");
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // The server reply is parsed with DTDs prohibited and no resolver, so the document
                // cannot pull in external content.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                XPathDocument doc2;
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), readerSettings))
                    doc2 = new XPathDocument(reader);
                XPathNavigator nav2 = doc2.CreateNavigator().SelectSingleNode("//ptregname");
                if (nav2 != null)
                    return nav2.Value;
                else
                    throw new NonexistentUserException();
            }
            catch (CannotConnectException)
            {
            }
            catch (HttpException)
            {
            }

            if (!validUsernameRegex.IsMatch(approxName))
            {
                // Ignore illegal characters when checking server unless the server already told us about the name.
                throw new NonexistentUserException();
            }

            return null;
        }

        private const int PasswordHashSize = 100;

        /// <summary>
        /// Use internally at Pt to sync up web services server name list with local list,
        /// which speeds up registration on web-friendly sites
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <param name="outputPath"></param>
        public static void CreateEncryptedUsersFile(string xmlFilePath, string outputPath)
        {
            XPathDocument doc = new XPathDocument(xmlFilePath);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineChars = "\r\n";
            using (XmlWriter writ = XmlWriter.Create(outputPath, settings))
            {
                writ.WriteStartElement("users");
                writ.WriteAttributeString("date", DateTime.Now.ToShortDateString());
                foreach (XPathNavigator nav in doc.CreateNavigator().Select("//ptregname"))
                {
                    String name = nav.Value;
                    Console.WriteLine(name);
                    writ.WriteStartElement("user");
                    String romanLetters = StringUtils.GetRomanLetters(name);
                    String hash = StringUtils.FindHashBase64(romanLetters, PasswordHashSize);
                    writ.WriteAttributeString("hash", hash);
                    String encrypted = StringUtils.EncryptStringToBase64(name, romanLetters);
                    writ.WriteCData(encrypted);
                    writ.WriteEndElement();
                }
                writ.WriteEndElement();
            }
        }

        public static bool IsUserTester(string username)
        {
            // Matches are case-sensitive and use a culture-aware StartsWith.
            return username.StartsWith("Test ") ||
                username.StartsWith("Tester") ||
                username == "Alex Sample" ||
                username == "Jamie Sample" ||
                username == "Robin Sample" ||
                username == "Alexandra Sample";
        }
    }

    /// <summary>
    /// Name and Code start null. Email and SupporterName default to empty for the server update.
    /// </summary>
    public class RegistrationData
    {
        public string Name;
        public string Code;
        public string Email = "";
        public string SupporterName = "";
    }

    /// <summary>
    /// An exception thrown when a user does not exist
    /// </summary>
    public class NonexistentUserException : ArgumentException
    {
        public NonexistentUserException()
            : base()
        {
        }
    }
}
