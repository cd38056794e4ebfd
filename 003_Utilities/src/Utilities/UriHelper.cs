/*
 * Turns a file-system path into a file URI, choosing the prefix by whether the path is rooted.
 */
using System;
using System.IO;

namespace Utilities
{
    public static class UriHelper
    {
        public static Uri CreateRelativeUri(string relativePath)
        {
            return new Uri("file:///" + relativePath);
        }

        public static Uri CreateAbsoluteUri(string absolutePath)
        {
            return new Uri("file://" + absolutePath);
        }

        public static Uri CreateUri(string path)
        {
            if (Path.IsPathRooted(path))
                return CreateAbsoluteUri(path);
            else
                return CreateRelativeUri(path);
        }
    }
}
