/*
 * Path-string helpers that treat only Path.DirectorySeparatorChar as a separator, so the alternate
 * separator is left as ordinary text. Combine joins pieces with exactly one separator at each
 * boundary it handles. Split, Trim and BME cut a path into beginning, middle and end, and
 * Beginning, Middle and Ending each return one of those three. GetUsbDevices and CleanFileName
 * stand apart from the string helpers: one inspects the machine's drives, and the other rewrites a
 * single file name.
 */
using System;
using System.Management;
using System.Text;
using System.IO;

namespace Utilities
{
    public static class PathUtils
    {
        /// <summary>
        /// This behaves much like Path.Combine() except that when one component ends with a directory separator
        /// and the next one starts with one, one of the two separators is removed.
        /// </summary>
        public static string Combine(params string[] pathComponents)
        {
            // An empty argument list gives an empty string, and a single component is returned
            // exactly as passed, without any separator handling.
            if (pathComponents.Length < 1)
            {
                return "";
            }
            if (pathComponents.Length == 1)
            {
                return pathComponents[0];
            }

            StringBuilder sb = new StringBuilder(pathComponents[0]);
            bool endsWithSep = pathComponents[0].EndsWith(Path.DirectorySeparatorChar.ToString());
            for (int i = 1; i < pathComponents.Length; i++)
            {
                // endsWithSep comes from the previous raw component, so each boundary is judged by
                // the two pieces that meet there. For example, "C:\dir\" + "\file" drops one
                // separator to give "C:\dir\file", and "a" + "b" inserts one to give "a\b".
                bool startsWithSep = pathComponents[i].StartsWith(Path.DirectorySeparatorChar.ToString());
                if (!endsWithSep && !startsWithSep)
                {
                    sb.Append(Path.DirectorySeparatorChar);
                }
                if (endsWithSep && startsWithSep)
                {
                    // Only the first character is removed, so a component that starts with two
                    // separators still leaves one extra.
                    sb.Append(pathComponents[i].Substring(1));
                }
                else
                {
                    sb.Append(pathComponents[i]);
                }
                endsWithSep = pathComponents[i].EndsWith(Path.DirectorySeparatorChar.ToString());
            }

            return sb.ToString();
        }

        public static string Trim(string thePath)
        {
            // Only separator characters are trimmed from both ends; spaces and other characters
            // stay.
            return thePath.Trim(Path.DirectorySeparatorChar);
        }

        public static string[] Split(string p)
        {
            // A leading or trailing separator produces an empty first or last piece, and BME
            // relies on this.
            return p.Split(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Splits p into b (first piece), e (last piece) and m (everything between, with no outer
        /// separators). Tracing "a\b\c\d": the pieces are a, b, c and d; e becomes "d", b becomes
        /// "a", and m joins pieces 1 and 2 to give "b\c". Tracing "\a\b\": there is a trailing
        /// separator, so e is ""; there is a leading separator, so b is ""; m is "a\b".
        /// </summary>
        public static void BME(string p, out string b, out string m, out string e)
        {
            string s = Path.DirectorySeparatorChar.ToString();
            b = m = e = "";
            if (p == "")
            {
                return;
            }
            if (p == s)
            {
                return;
            }
            
            string[] pieces = Split(p);
            int count = pieces.Length;
            int start = 0;
            
            if (count == start)
            {
                return;
            }

            if (p.EndsWith(s))
            {
                e = "";
            }
            else
            {
                // Pre-decrementing count excludes the end piece from the middle loop. For a single
                // name such as "a", count then reaches 0, so the method returns with e = "a" and b
                // and m left empty.
                e = pieces[--count];
            }

            if (count == start)
            {
                return;
            }

            // With a leading separator the empty first piece is not consumed here, and the middle
            // loop absorbs it; Trim then strips the resulting separator.
            b = (p.StartsWith(s) ? "" : pieces[start++]);

            if (count == start)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            for (int i = start; i < count; i++)
            {
                sb.Append(s + pieces[i]);
            }
            m = Trim(sb.ToString());
        }

        public static string Beginning(string p)
        {
            string b, m, e;
            BME(p, out b, out m, out e);
            return b;
        }

        public static string Ending(string p)
        {
            string b, m, e;
            BME(p, out b, out m, out e);
            return e;
        }

        public static string Middle(string p)
        {
            string b, m, e;
            BME(p, out b, out m, out e);
            return m;
        }

        // Lists the removable drives and the fixed drives that are connected with USB
        public static DisplayValueList GetUsbDevices()
        {
            DisplayValueList results = new DisplayValueList();
            DisplayValueList drivesToExamine = new DisplayValueList();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    // Only ready drives whose TotalSize is above 5000000 bytes count. Removable
                    // drives are accepted at once, while fixed drives are held back until WMI
                    // shows they sit on a USB disk.
                    if (drive.TotalSize > 5000000)
                    {
                        if (drive.DriveType == DriveType.Removable)
                        {
                            results.Add(drive.Name, drive);
                        }
                        else if (drive.DriveType == DriveType.Fixed)
                        {
                            drivesToExamine.Add(drive.Name, drive);
                        }
                    }
                }
            }

            try
            {
                // The WMI chain runs from USB disk drive to its partitions to their logical disks.
                // The logical disk Name has a backslash appended so it matches the DriveInfo.Name
                // format used as the key.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'"))
                {
                    foreach (ManagementObject drive in searcher.Get())
                    {
                        ManagementObjectSearcher searcher1 = new
                        ManagementObjectSearcher("associators of {Win32_DiskDrive.DeviceID='" +
                        drive["DeviceID"]
                        + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                        foreach (ManagementObject partition in searcher1.Get())
                        {
                            ManagementObjectSearcher searcher2 = new
                            ManagementObjectSearcher("associators of {Win32_DiskPartition.DeviceID='"
                            + partition["DeviceID"]
                            + "'} WHERE AssocClass = Win32_LogicalDiskToPartition");
                            foreach (ManagementObject partition1 in searcher2.Get())
                            {
                                string logicalDiskName = partition1["Name"] + @"\";
                                int i = drivesToExamine.FindIndex(delegate(DisplayValue di) { return ((DriveInfo)di.Value).Name == logicalDiskName; });
                                if (i >= 0)
                                {
                                    results.Add(logicalDiskName, drivesToExamine[i].ValueMember);
                                    // Removing the matched fixed drive prevents it from being
                                    // added twice when it has more than one partition or path.
                                    drivesToExamine.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If WMI fails, the failure is logged as a warning, and the removable drives found
                // in the first pass are still returned.
                System.Diagnostics.Trace.TraceWarning(ex.ToString());
            }

            return results;
        }
    
        /// <summary>
        /// Replaces invalid filename characters with underscores. The filename is not evaluated with respect to the file system.
        /// </summary>
        /// <param name="fileName">The filename to clean.</param>
        /// <returns>The cleansed filename.</returns>
        public static string CleanFileName(string fileName)
        {
            // Every invalid file-name character, separators included, becomes '_'. On Windows,
            // "a:b?.txt" becomes "a_b_.txt".
            char[] badchars = Path.GetInvalidFileNameChars();
            foreach (char ch in badchars)
            {
                fileName = fileName.Replace(ch, '_');
            }
            return fileName;
        }
    }
}
