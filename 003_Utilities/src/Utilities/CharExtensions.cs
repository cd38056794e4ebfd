/*
 * Reports whether a character, or an integer code point, falls inside one of two fixed tables of
 * inclusive numeric ranges. Each table is a private static array of CharRange entries sorted by
 * ascending Start. Every lookup walks its table from the front and stops as soon as an entry
 * starts past the value, so that sort order is what makes the early exit correct. IsRandALCat
 * reads the first table, and both IsLCat overloads read the second. The char overload widens the
 * character to its numeric value; the int overload also accepts values above 0xFFFF, which a char
 * cannot hold. Nothing in the class changes the tables after initialization, so calls can be made
 * in any order.
 */
namespace Utilities
{
    /// <summary>
    /// Because it is a static class and the char methods take a `this char` parameter, they can be
    /// called as c.IsRandALCat() or c.IsLCat(). The int overload of IsLCat has no `this` modifier,
    /// so it must be called as CharExtensions.IsLCat(value).
    /// </summary>
    public static class CharExtensions
    {
        /// <summary>
        /// One inclusive span of numeric values, from Start through End. A single value is written
        /// with only Start set, which leaves End at its default of 0. The lookups then match it
        /// only through the Start equality test, because the span test needs Start below the value
        /// and End at or above it.
        /// </summary>
        private class CharRange
        {
            /// <summary>
            /// Lowest value covered. The tables rely on Start increasing from each entry to the
            /// next, because every lookup stops at the first Start greater than the value it is
            /// looking for.
            /// </summary>
            public int Start { get; set; }
            /// <summary>
            /// Highest value covered, inclusive. When End is left at 0, the entry covers Start
            /// alone. For example, { Start = 1470 } matches 1470 but not 1471, since the span test
            /// 0 &gt;= 1471 is false.
            /// </summary>
            public int End { get; set; }
        }

        /// <summary>
        /// The 34 entries are in ascending Start order and do not overlap, and every End is below
        /// 0xFFFF, so any entry can be reached by a char. New entries must be inserted in Start
        /// order. An entry placed after one with a larger Start would never be examined for its own
        /// values, because the loop breaks at that larger Start first. Every call shares this
        /// array, and nothing in this class writes to it after the static initializer runs.
        /// </summary>
        private static CharRange[] RandALCatCharRangeArray = new CharRange[] { 
            new CharRange { Start = 1470 }, 
            new CharRange { Start = 1472 }, 
            new CharRange { Start = 1475 }, 
            new CharRange { Start = 1488, End = 1514 }, 
            new CharRange { Start = 1520, End = 1524 },
            new CharRange { Start = 1563 },
            new CharRange { Start = 1567 },
            new CharRange { Start = 1569, End = 1594 },
            new CharRange { Start = 1600, End = 1610 },
            new CharRange { Start = 1645, End = 1647 },
            new CharRange { Start = 1649, End = 1749 },
            new CharRange { Start = 1757},
            new CharRange { Start = 1765, End = 1766},
            new CharRange { Start = 1786, End = 1790 },
            new CharRange { Start = 1792, End = 1805 },
            new CharRange { Start = 1808},
            new CharRange { Start = 1810, End = 1836},
            new CharRange { Start = 1920, End = 1957},
            new CharRange { Start = 1969},
            new CharRange { Start = 8207},
            new CharRange { Start = 64285},
            new CharRange { Start = 64287, End = 64296},
            new CharRange { Start = 64298, End = 64310},
            new CharRange { Start = 64312, End = 64316},
            new CharRange { Start = 64318},
            new CharRange { Start = 64320, End = 64321},
            new CharRange { Start = 64323, End = 64324},
            new CharRange { Start = 64326, End = 64433},
            new CharRange { Start = 64467, End = 64829},
            new CharRange { Start = 64848, End = 64911},
            new CharRange { Start = 64914, End = 64967},
            new CharRange { Start = 65008, End = 65020},
            new CharRange { Start = 65136, End = 65140},
            new CharRange { Start = 65142, End = 65276},
        };


