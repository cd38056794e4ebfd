/*
 * Rewrites a string one character at a time, replacing each character whose code point appears in
 * one of a fixed set of groups with that group's one- or two-letter Latin string and copying every
 * other character unchanged. The private helper does the per-group test by comparing the character
 * against each listed code in turn.
 */
using Microsoft.VisualBasic;

namespace Utilities
{
    public static partial class StringUtils
    {
        /// <summary>
        /// The result is built by appending one replacement per input character, so a character
        /// that maps to a two-letter string makes the output longer than the input. Input such as
        /// "ab" contains no listed code and comes back as "ab".
        /// </summary>
        public static string ConvertGreek2Beta(string tCodeForm)
        {
            string s = "";

            // Strings.Mid counts from 1, so the index starts at 1 and runs up to and including the
            // length.
            for (ushort i = 1; i <= Strings.Len(tCodeForm); i++)
            {
                string c = Strings.Mid(tCodeForm, i, 1);

                // The groups are tested in order and the first match wins, so each character is
                // replaced at most once and the replacement itself is never tested again.
                if (MatchesAnyChar(c, 913, 945, 902, 940, 7936, 7937, 7938, 7939, 7940, 7941, 7942, 7943, 7944, 7945, 7946, 7947, 7948, 7949, 7950, 7951, 8048, 8049, 8112, 8113, 8118, 8120, 8121, 8122, 8123)) c = "A";

                else if (MatchesAnyChar(c, 8064, 8065, 8066, 8067, 8068, 8069, 8070, 8071, 8072, 8073, 8074, 8075, 8076, 8077, 8078, 8079, 8114, 8115, 8116, 8119, 8124)) c = "AI";

                else if (MatchesAnyChar(c, 914, 946)) c = "B";

                else if (MatchesAnyChar(c, 915, 947)) c = "G";

                else if (MatchesAnyChar(c, 916, 948)) c = "D";

                else if (MatchesAnyChar(c, 917, 949, 904, 941, 7952, 7953, 7954, 7955, 7956, 7957, 7960, 7961, 7962, 7963, 7964, 7965, 8050, 8051, 8136, 8137)) c = "E";

                else if (MatchesAnyChar(c, 918, 950)) c = "Z";

                else if (MatchesAnyChar(c, 919, 951, 905, 942, 7968, 7969, 7970, 7971, 7972, 7973, 7974, 7975, 7976, 7977, 7978, 7979, 7980, 7981, 7982, 7983, 8052, 8053, 8134, 8138, 8139)) c = "H";

                else if (MatchesAnyChar(c, 8080, 8081, 8082, 8083, 8084, 8085, 8086, 8087, 8088, 8089, 8090, 8091, 8092, 8093, 8094, 8095, 8130, 8131, 8132, 8135, 8140)) c = "HI";

                else if (MatchesAnyChar(c, 920, 952)) c = "Q";

                else if (MatchesAnyChar(c, 921, 953, 970, 906, 943, 912, 7984, 7985, 7986, 7987, 7988, 7989, 7990, 7991, 7992, 7993, 7994, 7995, 7996, 7997, 7998, 7999, 8054, 8055, 8144, 8145, 8146, 8147, 8150, 8151, 8152, 8153, 8154, 8155)) c = "I";

                else if (MatchesAnyChar(c, 922, 954)) c = "K";

                else if (MatchesAnyChar(c, 923, 955)) c = "L";

                else if (MatchesAnyChar(c, 924, 956)) c = "M";

                else if (MatchesAnyChar(c, 925, 957)) c = "N";

                else if (MatchesAnyChar(c, 926, 958)) c = "C";

                else if (MatchesAnyChar(c, 927, 959, 908, 972, 8000, 8001, 8002, 8003, 8004, 8005, 8008, 8009, 8010, 8011, 8012, 8013, 8056, 8057, 8184, 8185)) c = "O";

                else if (MatchesAnyChar(c, 928, 960)) c = "P";

                else if (MatchesAnyChar(c, 929, 961, 8164, 8165, 8172)) c = "R";

                else if (MatchesAnyChar(c, 962)) c = "J";

                else if (MatchesAnyChar(c, 931, 963)) c = "S";

                else if (MatchesAnyChar(c, 932, 964)) c = "T";

                else if (MatchesAnyChar(c, 933, 965, 971, 910, 973, 944, 8016, 8017, 8018, 8019, 8020, 8021, 8022, 8023, 8025, 8027, 8029, 8031, 8058, 8059, 8160, 8162, 8163, 8166, 8167, 8168, 8169, 8170, 8170, 8171)) c = "U";

                else if (MatchesAnyChar(c, 934, 966)) c = "F";

                else if (MatchesAnyChar(c, 935, 967)) c = "X";

                else if (MatchesAnyChar(c, 936, 968)) c = "Y";

                else if (MatchesAnyChar(c, 937, 969, 911, 974, 8032, 8033, 8034, 8035, 8036, 8037, 8038, 8039, 8040, 8041, 8042, 8043, 8044, 8045, 8046, 8047, 8060, 8061, 8182, 8186, 8187)) c = "W";

                else if (MatchesAnyChar(c, 8096, 8097, 8098, 8099, 8100, 8101, 8102, 8103, 8104, 8105, 8106, 8107, 8108, 8109, 8110, 8111, 8178, 8179, 8180, 8183, 8188)) c = "WI";

                // An unmatched character reaches this line still holding its original
                // one-character value, which is how it passes through unchanged.
                s += c;
            }

            return s;
        }

        /// <summary>
        /// Converts each code with ChrW and compares it as a one-character string, returning true
        /// at the first match and false if no code matches or the list is empty.
        /// </summary>
        private static bool MatchesAnyChar(string c, params int[] codes)
        {
            foreach (int code in codes)
            {
                if (c == Strings.ChrW(code).ToString())
                    return true;
            }
            return false;
        }
    }
}
