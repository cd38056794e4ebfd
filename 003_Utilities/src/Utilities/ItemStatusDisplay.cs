/*
 * Maps a status string to a font, colour and glyph for display: "+" is green, "-" red and anything
 * else black, and Text gives a check mark, "x" or "?". Fonts are cached in static fields shared by
 * all callers and rebuilt whenever the size adjustment changes.
 */
using System.Drawing;

namespace Utilities
{
    public class ItemStatusDisplay
    {
        private static int _adjust=0;
        static Font wingdingsFont, arialFont;

        /// <summary>
        /// The point size is 10 + adjust, so adjust 2 gives 12pt. Wingdings is used only for "+".
        /// Calls that alternate between adjust values rebuild the fonts on each change.
        /// </summary>
        public static Font Font(string status, int adjust)
        {
            if(_adjust!=adjust)
            {
                wingdingsFont = null;
                arialFont = null;
                _adjust = adjust;
            }
            if (status == "+")
            {
                if (wingdingsFont == null)
                {
                    wingdingsFont = new Font("Wingdings", 10 + adjust);
                }
                return wingdingsFont;
            }
            if (arialFont == null)
            {
                arialFont = new Font("Arial", 10 + adjust);
            }
            return arialFont;
        }

        public static Color Color(string status)
        {
            if (status == "+")
            {
                return System.Drawing.Color.Green;
            }
            if (status == "-")
            {
                return System.Drawing.Color.Red;
            }
            return System.Drawing.Color.Black;
        }

        public static string Text(string status)
        {
            if (status == "+")
            {
                return "✓";
            }
            if (status == "-")
            {
                return "x";
            }
            return "?";
        }
    }
}