        /// <summary>
        /// Returns true when the character's numeric value equals the Start of an entry or lies
        /// inside a Start..End span; otherwise it returns false. Trace for c = 1500: the entries
        /// 1470, 1472 and 1475 start below it but have End 0, so neither test fires. Then
        /// 1488..1514 gives 1488 &lt; 1500 and 1514 &gt;= 1500, so the method returns true. For c =
        /// 1515 the span test on 1488..1514 fails, and the next entry starts at 1520, so the loop
        /// breaks and the method returns false.
        /// </summary>
        public static bool IsRandALCat(this char c)
        {
            // This is a linear scan from the first entry, so the work grows with how far into the
            // table the value lies. Any value above 65276, the last End, is compared against all
            // 34 entries before falling out of the loop.
            foreach (CharRange cr in RandALCatCharRangeArray)
            {
                // The char is implicitly widened to int for each comparison with Start and End. A
                // value below the first Start, such as 65, breaks on the very first entry, and the
                // method returns false after a single comparison.
                if (cr.Start > c)
                {
                    //Since the array is in order of range.Start, when cr.Start exceeds c, none of the following cr's
                    //will contain c.
                    break;
                }

                // This test catches single-value entries, and also the first value of a span. The
                // span test below uses a strict < on Start and so would miss that first value; for
                // example, c = 1488 matches here rather than there.
                if(cr.Start == c)
                    return true;

                // The strict lower bound and inclusive upper bound, together with the equality
                // test above, make each span cover Start through End inclusive. Entries whose End
                // is 0 can never pass this test for any value above Start.
                if (cr.Start < c && cr.End >= c)
                {
                    return true;
                }
            }
            // Reached either through the break, when the value falls in a gap between entries, or
            // after the scan passes the last entry.
            return false;
        }



