using System.Security.Cryptography;
using System.Text;

namespace Utilities
{
    public static partial class StringUtils
    {
        /// <summary>
        /// The seven invisible Unicode controls that set or end right-to-left and left-to-right
        /// direction: two marks (U+200E, U+200F), two embeddings (U+202A, U+202B), two overrides
        /// (U+202D, U+202E) and U+202C, which closes the most recent embedding or override. They
        /// are plain UTF-16 code units in the Basic Multilingual Plane, so each matches exactly one
        /// char and no surrogate handling is needed. Element order carries no meaning for a
        /// membership test. Adding or removing an entry changes which characters count as direction
        /// controls everywhere this array is read.
        /// </summary>
        private static char[] bidiFormattingChars = new char[]
        {
              (char)0x200E, // LRM
              (char)0x200F, // RLM
              (char)0x202A, // LRE
              (char)0x202B, // RLE
              (char)0x202C, // PDF
              (char)0x202D, // LRO
              (char)0x202E // RLO
        };

        /// <summary>
        /// A default UnicodeEncoding is UTF-16 little-endian, and GetBytes writes no byte-order
        /// mark. Each char becomes two bytes, low byte first, so "ab" encodes as 61 00 62 00. Every
        /// hash built from these bytes depends on that layout. Switching to another encoding, such
        /// as UTF-8, or to big-endian would give different bytes for the same text, and hashes
        /// stored earlier would no longer match.
        /// </summary>
        private static UnicodeEncoding UE = new UnicodeEncoding();

        /// <summary>
        /// One MD5 instance is created once and shared across the whole static class. A
        /// HashAlgorithm instance holds internal state while it computes, so callers must not run
        /// it from more than one thread at the same time. The output is always 16 bytes, whatever
        /// the input length, including empty input.
        /// </summary>
        private static HashAlgorithm hashAlgorithm = MD5.Create();

