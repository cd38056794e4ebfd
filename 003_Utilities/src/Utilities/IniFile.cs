/*
 * Holds an INI file as its raw lines in memory, and reads and edits sections and key=value pairs
 * by rescanning those lines on every call, so lines it does not touch, including comments and
 * blanks, survive a Load and Save. A section header is a line that trims to [name]. A key belongs
 * to the nearest header above it, and lines before the first header belong to the null section.
 * FormatLine escapes values on the way in and GetData unescapes them on the way out. Changes reach
 * disk only through Save, in UTF-8.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// Controls access to ini file for loading properties
    /// </summary>
    /// <remarks>
    /// Not a full implementation: trailing comments are not supported, for instance.
    /// </remarks>
    public sealed class IniFile
    {
        List<string> lines;

        public IniFile() { lines = new List<string>(); }
        public IniFile(string path) { Load(path); }
        public IniFile(IEnumerable<string> iniLines) { Load(iniLines); }

        public void Load(string path) { Load(File.ReadAllLines(path, Encoding.UTF8)); }
        public void Load(IEnumerable<string> iniLines) { this.lines = iniLines.ToList(); }
        public void Save(string path) { File.WriteAllLines(path, lines.ToArray(), Encoding.UTF8); }

        /// <summary>
        /// Edits the first block with this header. It scans to the next header, remembers the last
        /// key line, and replaces a matching key in place. Otherwise the new line goes right after
        /// the last key, or right after the header when the block has none, so blank lines that end
        /// the section stay last. Example: "[a]","x=1","","[b]" with Write("a","y","2") becomes
        /// "[a]","x=1","y=2","","[b]". Keys match exactly, so a line "x = 1" has the key "x " and
        /// does not match "x".
        /// </summary>
        public void Write(string section, string key, string value)
        {
            var relevantLine = FormatLine(key, value);

            var keyIndex = lines.FindIndex(
                l =>
                {
                    var sectionName = GetSection(l);
                    return sectionName == section;
                });

            if (keyIndex >= 0)
            {
                var found = false;
                var insertIndex = keyIndex;

                for (var i = keyIndex + 1; i < lines.Count; ++i)
                {
                    var sectionName = GetSection(lines[i]);
                    if (sectionName != null)
                    {
                        break;
                    }

                    var keyName = GetData(lines[i]).Key;
                    if (keyName == null)
                    {
                        continue;
                    }

                    // keep a reference to the last key/value pair in this section
                    insertIndex = i;

                    if (keyName != key)
                    {
                        continue;
                    }
                    found = true;
                    break;
                }

                // if the key wasn't found within the section, append it to the end of the section
                if (found)
                {
                    lines[insertIndex] = relevantLine;
                }
                else
                {
                    lines.Insert(insertIndex + 1, relevantLine);
                }
                return;
            }
            
            // A new section goes at the end as a header, the line and a blank separator.
            lines.Add("[" + section + "]");
            lines.Add(relevantLine);
            lines.Add("");
        }

        /// <summary>
        /// Tracks the current section line by line and returns the first matching key in any block
        /// with that header, so when a section appears twice the earlier block wins. Returns null
        /// when the key is absent.
        /// </summary>
        public string Read(string section, string key)
        {
            string s = null;

            for (var i = 0; i < lines.Count; ++i)
            {
                s = GetSection(lines[i]) ?? s;

                if (s != section)
                {
                    continue;
                }

                var keyValue = GetData(lines[i]);
                if (keyValue.Key != key)
                {
                    continue;
                }
                return keyValue.Value;
            }
            return null;
        }

        public IEnumerable<string> GetSections()
        {
            // Evaluated lazily against the lines at enumeration time; a header that appears twice
            // is yielded twice.
            return lines.Select(line => GetSection(line)).Where(section => section != null);
        }

        /// <summary>
        /// An iterator, so nothing runs until it is enumerated, and it reflects edits made before
        /// then. It yields key lines from every block with this header and skips comments, blanks
        /// and lines without '='.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ReadSection(string section)
        {
            string s = null;
            for (var i = 0; i < lines.Count; ++i)
            {
                s = GetSection(lines[i]) ?? s;
                if (s != section)
                {
                    continue;
                }
                var kvp = GetData(lines[i]);
                if (kvp.Key == null)
                {
                    continue;
                }
                yield return kvp;
            }
        }

        /// <summary>
        /// Replaces everything between the first matching header and the next header, comments
        /// included, with the items followed by one blank line. The blank line is inserted first
        /// and the items are then inserted at the same index, which places them before it. A
        /// missing section is appended at the end.
        /// </summary>
        public void WriteSection(string section, IEnumerable<KeyValuePair<string, string>> items)
        {
            var sectionStart = lines.FindIndex(l => GetSection(l) == section);
            if (sectionStart != -1)
            {
                var sectionEnd = lines.FindIndex(sectionStart + 1, l=>GetSection(l)!=null);
                if (sectionEnd != -1)
                {
                    lines.RemoveRange(sectionStart + 1, sectionEnd - sectionStart - 1);
                }
                else
                {
                    lines.RemoveRange(sectionStart + 1, lines.Count - sectionStart - 1);
                }
            }
            else
            {
                lines.Add("[" + section + "]");
                sectionStart = lines.Count - 1;
            }
            lines.Insert(sectionStart + 1, "");
            lines.InsertRange(sectionStart + 1, items.Select(item => FormatLine(item.Key, item.Value)));
        }

        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, lines.ToArray());
        }

        string FormatLine(string key, string value)
        {
            // Line breaks are escaped so that a multi-line value survives as one line, and
            // backslashes first so that a value holding "\n" (a path such as C:\new) reads back as
            // written; GetData reverses this. A null value throws here.
            return key + "=" + value.Replace(@"\", @"\\").Replace("\r", @"\r").Replace("\n", @"\n");
        }

        string GetSection(string line)
        {
            // Trimming lets indented headers and headers with trailing spaces count.
            line = line.Trim();
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                return line.Substring(1, line.Length - 2);
            }
            return null;
        }

        KeyValuePair<string, string> GetData(string line)
        {
            line = line.TrimStart();
            if (line.StartsWith("#"))
            {
                return default(KeyValuePair<string, string>); // comments not supported at the moment - ignore lines that are comments
            }
            // Splits at the first '=' only, so values may contain '='. Only leading whitespace is
            // trimmed: "  name = x=y" gives the key "name " and the value " x=y". Only '#' marks a
            // comment; a line such as ";a=b" yields the key ";a".
            var array = line.Split(new[] { '=' }, 2);
            if (array.Length <= 1)
            {
                return default(KeyValuePair<string, string>);
            }
            return new KeyValuePair<string, string>(array[0], Unescape(array[1]));
        }

        /// <summary>
        /// Reverses FormatLine in one pass: \\, \r and \n become a backslash, CR and LF; any other
        /// backslash stays as it is.
        /// </summary>
        static string Unescape(string value)
        {
            var sb = new StringBuilder(value.Length);
            // Example: the stored text a\\nb (backslash, backslash, n) becomes a\nb with a literal
            // backslash and n, not a line break. A lone trailing backslash is copied as it is
            // because of the length check.
            for (var i = 0; i < value.Length; ++i)
            {
                var c = value[i];
                if (c == '\\' && i + 1 < value.Length)
                {
                    var next = value[i + 1];
                    if (next == '\\' || next == 'r' || next == 'n')
                    {
                        sb.Append(next == 'r' ? '\r' : next == 'n' ? '\n' : '\\');
                        ++i;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