        //Assuming I did my UnicodeData.txt processing correctly, this is ALL the unicode characters that are classified
        //as having L* class.
        private static CharRange[] LCatCharRangeArray = new CharRange[] {
            new CharRange { Start = 65, End = 90 },
            new CharRange { Start = 97, End = 122 },
            new CharRange { Start = 170 },
            new CharRange { Start = 181 },
            new CharRange { Start = 186 },
            new CharRange { Start = 192, End = 214 },
            new CharRange { Start = 216, End = 246 },
            new CharRange { Start = 248, End = 544 },
            new CharRange { Start = 546, End = 563 },
            new CharRange { Start = 592, End = 685 },
            new CharRange { Start = 688, End = 696 },
            new CharRange { Start = 699, End = 705 },
            new CharRange { Start = 720, End = 721 },
            new CharRange { Start = 736, End = 740 },
            new CharRange { Start = 750 },
            new CharRange { Start = 890 },
            new CharRange { Start = 902 },
            new CharRange { Start = 904, End = 906 },
            new CharRange { Start = 908 },
            new CharRange { Start = 910, End = 929 },
            new CharRange { Start = 931, End = 974 },
            new CharRange { Start = 976, End = 1013 },
            new CharRange { Start = 1024, End = 1154 },
            new CharRange { Start = 1162, End = 1230 },
            new CharRange { Start = 1232, End = 1269 },
            new CharRange { Start = 1272, End = 1273 },
            new CharRange { Start = 1280, End = 1295 },
            new CharRange { Start = 1329, End = 1366 },
            new CharRange { Start = 1369, End = 1375 },
            new CharRange { Start = 1377, End = 1415 },
            new CharRange { Start = 1417, },
            new CharRange { Start = 2307, },
            new CharRange { Start = 2309, End = 2361 },
            new CharRange { Start = 2365, End = 2368 },
            new CharRange { Start = 2377, End = 2380 },
            new CharRange { Start = 2384, },
            new CharRange { Start = 2392, End = 2401 },
            new CharRange { Start = 2404, End = 2416 },
            new CharRange { Start = 2434, End = 2435 },
            new CharRange { Start = 2437, End = 2444 },
            new CharRange { Start = 2447, End = 2448 },
            new CharRange { Start = 2451, End = 2472 },
            new CharRange { Start = 2474, End = 2480 },
            new CharRange { Start = 2482, },
            new CharRange { Start = 2486, End = 2489 },
            new CharRange { Start = 2494, End = 2496 },
            new CharRange { Start = 2503, End = 2504 },
            new CharRange { Start = 2507, End = 2508 },
            new CharRange { Start = 2519, },
            new CharRange { Start = 2524, End = 2525 },
            new CharRange { Start = 2527, End = 2529 },
            new CharRange { Start = 2534, End = 2545 },
            new CharRange { Start = 2548, End = 2554 },
            new CharRange { Start = 2565, End = 2570 },
            new CharRange { Start = 2575, End = 2576 },
            new CharRange { Start = 2579, End = 2600 },
            new CharRange { Start = 2602, End = 2608 },
            new CharRange { Start = 2610, End = 2611 },
            new CharRange { Start = 2613, End = 2614 },
            new CharRange { Start = 2616, End = 2617 },
            new CharRange { Start = 2622, End = 2624 },
            new CharRange { Start = 2649, End = 2652 },
            new CharRange { Start = 2654, },
            new CharRange { Start = 2662, End = 2671 },
            new CharRange { Start = 2674, End = 2676 },
            new CharRange { Start = 2691, },
            new CharRange { Start = 2693, End = 2699 },
            new CharRange { Start = 2701, },
            new CharRange { Start = 2703, End = 2705 },
            new CharRange { Start = 2707, End = 2728 },
            new CharRange { Start = 2730, End = 2736 },
            new CharRange { Start = 2738, End = 2739 },
            new CharRange { Start = 2741, End = 2745 },
            new CharRange { Start = 2749, End = 2752 },
            new CharRange { Start = 2761, },
            new CharRange { Start = 2763, End = 2764 },
            new CharRange { Start = 2768, },
            new CharRange { Start = 2784, },
            new CharRange { Start = 2790, End = 2799 },
            new CharRange { Start = 2818, End = 2819 },
            new CharRange { Start = 2821, End = 2828 },
            new CharRange { Start = 2831, End = 2832 },
            new CharRange { Start = 2835, End = 2856 },
            new CharRange { Start = 2858, End = 2864 },
            new CharRange { Start = 2866, End = 2867 },
            new CharRange { Start = 2870, End = 2873 },
            new CharRange { Start = 2877, End = 2878 },
            new CharRange { Start = 2880, },
            new CharRange { Start = 2887, End = 2888 },
            new CharRange { Start = 2891, End = 2892 },
            new CharRange { Start = 2903, },
            new CharRange { Start = 2908, End = 2909 },
            new CharRange { Start = 2911, End = 2913 },
            new CharRange { Start = 2918, End = 2928 },
            new CharRange { Start = 2947, },
            new CharRange { Start = 2949, End = 2954 },
            new CharRange { Start = 2958, End = 2960 },
            new CharRange { Start = 2962, End = 2965 },
            new CharRange { Start = 2969, End = 2970 },
            new CharRange { Start = 2972, },
            new CharRange { Start = 2974, End = 2975 },
            new CharRange { Start = 2979, End = 2980 },
            new CharRange { Start = 2984, End = 2986 },
            new CharRange { Start = 2990, End = 2997 },
            new CharRange { Start = 2999, End = 3001 },
            new CharRange { Start = 3006, End = 3007 },
            new CharRange { Start = 3009, End = 3010 },
            new CharRange { Start = 3014, End = 3016 },
            new CharRange { Start = 3018, End = 3020 },
            new CharRange { Start = 3031, },
            new CharRange { Start = 3047, End = 3058 },
            new CharRange { Start = 3073, End = 3075 },
            new CharRange { Start = 3077, End = 3084 },
            new CharRange { Start = 3086, End = 3088 },
            new CharRange { Start = 3090, End = 3112 },
            new CharRange { Start = 3114, End = 3123 },
            new CharRange { Start = 3125, End = 3129 },
            new CharRange { Start = 3137, End = 3140 },
            new CharRange { Start = 3168, End = 3169 },
            new CharRange { Start = 3174, End = 3183 },
            new CharRange { Start = 3202, End = 3203 },
            new CharRange { Start = 3205, End = 3212 },
            new CharRange { Start = 3214, End = 3216 },
            new CharRange { Start = 3218, End = 3240 },
            new CharRange { Start = 3242, End = 3251 },
            new CharRange { Start = 3253, End = 3257 },
            new CharRange { Start = 3262, },
            new CharRange { Start = 3264, End = 3268 },
            new CharRange { Start = 3271, End = 3272 },
            new CharRange { Start = 3274, End = 3275 },
            new CharRange { Start = 3285, End = 3286 },
            new CharRange { Start = 3294, },
            new CharRange { Start = 3296, End = 3297 },
            new CharRange { Start = 3302, End = 3311 },
            new CharRange { Start = 3330, End = 3331 },
            new CharRange { Start = 3333, End = 3340 },
            new CharRange { Start = 3342, End = 3344 },
            new CharRange { Start = 3346, End = 3368 },
            new CharRange { Start = 3370, End = 3385 },
            new CharRange { Start = 3390, End = 3392 },
            new CharRange { Start = 3398, End = 3400 },
            new CharRange { Start = 3402, End = 3404 },
            new CharRange { Start = 3415, },
            new CharRange { Start = 3424, End = 3425 },
            new CharRange { Start = 3430, End = 3439 },
            new CharRange { Start = 3458, End = 3459 },
            new CharRange { Start = 3461, End = 3478 },
            new CharRange { Start = 3482, End = 3505 },
            new CharRange { Start = 3507, End = 3515 },
            new CharRange { Start = 3517, },
            new CharRange { Start = 3520, End = 3526 },
            new CharRange { Start = 3535, End = 3537 },
            new CharRange { Start = 3544, End = 3551 },
            new CharRange { Start = 3570, End = 3572 },
            new CharRange { Start = 3585, End = 3632 },
            new CharRange { Start = 3634, End = 3635 },
            new CharRange { Start = 3648, End = 3654 },
            new CharRange { Start = 3663, End = 3675 },
            new CharRange { Start = 3713, End = 3714 },
            new CharRange { Start = 3716, },
            new CharRange { Start = 3719, End = 3720 },
            new CharRange { Start = 3722, },
            new CharRange { Start = 3725, },
            new CharRange { Start = 3732, End = 3735 },
            new CharRange { Start = 3737, End = 3743 },
            new CharRange { Start = 3745, End = 3747 },
            new CharRange { Start = 3749, },
            new CharRange { Start = 3751, },
            new CharRange { Start = 3754, End = 3755 },
            new CharRange { Start = 3757, End = 3760 },
            new CharRange { Start = 3762, End = 3763 },
            new CharRange { Start = 3773, },
            new CharRange { Start = 3776, End = 3780 },
            new CharRange { Start = 3782, },
            new CharRange { Start = 3792, End = 3801 },
            new CharRange { Start = 3804, End = 3805 },
            new CharRange { Start = 3840, End = 3863 },
            new CharRange { Start = 3866, End = 3892 },
            new CharRange { Start = 3894, },
            new CharRange { Start = 3896, },
            new CharRange { Start = 3902, End = 3911 },
            new CharRange { Start = 3913, End = 3946 },
            new CharRange { Start = 3967, },
            new CharRange { Start = 3973, },
            new CharRange { Start = 3976, End = 3979 },
            new CharRange { Start = 4030, End = 4037 },
            new CharRange { Start = 4039, End = 4044 },
            new CharRange { Start = 4047, },
            new CharRange { Start = 4096, End = 4129 },
            new CharRange { Start = 4131, End = 4135 },
            new CharRange { Start = 4137, End = 4138 },
            new CharRange { Start = 4140, },
            new CharRange { Start = 4145, },
            new CharRange { Start = 4152, },
            new CharRange { Start = 4160, End = 4183 },
            new CharRange { Start = 4256, End = 4293 },
            new CharRange { Start = 4304, End = 4344 },
            new CharRange { Start = 4347, },
            new CharRange { Start = 4352, End = 4441 },
            new CharRange { Start = 4447, End = 4514 },
            new CharRange { Start = 4520, End = 4601 },
            new CharRange { Start = 4608, End = 4614 },
            new CharRange { Start = 4616, End = 4678 },
            new CharRange { Start = 4680, },
            new CharRange { Start = 4682, End = 4685 },
            new CharRange { Start = 4688, End = 4694 },
            new CharRange { Start = 4696, },
            new CharRange { Start = 4698, End = 4701 },
            new CharRange { Start = 4704, End = 4742 },
            new CharRange { Start = 4744, },
            new CharRange { Start = 4746, End = 4749 },
            new CharRange { Start = 4752, End = 4782 },
            new CharRange { Start = 4784, },
            new CharRange { Start = 4786, End = 4789 },
            new CharRange { Start = 4792, End = 4798 },
            new CharRange { Start = 4800, },
            new CharRange { Start = 4802, End = 4805 },
            new CharRange { Start = 4808, End = 4814 },
            new CharRange { Start = 4816, End = 4822 },
            new CharRange { Start = 4824, End = 4846 },
            new CharRange { Start = 4848, End = 4878 },
            new CharRange { Start = 4880, },
            new CharRange { Start = 4882, End = 4885 },
            new CharRange { Start = 4888, End = 4894 },
            new CharRange { Start = 4896, End = 4934 },
            new CharRange { Start = 4936, End = 4954 },
            new CharRange { Start = 4961, End = 4988 },
            new CharRange { Start = 5024, End = 5108 },
            new CharRange { Start = 5121, End = 5750 },
            new CharRange { Start = 5761, End = 5786 },
            new CharRange { Start = 5792, End = 5872 },
            new CharRange { Start = 5888, End = 5900 },
            new CharRange { Start = 5902, End = 5905 },
            new CharRange { Start = 5920, End = 5937 },
            new CharRange { Start = 5941, End = 5942 },
            new CharRange { Start = 5952, End = 5969 },
            new CharRange { Start = 5984, End = 5996 },
            new CharRange { Start = 5998, End = 6000 },
            new CharRange { Start = 6016, End = 6070 },
            new CharRange { Start = 6078, End = 6085 },
            new CharRange { Start = 6087, End = 6088 },
            new CharRange { Start = 6100, End = 6106 },
            new CharRange { Start = 6108, },
            new CharRange { Start = 6112, End = 6121 },
            new CharRange { Start = 6160, End = 6169 },
            new CharRange { Start = 6176, End = 6263 },
            new CharRange { Start = 6272, End = 6312 },
            new CharRange { Start = 7680, End = 7835 },
            new CharRange { Start = 7840, End = 7929 },
            new CharRange { Start = 7936, End = 7957 },
            new CharRange { Start = 7960, End = 7965 },
            new CharRange { Start = 7968, End = 8005 },
            new CharRange { Start = 8008, End = 8013 },
            new CharRange { Start = 8016, End = 8023 },
            new CharRange { Start = 8025, },
            new CharRange { Start = 8027, },
            new CharRange { Start = 8029, },
            new CharRange { Start = 8031, End = 8061 },
            new CharRange { Start = 8064, End = 8116 },
            new CharRange { Start = 8118, End = 8124 },
            new CharRange { Start = 8126, },
            new CharRange { Start = 8130, End = 8132 },
            new CharRange { Start = 8134, End = 8140 },
            new CharRange { Start = 8144, End = 8147 },
            new CharRange { Start = 8150, End = 8155 },
            new CharRange { Start = 8160, End = 8172 },
            new CharRange { Start = 8178, End = 8180 },
            new CharRange { Start = 8182, End = 8188 },
            new CharRange { Start = 8206, },
            new CharRange { Start = 8305, },
            new CharRange { Start = 8319, },
            new CharRange { Start = 8450, },
            new CharRange { Start = 8455, },
            new CharRange { Start = 8458, End = 8467 },
            new CharRange { Start = 8469, },
            new CharRange { Start = 8473, End = 8477 },
            new CharRange { Start = 8484, },
            new CharRange { Start = 8486, },
            new CharRange { Start = 8488, },
            new CharRange { Start = 8490, End = 8493 },
            new CharRange { Start = 8495, End = 8497 },
            new CharRange { Start = 8499, End = 8505 },
            new CharRange { Start = 8509, End = 8511 },
            new CharRange { Start = 8517, End = 8521 },
            new CharRange { Start = 8544, End = 8579 },
            new CharRange { Start = 9014, End = 9082 },
            new CharRange { Start = 9109, },
            new CharRange { Start = 9372, End = 9449 },
            new CharRange { Start = 12293, End = 12295 },
            new CharRange { Start = 12321, End = 12329 },
            new CharRange { Start = 12337, End = 12341 },
            new CharRange { Start = 12344, End = 12348 },
            new CharRange { Start = 12353, End = 12438 },
            new CharRange { Start = 12445, End = 12447 },
            new CharRange { Start = 12449, End = 12538 },
            new CharRange { Start = 12540, End = 12543 },
            new CharRange { Start = 12549, End = 12588 },
            new CharRange { Start = 12593, End = 12686 },
            new CharRange { Start = 12688, End = 12727 },
            new CharRange { Start = 12784, End = 12828 },
            new CharRange { Start = 12832, End = 12867 },
            new CharRange { Start = 12896, End = 12923 },
            new CharRange { Start = 12927, End = 12976 },
            new CharRange { Start = 12992, End = 13003 },
            new CharRange { Start = 13008, End = 13054 },
            new CharRange { Start = 13056, End = 13174 },
            new CharRange { Start = 13179, End = 13277 },
            new CharRange { Start = 13280, End = 13310 },
            new CharRange { Start = 13312, End = 19893 },
            new CharRange { Start = 19968, End = 40869 },
            new CharRange { Start = 40960, End = 42124 },
            new CharRange { Start = 44032, End = 55203 },
            new CharRange { Start = 55296, End = 64045 },
            new CharRange { Start = 64048, End = 64106 },
            new CharRange { Start = 64256, End = 64262 },
            new CharRange { Start = 64275, End = 64279 },
            new CharRange { Start = 65313, End = 65338 },
            new CharRange { Start = 65345, End = 65370 },
            new CharRange { Start = 65382, End = 65470 },
            new CharRange { Start = 65474, End = 65479 },
            new CharRange { Start = 65482, End = 65487 },
            new CharRange { Start = 65490, End = 65495 },
            new CharRange { Start = 65498, End = 65500 },
            new CharRange { Start = 66304, End = 66334 },
            new CharRange { Start = 66336, End = 66339 },
            new CharRange { Start = 66352, End = 66378 },
            new CharRange { Start = 66560, End = 66597 },
            new CharRange { Start = 66600, End = 66637 },
            new CharRange { Start = 118784, End = 119029 },
            new CharRange { Start = 119040, End = 119078 },
            new CharRange { Start = 119082, End = 119142 },
            new CharRange { Start = 119146, End = 119154 },
            new CharRange { Start = 119171, End = 119172 },
            new CharRange { Start = 119180, End = 119209 },
            new CharRange { Start = 119214, End = 119261 },
            new CharRange { Start = 119808, End = 119892 },
            new CharRange { Start = 119894, End = 119964 },
            new CharRange { Start = 119966, End = 119967 },
            new CharRange { Start = 119970, },
            new CharRange { Start = 119973, End = 119974 },
            new CharRange { Start = 119977, End = 119980 },
            new CharRange { Start = 119982, End = 119993 },
            new CharRange { Start = 119995, },
            new CharRange { Start = 119997, End = 120000 },
            new CharRange { Start = 120002, End = 120003 },
            new CharRange { Start = 120005, End = 120069 },
            new CharRange { Start = 120071, End = 120074 },
            new CharRange { Start = 120077, End = 120084 },
            new CharRange { Start = 120086, End = 120092 },
            new CharRange { Start = 120094, End = 120121 },
            new CharRange { Start = 120123, End = 120126 },
            new CharRange { Start = 120128, End = 120132 },
            new CharRange { Start = 120134, },
            new CharRange { Start = 120138, End = 120144 },
            new CharRange { Start = 120146, End = 120483 },
            new CharRange { Start = 120488, End = 120777 },
            new CharRange { Start = 131072, End = 173782 },
            new CharRange { Start = 194560, End = 195101 },
            new CharRange { Start = 983040, End = 1048573 },
            new CharRange { Start = 1048576, End = 1114109 },
        };
        