        /// <summary>
        /// Maps a 4-bit value from 0 to 15 to its uppercase hex digit. A byte is written as two
        /// digits: the high nibble first, then the low nibble. For example, 0x3C gives hexDigits[3]
        /// = '3' and hexDigits[12] = 'C', producing "3C", so a 16-byte hash becomes 32 characters.
        /// Changing to lowercase changes every string built from this table, and text compared with
        /// strings made earlier would then differ.
        /// </summary>
        private static char[] hexDigits = new char[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        /// <summary>
        /// A fixed 13-byte salt that is combined with password bytes before hashing. The same salt
        /// is used for every password, so equal passwords give equal hashes. Changing its length or
        /// any byte changes every hash it produces, and hashes stored earlier would then fail to
        /// match.
        /// </summary>
        private static byte[] passwordSalt = new byte[]
        {
            0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D
        };

        // Sort keys for Hebrew letters and points, followed by Greek letters with their accented forms.
        private static GrkHebSortElement[] GrkHebSortElements = new GrkHebSortElement[]
        {
            // Hebrew letters
            new GrkHebSortElement { CP = 1470, UC = false, Key = new int[] { 65537 } },
            new GrkHebSortElement { CP = 1488, UC = false, Key = new int[] { 65538 } },
            new GrkHebSortElement { CP = 1489, UC = false, Key = new int[] { 65539 } },
            new GrkHebSortElement { CP = 1490, UC = false, Key = new int[] { 65540 } },
            new GrkHebSortElement { CP = 1491, UC = false, Key = new int[] { 65541 } },
            new GrkHebSortElement { CP = 1492, UC = false, Key = new int[] { 65542 } },
            new GrkHebSortElement { CP = 1493, UC = false, Key = new int[] { 65543 } },
            new GrkHebSortElement { CP = 1494, UC = false, Key = new int[] { 65544 } },
            new GrkHebSortElement { CP = 1495, UC = false, Key = new int[] { 65545 } },
            new GrkHebSortElement { CP = 1496, UC = false, Key = new int[] { 65546 } },
            new GrkHebSortElement { CP = 1497, UC = false, Key = new int[] { 65547 } },
            new GrkHebSortElement { CP = 1498, UC = false, Key = new int[] { 65548 } },
            new GrkHebSortElement { CP = 1499, UC = false, Key = new int[] { 65548 } },
            new GrkHebSortElement { CP = 1500, UC = false, Key = new int[] { 65549 } },
            new GrkHebSortElement { CP = 1501, UC = false, Key = new int[] { 65550 } },
            new GrkHebSortElement { CP = 1502, UC = false, Key = new int[] { 65550 } },
            new GrkHebSortElement { CP = 1503, UC = false, Key = new int[] { 65551 } },
            new GrkHebSortElement { CP = 1504, UC = false, Key = new int[] { 65551 } },
            new GrkHebSortElement { CP = 1505, UC = false, Key = new int[] { 65552 } },
            new GrkHebSortElement { CP = 1506, UC = false, Key = new int[] { 65553 } },
            new GrkHebSortElement { CP = 1507, UC = false, Key = new int[] { 65554 } },
            new GrkHebSortElement { CP = 1508, UC = false, Key = new int[] { 65554 } },
            new GrkHebSortElement { CP = 1509, UC = false, Key = new int[] { 65555 } },
            new GrkHebSortElement { CP = 1510, UC = false, Key = new int[] { 65555 } },
            new GrkHebSortElement { CP = 1511, UC = false, Key = new int[] { 65556 } },
            new GrkHebSortElement { CP = 1512, UC = false, Key = new int[] { 65557 } },
            new GrkHebSortElement { CP = 1513, UC = false, Key = new int[] { 65558 } },
            new GrkHebSortElement { CP = 1514, UC = false, Key = new int[] { 65560 } },

            // Hebrew points
            new GrkHebSortElement { CP = 1456, UC = false, Key = new int[] { 327688 } },
            new GrkHebSortElement { CP = 1457, UC = false, Key = new int[] { 327690 } },
            new GrkHebSortElement { CP = 1458, UC = false, Key = new int[] { 327689 } },
            new GrkHebSortElement { CP = 1459, UC = false, Key = new int[] { 327691 } },
            new GrkHebSortElement { CP = 1460, UC = false, Key = new int[] { 327685 } },
            new GrkHebSortElement { CP = 1461, UC = false, Key = new int[] { 327683 } },
            new GrkHebSortElement { CP = 1462, UC = false, Key = new int[] { 327684 } },
            new GrkHebSortElement { CP = 1463, UC = false, Key = new int[] { 327681 } },
            new GrkHebSortElement { CP = 1464, UC = false, Key = new int[] { 327682 } },
            new GrkHebSortElement { CP = 1465, UC = false, Key = new int[] { 327686 } },
            new GrkHebSortElement { CP = 1467, UC = false, Key = new int[] { 327687 } },

            // Greek alpha
            new GrkHebSortElement { CP = 945, UC = false, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7936, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7937, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 8112, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 8113, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7938, UC = false, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 7939, UC = true, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 8048, UC = true, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 7940, UC = false, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 7941, UC = true, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 8049, UC = true, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 7942, UC = false, Key = new int[] { 131073, 4, 0 } },
            new GrkHebSortElement { CP = 7943, UC = true, Key = new int[] { 131073, 4, 0 } },
            new GrkHebSortElement { CP = 8118, UC = true, Key = new int[] { 131073, 4, 0 } },
            new GrkHebSortElement { CP = 913, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7944, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7945, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 8120, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 8121, UC = true, Key = new int[] { 131073, 1, 0 } },
            new GrkHebSortElement { CP = 7946, UC = true, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 7947, UC = true, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 8122, UC = true, Key = new int[] { 131073, 2, 0 } },
            new GrkHebSortElement { CP = 7948, UC = true, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 7949, UC = true, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 8123, UC = true, Key = new int[] { 131073, 3, 0 } },
            new GrkHebSortElement { CP = 7950, UC = true, Key = new int[] { 131073, 4, 0 } },
            new GrkHebSortElement { CP = 7951, UC = true, Key = new int[] { 131073, 4, 0 } },
            new GrkHebSortElement { CP = 8064, UC = false, Key = new int[] { 131073, 9, 1 } },
            new GrkHebSortElement { CP = 8065, UC = true, Key = new int[] { 131073, 9, 1 } },
            new GrkHebSortElement { CP = 8115, UC = true, Key = new int[] { 131073, 9, 1 } },
            new GrkHebSortElement { CP = 8066, UC = false, Key = new int[] { 131073, 9, 2 } },
            new GrkHebSortElement { CP = 8067, UC = true, Key = new int[] { 131073, 9, 2 } },
            new GrkHebSortElement { CP = 8114, UC = true, Key = new int[] { 131073, 9, 2 } },
            new GrkHebSortElement { CP = 8068, UC = false, Key = new int[] { 131073, 9, 3 } },
            new GrkHebSortElement { CP = 8069, UC = true, Key = new int[] { 131073, 9, 3 } },
            new GrkHebSortElement { CP = 8116, UC = true, Key = new int[] { 131073, 9, 3 } },
            new GrkHebSortElement { CP = 8070, UC = false, Key = new int[] { 131073, 9, 4 } },
            new GrkHebSortElement { CP = 8071, UC = true, Key = new int[] { 131073, 9, 4 } },
            new GrkHebSortElement { CP = 8119, UC = true, Key = new int[] { 131073, 9, 4 } },
            new GrkHebSortElement { CP = 8072, UC = true, Key = new int[] { 131073, 9, 1 } },
            new GrkHebSortElement { CP = 8073, UC = true, Key = new int[] { 131073, 9, 1 } },
            new GrkHebSortElement { CP = 8074, UC = true, Key = new int[] { 131073, 9, 2 } },
            new GrkHebSortElement { CP = 8075, UC = true, Key = new int[] { 131073, 9, 2 } },
            new GrkHebSortElement { CP = 8076, UC = true, Key = new int[] { 131073, 9, 3 } },
            new GrkHebSortElement { CP = 8077, UC = true, Key = new int[] { 131073, 9, 3 } },
            new GrkHebSortElement { CP = 8078, UC = true, Key = new int[] { 131073, 9, 4 } },
            new GrkHebSortElement { CP = 8079, UC = true, Key = new int[] { 131073, 9, 4 } },
            new GrkHebSortElement { CP = 8124, UC = true, Key = new int[] { 131073, 9, 4 } },

            // Greek beta, gamma, delta
            new GrkHebSortElement { CP = 946, UC = false, Key = new int[] { 131074 } },
            new GrkHebSortElement { CP = 914, UC = true, Key = new int[] { 131074 } },
            new GrkHebSortElement { CP = 947, UC = false, Key = new int[] { 131075 } },
            new GrkHebSortElement { CP = 915, UC = true, Key = new int[] { 131075 } },
            new GrkHebSortElement { CP = 948, UC = false, Key = new int[] { 131076 } },
            new GrkHebSortElement { CP = 916, UC = true, Key = new int[] { 131076 } },

            // Greek epsilon
            new GrkHebSortElement { CP = 949, UC = false, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7952, UC = true, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7953, UC = true, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7954, UC = false, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 7955, UC = true, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 8050, UC = true, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 7956, UC = false, Key = new int[] { 131077, 3, 0 } },
            new GrkHebSortElement { CP = 7957, UC = true, Key = new int[] { 131077, 3, 0 } },
            new GrkHebSortElement { CP = 8051, UC = true, Key = new int[] { 131077, 3, 0 } },
            new GrkHebSortElement { CP = 917, UC = false, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7960, UC = true, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7961, UC = true, Key = new int[] { 131077, 1, 0 } },
            new GrkHebSortElement { CP = 7962, UC = false, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 7963, UC = true, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 8136, UC = true, Key = new int[] { 131077, 2, 0 } },
            new GrkHebSortElement { CP = 7964, UC = false, Key = new int[] { 131077, 3, 0 } },
            new GrkHebSortElement { CP = 7965, UC = true, Key = new int[] { 131077, 3, 0 } },
            new GrkHebSortElement { CP = 8137, UC = true, Key = new int[] { 131077, 3, 0 } },

            // Greek zeta
            new GrkHebSortElement { CP = 950, UC = false, Key = new int[] { 131078 } },
            new GrkHebSortElement { CP = 918, UC = true, Key = new int[] { 131078 } },

            // Greek eta
            new GrkHebSortElement { CP = 951, UC = false, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7968, UC = true, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7969, UC = true, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7970, UC = false, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 7971, UC = true, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 8052, UC = true, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 7972, UC = false, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 7973, UC = true, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 8053, UC = true, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 7974, UC = false, Key = new int[] { 131079, 4, 0 } },
            new GrkHebSortElement { CP = 7975, UC = true, Key = new int[] { 131079, 4, 0 } },
            new GrkHebSortElement { CP = 919, UC = true, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7976, UC = true, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7977, UC = true, Key = new int[] { 131079, 1, 0 } },
            new GrkHebSortElement { CP = 7978, UC = true, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 7979, UC = true, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 8138, UC = true, Key = new int[] { 131079, 2, 0 } },
            new GrkHebSortElement { CP = 7980, UC = true, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 7981, UC = true, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 8139, UC = true, Key = new int[] { 131079, 3, 0 } },
            new GrkHebSortElement { CP = 7982, UC = true, Key = new int[] { 131079, 4, 0 } },
            new GrkHebSortElement { CP = 7983, UC = true, Key = new int[] { 131079, 4, 0 } },
            new GrkHebSortElement { CP = 8134, UC = true, Key = new int[] { 131079, 4, 0 } },
            new GrkHebSortElement { CP = 8080, UC = false, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8081, UC = true, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8131, UC = true, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8082, UC = false, Key = new int[] { 131079, 9, 2 } },
            new GrkHebSortElement { CP = 8083, UC = true, Key = new int[] { 131079, 9, 2 } },
            new GrkHebSortElement { CP = 8130, UC = true, Key = new int[] { 131079, 9, 2 } },
            new GrkHebSortElement { CP = 8084, UC = false, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8085, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8132, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8086, UC = false, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8087, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8135, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8088, UC = true, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8089, UC = true, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8140, UC = true, Key = new int[] { 131079, 9, 1 } },
            new GrkHebSortElement { CP = 8090, UC = true, Key = new int[] { 131079, 9, 2 } },
            new GrkHebSortElement { CP = 8091, UC = true, Key = new int[] { 131079, 9, 2 } },
            new GrkHebSortElement { CP = 8092, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8093, UC = true, Key = new int[] { 131079, 9, 3 } },
            new GrkHebSortElement { CP = 8094, UC = true, Key = new int[] { 131079, 9, 4 } },
            new GrkHebSortElement { CP = 8095, UC = true, Key = new int[] { 131079, 9, 4 } },

            // Greek theta
            new GrkHebSortElement { CP = 952, UC = false, Key = new int[] { 131080 } },
            new GrkHebSortElement { CP = 920, UC = true, Key = new int[] { 131080 } },

            // Greek iota
            new GrkHebSortElement { CP = 953, UC = false, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7984, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7985, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 8144, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 8145, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7986, UC = false, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 7987, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 8054, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 8146, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 7988, UC = false, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 7989, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 8055, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 8147, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 7990, UC = false, Key = new int[] { 131081, 4, 0 } },
            new GrkHebSortElement { CP = 7991, UC = true, Key = new int[] { 131081, 4, 0 } },
            new GrkHebSortElement { CP = 921, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7992, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7993, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 8151, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 8152, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 8153, UC = true, Key = new int[] { 131081, 1, 0 } },
            new GrkHebSortElement { CP = 7994, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 7995, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 8154, UC = true, Key = new int[] { 131081, 2, 0 } },
            new GrkHebSortElement { CP = 7996, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 7997, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 8155, UC = true, Key = new int[] { 131081, 3, 0 } },
            new GrkHebSortElement { CP = 7998, UC = true, Key = new int[] { 131081, 4, 0 } },
            new GrkHebSortElement { CP = 7999, UC = true, Key = new int[] { 131081, 4, 0 } },
            new GrkHebSortElement { CP = 8150, UC = true, Key = new int[] { 131081, 4, 0 } },

            // Greek kappa, lambda, mu, nu, xi
            new GrkHebSortElement { CP = 954, UC = false, Key = new int[] { 131082 } },
            new GrkHebSortElement { CP = 922, UC = true, Key = new int[] { 131082 } },
            new GrkHebSortElement { CP = 955, UC = false, Key = new int[] { 131083 } },
            new GrkHebSortElement { CP = 923, UC = true, Key = new int[] { 131083 } },
            new GrkHebSortElement { CP = 956, UC = false, Key = new int[] { 131084 } },
            new GrkHebSortElement { CP = 924, UC = true, Key = new int[] { 131084 } },
            new GrkHebSortElement { CP = 957, UC = false, Key = new int[] { 131085 } },
            new GrkHebSortElement { CP = 925, UC = true, Key = new int[] { 131085 } },
            new GrkHebSortElement { CP = 958, UC = false, Key = new int[] { 131086 } },
            new GrkHebSortElement { CP = 926, UC = true, Key = new int[] { 131086 } },

            // Greek omicron
            new GrkHebSortElement { CP = 959, UC = false, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8000, UC = true, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8001, UC = true, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8002, UC = false, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8003, UC = true, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8056, UC = true, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8004, UC = false, Key = new int[] { 131087, 3, 0 } },
            new GrkHebSortElement { CP = 8005, UC = true, Key = new int[] { 131087, 3, 0 } },
            new GrkHebSortElement { CP = 8057, UC = true, Key = new int[] { 131087, 3, 0 } },
            new GrkHebSortElement { CP = 927, UC = true, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8008, UC = true, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8009, UC = true, Key = new int[] { 131087, 1, 0 } },
            new GrkHebSortElement { CP = 8010, UC = true, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8011, UC = true, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8184, UC = true, Key = new int[] { 131087, 2, 0 } },
            new GrkHebSortElement { CP = 8012, UC = true, Key = new int[] { 131087, 3, 0 } },
            new GrkHebSortElement { CP = 8013, UC = true, Key = new int[] { 131087, 3, 0 } },
            new GrkHebSortElement { CP = 8185, UC = true, Key = new int[] { 131087, 3, 0 } },

            // Greek pi, rho, sigma, tau
            new GrkHebSortElement { CP = 960, UC = false, Key = new int[] { 131088 } },
            new GrkHebSortElement { CP = 928, UC = true, Key = new int[] { 131088 } },
            new GrkHebSortElement { CP = 961, UC = false, Key = new int[] { 131089 } },
            new GrkHebSortElement { CP = 8164, UC = true, Key = new int[] { 131089 } },
            new GrkHebSortElement { CP = 8165, UC = true, Key = new int[] { 131089 } },
            new GrkHebSortElement { CP = 929, UC = true, Key = new int[] { 131089 } },
            new GrkHebSortElement { CP = 8172, UC = true, Key = new int[] { 131089 } },
            new GrkHebSortElement { CP = 962, UC = false, Key = new int[] { 131090 } },
            new GrkHebSortElement { CP = 963, UC = true, Key = new int[] { 131090 } },
            new GrkHebSortElement { CP = 931, UC = true, Key = new int[] { 131090 } },
            new GrkHebSortElement { CP = 964, UC = false, Key = new int[] { 131091 } },
            new GrkHebSortElement { CP = 932, UC = true, Key = new int[] { 131091 } },

            // Greek upsilon
            new GrkHebSortElement { CP = 965, UC = false, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8016, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8017, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8160, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8018, UC = false, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8019, UC = true, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8058, UC = true, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8162, UC = true, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8020, UC = false, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8021, UC = true, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8059, UC = true, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8163, UC = true, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8022, UC = false, Key = new int[] { 131092, 4, 0 } },
            new GrkHebSortElement { CP = 8023, UC = true, Key = new int[] { 131092, 4, 0 } },
            new GrkHebSortElement { CP = 8166, UC = true, Key = new int[] { 131092, 4, 0 } },
            new GrkHebSortElement { CP = 8167, UC = true, Key = new int[] { 131092, 4, 0 } },
            new GrkHebSortElement { CP = 933, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8025, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8168, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8169, UC = true, Key = new int[] { 131092, 1, 0 } },
            new GrkHebSortElement { CP = 8027, UC = true, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8170, UC = true, Key = new int[] { 131092, 2, 0 } },
            new GrkHebSortElement { CP = 8029, UC = true, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8171, UC = true, Key = new int[] { 131092, 3, 0 } },
            new GrkHebSortElement { CP = 8031, UC = true, Key = new int[] { 131092, 4, 0 } },

            // Greek phi, chi, psi
            new GrkHebSortElement { CP = 966, UC = false, Key = new int[] { 131093 } },
            new GrkHebSortElement { CP = 934, UC = true, Key = new int[] { 131093 } },
            new GrkHebSortElement { CP = 967, UC = false, Key = new int[] { 131094 } },
            new GrkHebSortElement { CP = 935, UC = true, Key = new int[] { 131094 } },
            new GrkHebSortElement { CP = 968, UC = false, Key = new int[] { 131095 } },
            new GrkHebSortElement { CP = 936, UC = true, Key = new int[] { 131095 } },

            // Greek omega
            new GrkHebSortElement { CP = 969, UC = false, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8032, UC = true, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8033, UC = true, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8034, UC = false, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8035, UC = true, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8060, UC = true, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8036, UC = false, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8037, UC = true, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8061, UC = true, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8038, UC = false, Key = new int[] { 131096, 4, 0 } },
            new GrkHebSortElement { CP = 8039, UC = true, Key = new int[] { 131096, 4, 0 } },
            new GrkHebSortElement { CP = 8182, UC = true, Key = new int[] { 131096, 4, 0 } },
            new GrkHebSortElement { CP = 937, UC = true, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8040, UC = true, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8041, UC = true, Key = new int[] { 131096, 1, 0 } },
            new GrkHebSortElement { CP = 8042, UC = true, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8043, UC = true, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8186, UC = true, Key = new int[] { 131096, 2, 0 } },
            new GrkHebSortElement { CP = 8044, UC = true, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8045, UC = true, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8187, UC = true, Key = new int[] { 131096, 3, 0 } },
            new GrkHebSortElement { CP = 8046, UC = true, Key = new int[] { 131096, 4, 0 } },
            new GrkHebSortElement { CP = 8047, UC = true, Key = new int[] { 131096, 4, 0 } },
            new GrkHebSortElement { CP = 8096, UC = false, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8097, UC = true, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8179, UC = true, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8098, UC = false, Key = new int[] { 131096, 9, 2 } },
            new GrkHebSortElement { CP = 8099, UC = true, Key = new int[] { 131096, 9, 2 } },
            new GrkHebSortElement { CP = 8178, UC = true, Key = new int[] { 131096, 9, 2 } },
            new GrkHebSortElement { CP = 8100, UC = false, Key = new int[] { 131096, 9, 3 } },
            new GrkHebSortElement { CP = 8101, UC = true, Key = new int[] { 131096, 9, 3 } },
            new GrkHebSortElement { CP = 8180, UC = true, Key = new int[] { 131096, 9, 3 } },
            new GrkHebSortElement { CP = 8102, UC = false, Key = new int[] { 131096, 9, 4 } },
            new GrkHebSortElement { CP = 8103, UC = true, Key = new int[] { 131096, 9, 4 } },
            new GrkHebSortElement { CP = 8183, UC = true, Key = new int[] { 131096, 9, 4 } },
            new GrkHebSortElement { CP = 8104, UC = true, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8105, UC = true, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8188, UC = true, Key = new int[] { 131096, 9, 1 } },
            new GrkHebSortElement { CP = 8106, UC = true, Key = new int[] { 131096, 9, 2 } },
            new GrkHebSortElement { CP = 8107, UC = true, Key = new int[] { 131096, 9, 2 } },
            new GrkHebSortElement { CP = 8108, UC = true, Key = new int[] { 131096, 9, 3 } },
            new GrkHebSortElement { CP = 8109, UC = true, Key = new int[] { 131096, 9, 3 } },
            new GrkHebSortElement { CP = 8110, UC = true, Key = new int[] { 131096, 9, 4 } },
            new GrkHebSortElement { CP = 8111, UC = true, Key = new int[] { 131096, 9, 4 } }
        };
    }
}
