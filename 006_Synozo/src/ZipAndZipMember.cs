using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using Ionic.Zip;
using Ionic.Zlib;

namespace Synozo {
    /// <summary>
    /// Compresses and decompresses using the Info-Zip algorithm
    /// </summary>
    public class Zip : ZipBase {
        /// <summary>
        /// Kept in a field because zip_SaveProgress reads it during Save.
        /// </summary>
        private Tick1 progressUpdate;

        private readonly List<string> pathToIgnore = new List<string>();

        private string zipLibComment = "";
        private int m_numberOfProcessedFiles;
        private List<string> m_filesToBeZipped = new List<string>();

        public void AddFilesToBeZipped(List<string> files) {
            m_filesToBeZipped.AddRange(files);
        }
        /// <summary>
        /// Whether to compress using default compression
        /// </summary>
        public void SetCompression(bool on) {
            zip.CompressionLevel = on ? CompressionLevel.Default : CompressionLevel.None;
        }
        /// <summary>
        /// Adds a path to ignore when zipping a file
        /// </summary>
        /// <param name="path">the path without drive letters</param>
        public void AddPathToIgnore(string path) {
            // The drive root is removed so the prefix can match archive entry names, which carry
            // none; duplicates are then skipped.
            var driveLetter = Path.GetPathRoot(path);
            path = path.Substring(driveLetter.Length);
            if (pathToIgnore.Contains(path))
                return;
            pathToIgnore.Add(path);
        }
        /// <summary>
        /// Zips the files that were previously added with an update method
        /// </summary>
        /// <param name="progressUpdate1">Method to call as files are zipped</param>
        /// <returns>the number of zipped files</returns>
        public int ZipFiles(Tick1 progressUpdate1) {
            // Nothing is excluded.
            return ZipFiles(progressUpdate1, new List<string>(), new List<string>());
        }


        /// <summary>
        /// Zips the files that were previously added with an update method
        /// </summary>
        /// <param name="progressUpdate1">Method to call as files are zipped</param>
        /// <param name="filesToExclude">Files to exclude from the Zip</param>
        /// <param name="foldersToExclude">Folders to exclude from the Zip</param>
        /// <returns>the number of zipped files</returns>
        public int ZipFiles(Tick1 progressUpdate1,
            List<string> filesToExclude,
            List<string> foldersToExclude) {
            progressUpdate = progressUpdate1;

            var filesZipped = 0;
            var numFiles = m_filesToBeZipped.Count;
            // Progress runs 0 to 50 while entries are added and 50 to 100 while saving.
            foreach (var fileName in m_filesToBeZipped) {
                // Skipped files still count in numFiles, so each added entry moves progress by a
                // share of the full list.
                if (!File.Exists(fileName) || filesToExclude.Contains(fileName) || foldersToExclude.Contains(FileUtilities.GetFolderName(fileName)))
                    continue;

                var entry = zip.AddFile(fileName);

                //trim the path according to the "pathToIgnore"
                var bestPathToIgnore = "";
                // The longest matching prefix wins: with "a/" and "a/b/", entry "a/b/c.txt"
                // becomes "c.txt".
                foreach (var path in pathToIgnore) {
                    // Ignore paths use the platform separator, entry names use '/', so they are
                    // converted before comparing.
                    var pathToIgnore2 = path.Replace(Path.DirectorySeparatorChar, '/');
                    if (entry.FileName.StartsWith(pathToIgnore2) &&
                        pathToIgnore2.Length > bestPathToIgnore.Length)
                        bestPathToIgnore = pathToIgnore2;
                }
                // With no match the prefix is empty and the name is unchanged.
                entry.FileName = entry.FileName.Substring(bestPathToIgnore.Length);
                entry.Comment = zipLibComment;

                filesZipped++;
                if (this.progressUpdate != null)
                    this.progressUpdate(filesZipped * 100 / numFiles / 2);
            }

            // The save handler is attached only when a callback exists, and the counter restarts
            // for this save.
            if (progressUpdate != null) {
                zip.SaveProgress += zip_SaveProgress;
                m_numberOfProcessedFiles = 0;
            }

            zip.Save(m_zipFileName);

            // Counts only files actually added, not skipped ones.
            return filesZipped;
        }

        private void zip_SaveProgress(object sender, SaveProgressEventArgs e) {
            // Counts one step per entry, only after it is written.
            if (e.EventType != ZipProgressEventType.Saving_AfterWriteEntry)
                return;
            m_numberOfProcessedFiles++;
            if (progressUpdate != null)
                progressUpdate(50 + m_numberOfProcessedFiles * 100 / m_filesToBeZipped.Count / 2);
        }

        /// <summary>
        /// Gets or sets the archive comment
        /// </summary>
        public string ZipLibComment {
            get { return zipLibComment; }
            // Copied onto each entry as it is added, so set it before ZipFiles.
            set { zipLibComment = value; }
        }

        /// <summary>
        /// Makes a zip archive in the temp directory of the passed in list of files
        /// </summary>
        /// <param name="files">the list of files to zip</param>
        /// <param name="pathToIgnore">the part of the path to ignore (for what names zip file entries will be given)</param>
        /// <returns>the file name of the new zip archive</returns>
        public static string MakeRandomlyNamedZipArchive(List<string> files, string pathToIgnore) {
            // A random name in the temp folder avoids clashing with existing files.
            var archiveFileName = System.IO.Path.Combine(Path.GetTempPath(),
                System.IO.Path.GetRandomFileName() + ".zip");
            // Create and initialize the zip library
            var zip = new Synozo.Zip();
            try {
                zip.Load(archiveFileName);
                // The trailing separator makes the stripped prefix end at a folder boundary, so
                // "C:\proj" becomes "proj/" and entry "proj/a.txt" becomes "a.txt".
                if (!pathToIgnore.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                    pathToIgnore = pathToIgnore + Path.DirectorySeparatorChar;
                zip.AddPathToIgnore(pathToIgnore);
                zip.AddFilesToBeZipped(files);
                // No progress callback is passed.
                zip.ZipFiles(null);

            } finally {
                // Released in finally so it happens even if zipping throws; the name is returned
                // only on success.
                zip.releaseZip();
            }
            return archiveFileName;
        }
    }

    /// <summary>
    /// Represents an archive member
    /// </summary>
    public class ZipMember : IArchiveMember {
        private string fileName;
        private DateTime modificationDateTime;
        private uint crc;
        private byte[] uncompressedData;

        /// <summary>
        /// Null means the data has not been loaded; IsDataPresent reports exactly that.
        /// </summary>
        public virtual byte[] Data {
            get { return uncompressedData; }
            set { uncompressedData = value; }
        }

        /// <summary>
        /// True if the data of the archive member is present
        /// </summary>
        public bool IsDataPresent {
            get { return uncompressedData != null; }
        }

        /// <summary>
        /// Gets or sets the file name
        /// </summary>
        public string FileName {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Gets or sets the the last modification date and time for the member
        /// </summary>
        public DateTime ModificationDateTime {
            get { return modificationDateTime; }
            set { modificationDateTime = value; }
        }

        /// <summary>
        /// Gets or sets the 32-bit cyclic redundancy check for the member
        /// </summary>
        public uint CRC {
            get { return crc; }
            set { crc = value; }
        }

        public override string ToString() {
            // CRC is shown in uppercase hex without padding, e.g. "a.txt(1A2B)".
            return String.Format("{0}({1:X})", FileName, CRC);
        }
    }

}