        /// <summary>
        /// Performs the same lookup as IsRandALCat, but against the second table. The entries that
        /// start above 0xFFFF are out of reach for a char. For c = 65313 the scan reaches
        /// 65313..65338 and returns true through the equality test. For c = 65535 it passes
        /// 65498..65500, breaks at 66304 and returns false.
        /// </summary>
        public static bool IsLCat(this char c)
        {
            // The second table is far longer than the first, so characters with high values are
            // compared against most of its entries before a result is found. The cost is linear in
            // the entry's position.
            foreach (CharRange cr in LCatCharRangeArray)
            {
                // Every entry from 66304 onward starts above the largest possible char value. For
                // a char argument, this break therefore ends the scan at the latest when it
                // reaches that entry.
                if (cr.Start > c)
                {
                    //Since the array is in order of range.Start, when cr.Start exceeds c, none of the following cr's
                    //will contain c.
                    break;
                }

                // Single-value entries such as 170 or 181 match only here. So does the first value
                // of each span, because the next test uses a strict lower bound.
                if (cr.Start == c)
                    return true;

                // Some spans here are very wide, so one entry answers for many values. For c =
                // 30000 every earlier entry fails, and then 19968..40869 gives 19968 < 30000 and
                // 40869 >= 30000, so the method returns true.
                if (cr.Start < c && cr.End >= c)
                {
                   return true;
                }

                //Assuming c is not BMP and should be codepoint, exit early.
                if (cr.Start > 0xFFFF)
                {
                    return false;
                }
            }
            // A char lying in a gap between entries ends up here through the break. For example,
            // 91 fails the span test on 65..90 (90 >= 91 is false), then the loop breaks at 97 and
            // returns false.
            return false;

        }
        /// <summary>
        /// Test whether a codepoint is a member of the Unicode general category L*.
        /// </summary>
        /// <param name="codepoint">The codepoint to test</param>
        /// <returns>True when the codepoint is a member of unicode general category L*</returns>
        public static bool IsLCat(int codepoint)
        {
            // Unlike the char overload, this scan can reach the entries above 0xFFFF. For
            // codepoint = 131100, all lower entries fail, and then 131072..173782 matches, so the
            // method returns true. The whole table is walked when the value lies above the last
            // End, 1114109.
            foreach (CharRange cr in LCatCharRangeArray)
            {
                // A negative argument breaks on the first entry, whose Start is 65, and the method
                // returns false. The argument is never range-checked beyond these comparisons, so
                // any int is accepted.
                if (cr.Start > codepoint)
                {
                    //Since the array is in order of range.Start, when cr.Start exceeds c, none of the following cr's
                    //will contain c.
                    break;
                }

                // Single-value entries such as 119970 or 120134 match only through this equality
                // test, because their End stays at 0.
                if (cr.Start == codepoint)
                    return true;

                // For codepoint = 1048575, the span 983040..1048573 ends two below it (1048573 >=
                // 1048575 is false). The next entry starts at 1048576, so the break above fires on
                // the following iteration and false results.
                if (cr.Start < codepoint && cr.End >= codepoint)
                {
                    return true;
                }
            }
            // Reached after the break, or after all entries have been examined. For example,
            // 1114110 fails the span test on 1048576..1114109 by one, the loop runs out of
            // entries, and the method returns false.
            return false;

        }
    }
}
