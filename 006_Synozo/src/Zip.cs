/*
 * Wraps an Ionic ZipFile for reading archive entries and writing them to disk. Load must be called
 * first: it opens an existing archive, or creates an empty one in memory when the file is absent.
 * Unzip lists entries as ZipMember records, filters them by name, and writes extracted bytes under
 * a destination folder after checking that each target path stays inside that folder. Disposal and
 * the finalizer both go through releaseZip, whose flag lets the release run only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NetLoc;

namespace Synozo
{
    public class ZipBase : IDisposable
    {
        protected Ionic.Zip.ZipFile zip;
        protected string m_zipFileName;
        private bool disposed = false;

        public ZipBase()
        {
        }

        ~ZipBase()
        {
            releaseZip();
        }

        public void Load(string zipFileName)
        {
            m_zipFileName = zipFileName;
            if (File.Exists(zipFileName))
            {
                zip = Ionic.Zip.ZipFile.Read(zipFileName);
            }
            else
            {
                zip = new Ionic.Zip.ZipFile();
            }
        }

        public void releaseZip()
        {
            if (disposed)
                return;
            // If Load was never called, zip is null and the resulting exception is swallowed by
            // the empty catch; disposed is still set, so later calls return at once.
            try
            {
                zip.Dispose();
                zip = null;
            }
            catch
            {
            }
            disposed = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (!disposed)
                releaseZip();
        }

        #endregion
    }

    public partial class Unzip : ZipBase
    {
        private string zipLibComment = "";
        private readonly string problemExtractingMsg = Localizer.Str("Problem extracting from zip file");

        public List<ZipMember> ListAll(Tick1 tick)
        {
            List<ZipMember> list = new List<ZipMember>();

            try
            {
                // Any failure while reading entries is rethrown as a plain Exception carrying the
                // archive name and the original message.
                foreach (Ionic.Zip.ZipEntry entry in zip.Entries)
                {
                    ZipMember member = new ZipMember
                    {
                        FileName = entry.FileName,
                        ModificationDateTime = entry.LastModified,
                        CRC = (uint)entry.Crc
                    };
                    list.Add(member);
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format(problemExtractingMsg + " {0}.\n{1}", zip.Name, e.Message));
            }
            return list;
        }

        public delegate bool StringFilter(string x);

        // Returns the number of files extracted.
        public int Extract(StringFilter filter, string destFolder)
        {
            List<ZipMember> fileMembers = new List<ZipMember>();
            // Collects the members whose FileName the filter accepts, hands them to the list
            // overload of Extract, and writes each member it returns; the count returned is of
            // those members.
            foreach (ZipMember m in ListAll(null))
            {
                if (filter(m.FileName))
                    fileMembers.Add(m);
            }

            List<ZipMember> resultMembers = Extract(fileMembers, null);

            foreach (ZipMember m in resultMembers)
            {
                WriteMember(m, destFolder);
            }
            return resultMembers.Count;
        }

        public static void WriteMember(IArchiveMember zipMember, string destFolder)
        {
            string fullPath = Path.Combine(destFolder, zipMember.FileName);
            // Rejects entry names that resolve outside destFolder, such as names with .. segments
            // or rooted paths, before any directory or file is created.
            if (!IsInsideFolder(fullPath, destFolder))
            {
                throw new Exception(string.Format(Localizer.Str("Zip entry is outside the destination folder") + " {0}", zipMember.FileName));
            }
            string dirPath = Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }

            // FileMode.Create overwrites an existing file with the same name.
            using (FileStream f = new FileStream(fullPath, FileMode.Create))
            {
                f.Write(zipMember.Data, 0, zipMember.Data.Length);
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // A null or empty folder means the current directory. The base path gets a trailing
            // separator so that a sibling whose name merely begins with the folder's name fails
            // the check: with folder C:\dest, C:\destination\a.txt fails while C:\dest\a.txt
            // passes. The comparison ignores case.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(path);
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Extract the specified file and store the bytes in its Data
        /// </summary>
        /// <param name="zipMember"></param>
        public void Extract(ZipMember zipMember)
        {
            List<ZipMember> zipMembers = new List<ZipMember>();
            zipMembers.Add(zipMember);

            Extract(zipMembers, null);

            // A null Data after extraction is treated as failure and reported with the archive and
            // entry names.
            if (zipMember.Data == null)
            {
                throw new Exception(string.Format(problemExtractingMsg + " {0}.\n{1}", zip.Name, zipMember.FileName));
            }
        }

        public string ZipLibComment { get { return zipLibComment; } }
    }
}
