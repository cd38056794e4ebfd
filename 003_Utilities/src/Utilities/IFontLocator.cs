using System;

namespace Utilities
{
    /// <summary>
    /// A font that isn't found gives an empty string, so callers test for empty rather than null.
    /// </summary>
    public interface IFontLocator
    {
        /// <summary>
        /// Get the path of a system font in the computer by its name
        /// </summary>
        /// <param name="fontFamily">Name of a font family, such as "verdana"</param>
        /// <returns>The path of the font file if found, empty string otherwise</returns>
        string GetFontFile(String fontFamily);
    }
}
