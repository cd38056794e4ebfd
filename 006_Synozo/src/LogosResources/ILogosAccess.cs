using System;
using System.Collections.Generic;
namespace LogosResources
{
		/// <summary>
		/// Contract for driving an external Logos program. GetLogosVersion returns -1 when it is
		/// not running, so check that or IsLogos4Running before sending references or head words.
		/// </summary>
		public interface ILogosAccess
		{
	    void SelectResources ();
        /// <summary>
        /// Version of Logos running, returns -1 if not running
        /// </summary>
        int GetLogosVersion();
        /// <summary>
        /// Starts Logos in the background and returns whether startup was done
        /// </summary>
        bool LaunchLogos4();
        /// <summary>
        /// Determines whether the program is running.
        /// </summary>
        bool IsLogos4Running ();
        /// <summary>
        /// Determines whether [is correct version].
        /// </summary>
		bool IsCorrectVersion();
        /// <summary>
        /// Retrieves the sources using tText as a lookup key
        /// </summary>
        /// <param name="tText">The text.</param>
        /// <returns></returns>
        List<string> GetResourcesSourceTexts(string tText);
        /// <summary>
        /// Sets the sources for a particular text.
        /// </summary>
        /// <param name="tText">The text.</param>
        /// <param name="tList">The list.</param>
        void SetResourcesSourceTexts(string tText, List<string> tList);
        /// <summary>
        /// Sends the reference to Logos.
        /// </summary>
		/// <param name="tRef">Verse.</param>
        void SendReference(Synozo.VerseRef tRef);
        /// <summary>
        /// Sends Head Word to Word Study or Topic Guide depending on the Resource ID.
        /// </summary>
        /// <param name="tResourceIDSet">Synozo resource ID set.</param>
        /// <param name="tWord">The Topic or Word.</param>
        /// <param name="tText">The text for which to get the resource sources</param>
        void SendHeadWord(string tResourceIDSet, string tWord, string tText);
        /// <summary>
        /// Neither method takes arguments or returns a value, so both act only on state kept by the
        /// implementation.
        /// </summary>
        void CheckDataVersion3();
        void SaveDataVersion3();
	}
}
