using System;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// Exception thrown when an error occurs while writing a file.
    /// </summary>
    public class FileWriteException : IOException
    {
        /// <summary>
        /// Name of the file causing the exception.
        /// </summary>
        public readonly string Filename;

        /// <summary>
        /// Creates a new instance of FileWriteException.
        /// </summary>
        /// <param name="filename">File that was being written and caused the exception.</param>
        /// <param name="innerException">Underlying low-level exception that caused the problem.</param>
        public FileWriteException(string filename, Exception innerException)
            : base(string.Format("Error writing to file '{0}'", filename), innerException)
        {
            // The message already includes the file name; the field keeps it separately for
            // callers that handle the exception.
            Filename = filename;
        }
    }
}
