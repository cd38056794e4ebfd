/*
 * Holds the lists shared with the access class and moves them to and from application settings as
 * tab-separated strings. LoadData splits each non-empty setting on tabs and appends the pieces to
 * the matching list, so every list must already exist; the access constructor creates them.
 * SaveData does the reverse: it joins each list with tabs, strips the trailing tab, writes all
 * eight settings and then calls SafeSave. A round trip keeps entries and their order, so a list
 * ["a","b"] is stored as "a<TAB>b" and loads back as two entries.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Utilities.Extensions;

namespace LogosResources
{
    internal static class LogosModule
    {
        /// <summary>
        /// The type catalogue, filled by the access constructor and never written to settings.
        /// </summary>
        public static List<string> gTypes;
        /// <summary>
        /// The two selection lists, saved in the TypeString and ResourceString settings.
        /// </summary>
        public static List<string> gSelectedTypes;
        public static List<string> gResources;
        public static List<string> gSelectedResources;
        /// <summary>
        /// Per-source-text resource lists, keyed HEB, ARM, GRK, LXX, SYR and OTH. OTH is stored in
        /// the OtherResources setting.
        /// </summary>
        public static List<string> gResourcesHEB;
        public static List<string> gResourcesARM;
        public static List<string> gResourcesGRK;
        public static List<string> gResourcesLXX;
        public static List<string> gResourcesSYR;
        public static List<string> gResourcesOTH;
        /// <summary>
        /// Codes of source texts whose settings files were found. The list is rebuilt on each
        /// construction and never saved.
        /// </summary>
        public static List<string> gSourceTextList;
        public static string gApplication;

        /// <summary>
        /// A null or empty setting adds nothing. Consecutive tabs produce empty entries. Entries
        /// are appended rather than replacing what is there, so calling this twice without
        /// recreating the lists duplicates every entry.
        /// </summary>
        public static void LoadData()
        {
            var strTypes = My.MySettings.Default.TypeString;
            var strResources = My.MySettings.Default.ResourceString;
            var strHEBResources = My.MySettings.Default.HEBResources;
            var strARMResources = My.MySettings.Default.ARMResources;
            var strGRKResources = My.MySettings.Default.GRKResources;
            var strLXXResources = My.MySettings.Default.LXXResources;
            var strSYRResources = My.MySettings.Default.SYRResources;
            var strOtherResources = My.MySettings.Default.OtherResources;

            if (!string.IsNullOrEmpty(strTypes))
            {
                // Chr(9) is the tab character, the same separator SaveData writes.
                var sType = strTypes.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sType)
                {
                    gSelectedTypes.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strResources)))
            {
                var sResources = strResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sResources)
                {
                    gSelectedResources.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strHEBResources)))
            {
                var sHebrewResources = strHEBResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sHebrewResources)
                {
                    gResourcesHEB.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strARMResources)))
            {
                var sArmeanResources = strARMResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sArmeanResources)
                {
                    gResourcesARM.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strGRKResources)))
            {
                var sGreekResources = strGRKResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sGreekResources)
                {
                    gResourcesGRK.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strLXXResources)))
            {
                var sLXXResources = strLXXResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sLXXResources)
                {
                    gResourcesLXX.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strSYRResources)))
            {
                var sSyriacResources = strSYRResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sSyriacResources)
                {
                    gResourcesSYR.Add(tkey);
                }
            }
            if (!(string.IsNullOrEmpty(strOtherResources)))
            {
                var sOtherResources = strOtherResources.Split(new char[] {Strings.Chr(9)});
                foreach (string tkey in sOtherResources)
                {
                    gResourcesOTH.Add(tkey);
                }
            }
        }

        /// <summary>
        /// Builds each string by appending every item followed by a tab. For example, ["x","y"]
        /// becomes "x&lt;TAB&gt;y&lt;TAB&gt;". The selection lists are iterated without a null
        /// check, so they must exist, while the per-language lists may be null or empty and then
        /// yield "".
        /// </summary>
        public static void SaveData()
        {
            var sTypes = string.Empty;
            var sResources = string.Empty;
            var sHeb = string.Empty;
            var sArm = string.Empty;
            var sGrk = string.Empty;
            var sLxx = string.Empty;
            var sSyr = string.Empty;
            var sOther = string.Empty;

            foreach (string tTheType in gSelectedTypes)
            {
                sTypes = sTypes + tTheType + Strings.Chr(9);
            }
            foreach (string tTheResource in gSelectedResources)
            {
                sResources = sResources + tTheResource + Strings.Chr(9);
            }
            if ((gResourcesHEB != null) && (gResourcesHEB.Count > 0))
            {
                foreach (string tTheResource in gResourcesHEB)
                {
                    sHeb = sHeb + tTheResource + Strings.Chr(9);
                }
            }
            if ((gResourcesARM != null) && (gResourcesARM.Count > 0))
            {
                foreach (string tTheResource in gResourcesARM)
                {
                    sArm = sArm + tTheResource + Strings.Chr(9);
                }
            }
            if ((gResourcesGRK != null) && (gResourcesGRK.Count > 0))
            {
                foreach (string tTheResource in gResourcesGRK)
                {
                    sGrk = sGrk + tTheResource + Strings.Chr(9);
                }
            }
            if ((gResourcesLXX != null) && (gResourcesLXX.Count > 0))
            {
                foreach (string tTheResource in gResourcesLXX)
                {
                    sLxx = sLxx + tTheResource + Strings.Chr(9);
                }
            }
            if ((gResourcesSYR != null) && (gResourcesSYR.Count > 0))
            {
                foreach (string tTheResource in gResourcesSYR)
                {
                    sSyr = sSyr + tTheResource + Strings.Chr(9);
                }
            }
            if ((gResourcesOTH != null) && (gResourcesOTH.Count > 0))
            {
                foreach (string tTheResource in gResourcesOTH)
                {
                    sOther = sOther + tTheResource + Strings.Chr(9);
                }
            }
            // Removes the single trailing tab from each string, turning "x<TAB>y<TAB>" into
            // "x<TAB>y". An empty string has no tab and stays empty, which LoadData then skips.
            var tString = sTypes;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sTypes = sTypes.Substring(0, sTypes.Length - 1);
            }
            tString = sResources;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sResources = sResources.Substring(0, sResources.Length - 1);
            }
            tString = sHeb;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sHeb = sHeb.Substring(0, sHeb.Length - 1);
            }
            tString = sArm;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sArm = sArm.Substring(0, sArm.Length - 1);
            }
            tString = sGrk;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sGrk = sGrk.Substring(0, sGrk.Length - 1);
            }
            tString = sLxx;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sLxx = sLxx.Substring(0, sLxx.Length - 1);
            }
            tString = sSyr;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sSyr = sSyr.Substring(0, sSyr.Length - 1);
            }
            tString = sOther;
            if (tString.EndsWith(Strings.Chr(9).ToString()))
            {
                sOther = sOther.Substring(0, sOther.Length - 1);
            }

            // All eight settings are overwritten, including with empty strings for empty lists,
            // before SafeSave is called.
            My.MySettings.Default.TypeString = sTypes;
            My.MySettings.Default.ResourceString = sResources;
            My.MySettings.Default.HEBResources = sHeb;
            My.MySettings.Default.ARMResources = sArm;
            My.MySettings.Default.GRKResources = sGrk;
            My.MySettings.Default.LXXResources = sLxx;
            My.MySettings.Default.SYRResources = sSyr;
            My.MySettings.Default.OtherResources = sOther;
			My.MySettings.Default.SafeSave();
		}
	}
}
