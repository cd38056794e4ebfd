using System;
using System.Collections.Generic;
using System.IO;
using NetLoc;

namespace Synozo
{
	/// <summary>
	/// Locates the start of each chapter in one book file, read either from disk or from a zip
	/// archive. Offsets and status codes share one int space: an offset is zero or more, and every
	/// ChapterStatus except notDone is negative.
	/// </summary>
	public class RangeToFile
	{
		public ChapterStatus chapterOffsetStatus;

        /// <summary>
        /// Entry n-1 holds the byte offset of chapter n, or a negative ChapterStatus for a chapter
        /// that is missing, duplicated or out of order.
        /// </summary>
        private List<int> chapterOffsets;
		/// <summary>
		/// Last write time seen by FileChanged. It starts at the default DateTime, so the first
		/// check on a disk file reports a change.
		/// </summary>
		private DateTime writeTime;
        private int badChapterNumber;
		/// <summary>
		/// Whole file contents, loaded lazily. Null means not loaded yet or freed, and ReadData
		/// reloads it on the next use.
		/// </summary>
		private byte[] data;
		private string fileName;
        private byte[] chapterMarker;
		private VerseRef verseRef;
		/// <summary>
		/// When set, the file comes from this archive. FileChanged then never reports a change.
		/// </summary>
		private Unzip unzipper;
    #region Properties
    public string FileName { get { return fileName; } }
    /// <summary>
    /// This is the number of entries in the offset table, including placeholder entries for missing
    /// chapters.
    /// </summary>
    public int iMaxChapter()
    {
      return chapterOffsets.Count;
    }

    public VerseRef VerseRef
    {
      // A clone is returned so callers cannot change the reference this range is keyed on.
      get { return verseRef.Clone(); }
    } 
    #endregion	// Properties

		public RangeToFile(string fileName, Unzip unzipper, byte[] chapterMarker, VerseRef verseRef)
		{
			chapterOffsets = new List<int>();
			this.fileName = fileName;
			this.unzipper = unzipper;
			this.chapterMarker = chapterMarker;
			chapterOffsetStatus = ChapterStatus.notDone;
			data = null;
			this.verseRef = verseRef;
		}

		public ChapterStatus ChapterOffsetStatus
		{
			get { return chapterOffsetStatus; }
		}

		/// <summary>
		/// Destructor.
		/// </summary>
		~RangeToFile()
		{
			FreeData();
		}

		/// <summary>
		/// Frees only the byte buffer. Chapter offsets are kept, and the next read loads the data
		/// again.
		/// </summary>
		public void FreeData()
		{
			data = null;
		}

		/// <summary>
		/// Checks whether the file has changed since it was last checked
		/// </summary>
		private bool FileChanged()
		{
			// Archive members have no write time to compare, so they are treated as unchanged.
			if (unzipper != null)
				return false;
			
			DateTime tmp = File.GetLastWriteTime(fileName);
			// Updates the stored time while checking, so two calls in a row report a change only
			// once. The data read before the change is dropped, so the next read loads the file
			// as it is now.
			if (tmp != writeTime)
			{
				writeTime = tmp;
				FreeData();
				return true;
			}
			return false;
		}

		public int iSize()
		{
			ReadData();
			if (data == null)
				return 0;
			// GetUpperBound(0) + 1 is the array length. For example, a 2048-byte file gives 2048.
			return data.GetUpperBound(0) + 1;
		}

		private void ReadData()
		{
			if (data != null)
				return;
			if (unzipper != null)
			{
				UnzipCurrentFile();
				return;
			}
			// Exceptions from a missing or unreadable file propagate to the caller.
			data = File.ReadAllBytes(fileName);
		}
	
		/// <summary>
		/// Extracts a file from the Unzip object.
		/// </summary>
		private void UnzipCurrentFile()
		{
			ZipMember zm = new ZipMember();
			zm.FileName = fileName;
			unzipper.Extract(zm);
			data = zm.Data;
		}

		public string ChapterError()
		{
			// The text for the current status. badChapterNumber holds the chapter last recorded by
			// the scan or by a lookup that failed.
			string errorMessage = Localizer.Str("NO ERROR");

			if (chapterOffsetStatus == ChapterStatus.duplicate)
			{
				errorMessage = string.Format(Localizer.Str("Duplicate chapter number {0}"), 
					badChapterNumber);
			}
			else if (chapterOffsetStatus == ChapterStatus.outOfOrder)
			{
				errorMessage = string.Format(Localizer.Str("Out of order chapter number {0}"),
					badChapterNumber);
			}
			else if (chapterOffsetStatus < 0)
			{
				errorMessage = string.Format(Localizer.Str("Could not find chapter {0}"),
					badChapterNumber);
			}

			return errorMessage;
		}

		/// <summary>
		/// Copies iLen bytes starting at iOffset. If the last copied byte is not LF (10), CR LF is
		/// appended, so a 50-byte slice ending in 'x' comes back as 52 bytes.
		/// </summary>
		public byte[] Read(int iOffset, int iLen)
		{
			ReadData();
			if (data == null)
                return null;

            int actualLen = iLen;
            // Only the final byte is checked. A slice ending in a bare CR still gets CR LF added
            // after it.
            if (data[iOffset + iLen - 1] != 10)
                actualLen += 2;

			byte[] returnValue = new byte[actualLen];
            for (int i = 0; i < iLen; i++)
            {
				returnValue[i] = data[iOffset + i];
            }
            if (actualLen != iLen)
            {
                returnValue[actualLen - 2] = (byte)13;
                returnValue[actualLen - 1] = (byte)10;
            }
			return returnValue;
		}

		/// <summary>
		/// Returns the byte offset where iChapter starts, or a negative ChapterStatus. The table is
		/// rebuilt when the file has changed or has never been scanned.
		/// </summary>
		public int iChapterOffset(int iChapter)
		{
			if (FileChanged() || chapterOffsetStatus == ChapterStatus.notDone)
                chapterOffsetStatus = BuildViChapterOffset();

            // If the scan failed, the whole-file status is returned in place of an offset.
            if (chapterOffsetStatus != ChapterStatus.allOk)
                return (int) chapterOffsetStatus;

			// special case chapter 1 - always at position 0
			if (iChapter == 0 || iChapter == 1)
				return 0;
			// A chapter beyond the table was never seen by the scan. It is recorded for
			// ChapterError.
			if (iChapter > chapterOffsets.Count)
			{
                badChapterNumber = iChapter;
				return (int) ChapterStatus.notFound;
			}
			// The list is zero-based, so chapter n is at index n-1.
			int offset = chapterOffsets[iChapter - 1];
			if (offset == (int) ChapterStatus.notFound)
				badChapterNumber = iChapter;
			return offset;
		}


		/// <summary>
		/// Returns the offset where the next chapter after iChapter starts. Missing (negative)
		/// entries are skipped. If no later chapter exists, the file size is returned.
		/// </summary>
		public int iChapterEndOffset(int iChapter)
		{
			if (FileChanged() || chapterOffsetStatus == ChapterStatus.notDone)
                chapterOffsetStatus = BuildViChapterOffset();

			// Unlike iChapterOffset, a notFound status still falls through to the search, so a
			// missing chapter can still get an end offset.
			if (chapterOffsetStatus == ChapterStatus.duplicate ||
            chapterOffsetStatus == ChapterStatus.outOfOrder)
				return (int) chapterOffsetStatus;

			// Search for chapters after this.  If found then return their offset.
			// If not, then return the size.
			for (int i = iChapter; i < chapterOffsets.Count; i++)
			{
				if (chapterOffsets[i] >= 0)
				{
					return chapterOffsets[i];
				}
			}
			return iSize();
		}

		/// <summary>
		/// Reads the entire vi file to determine the offsets for each chapter.  
		/// This is expensive!
		/// If the end of the file is reached and information wasn't gathered 
		/// for all of the chapters then the the chapter offsets must not be 
		/// in ascending order.
		/// </summary>
		private ChapterStatus BuildViChapterOffset()
		{
			// Loads the data first. The scan works on the whole buffer.
			ReadData();
			if (data == null)
			{
				// no file; treat as empty
				chapterOffsets.Clear();
				return ChapterStatus.allOk;
			}
            // The table is filled in place, and badChapterNumber receives the chapter that caused
            // the first error.
            return ScanForChapterOffsets(data, chapterOffsets, ref badChapterNumber);
		}

		// This is favoured over using a regular expression because of the performance 
		// difference.  (Only the performance difference between using ScanForChapterOffsets and 
		// BuildViChapterOffset is noticable).  Regular expression times were 4 orders
		// of magnitude greater than the method times.

        public ChapterStatus ScanForChapterOffsets(byte[] inputData, List<int> offsets, ref int badChapter)
        {
            // The caller's list is cleared first. Entries from an earlier scan never survive.
            offsets.Clear();

            ChapterStatus result = ChapterStatus.allOk;

			// Don't really need to do this - mostly for efficiency
			int iMarkerLength = chapterMarker.GetUpperBound(0) + 1;
			byte[] data = inputData;
			// iLimit is the last valid index, not the length.
			int iLimit = data.GetUpperBound(0);
			// Search for all chapter markers
			for (int i = 0; i <= iLimit; ++i)
			{
                // got a possibility, check to find its complete
                if (data[i] == '\\')
                {
                    int currChar = 1;
                    byte data_cI;
                    
                    // The marker (e.g. "c") follows the backslash; a mismatch ends the check early.
                    for ( ; currChar <= iMarkerLength; ++currChar)
                    {
                        if (i + currChar > iLimit)
                        {
                            // Near the end of the buffer there is no room for the full marker.
                            break; // it will not match in this case
                        }
                        data_cI = data[i + currChar];
                        if (data_cI != chapterMarker[currChar - 1])
                        {
                            break;
                        }
                    }
                    if (currChar > iMarkerLength && i + currChar <= iLimit && data[i + currChar] == ' ')
                    {
                        ++currChar;

                        //  record its position
                        int chapter = 0;
                        
                        while (i + currChar <= iLimit && data[i + currChar] >= '0' && data[i + currChar] <= '9')
                        {
                            // Accumulates decimal digits. Subtracting 48 turns an ASCII digit into
                            // its value, so "12" gives 1*10+2 = 12.
                            chapter = chapter * 10 + data[i + currChar] - 48;
                            ++ currChar;
                        }
                        int offset = i;
                        // A marker with no number, or with the number 0, is ignored.
                        if (chapter > 0)
                        {
                            // Chapter 1 is always stored at offset 0, so any text before its
                            // marker belongs to chapter 1.
                            if (chapter == 1)
                                offset = 0; //nedd special character 1
                            // The slot already exists. A notFound placeholder means a later
                            // chapter was seen first (out of order). A real offset means this
                            // chapter appeared before (duplicate).
                            if (offsets.Count >= chapter)
                            {
                                if (offsets[chapter - 1] == (int)ChapterStatus.notFound)
                                {
                                    offsets[chapter - 1] = (int) ChapterStatus.outOfOrder;
                                    // Only the first out-of-order chapter is reported, and it
                                    // never overrides a duplicate already found.
                                    if (result == ChapterStatus.allOk)
                                    {
                                        result = ChapterStatus.outOfOrder;
                                        badChapter = chapter;
                                    }
                                }
                                else
                                {
                                    // A duplicate always wins. It overrides the status and the
                                    // reported chapter even after an out-of-order error.
                                    offsets[chapter - 1] = (int)ChapterStatus.duplicate;
                                    result = ChapterStatus.duplicate;
                                    badChapter = chapter;
                                }
                            }
                            else
                            {
                              //  add missing
                                while (offsets.Count + 1 < chapter)
                                {
                                    // Pads with notFound for skipped chapters, so the index still
                                    // equals chapter-1. Seeing chapter 4 first gives [-2, -2, -2,
                                    // offset].
                                    offsets.Add((int)ChapterStatus.notFound);
                                }
                                // add our real valid
                                offsets.Add(offset);
                            }
                        }
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Records an edit inside a chapter: it sets that chapter's start and shifts every later
		/// chapter by the change in length. With iOldLen 100 and iNewLen 130, a later offset of 500
		/// becomes 530.
		/// </summary>
		public ChapterStatus ReplaceChapterOffset(int iChapter,
				int iOffset, int iOldLen, int iNewLen)
		{
			// Called only to refresh the stored write time. Without it, the next lookup would see
			// this save as an outside change and rescan.
			FileChanged();
			// iChapter must be 1 or more. The table grows with notFound entries so that index
			// iChapter-1 exists.
			while (iChapter > chapterOffsets.Count)
				chapterOffsets.Add((int) ChapterStatus.notFound);
			chapterOffsets[iChapter - 1] = iOffset;
			// move the chapters that follow
			for (int i = iChapter; i < chapterOffsets.Count; i++)
				if (chapterOffsets[i] > 0)
					chapterOffsets[i] += iNewLen - iOldLen;
			return ChapterStatus.allOk;
		}

		///<summary>
		/// Finds out if an VerseRef is within the range of this rangeToFile
		///</summary>
		///<param name="vref">VerseRef</param>
        ///<param name="IsByChapter">If false, do not examine chapter</param>
		///<returns>true if the VerseRef is within the range of this object.</returns>
		public bool IncludesReference(VerseRef vref, bool IsByChapter)
		{
            // The book must always match. The chapter is compared only when the range is per
            // chapter.
            if (vref.BookNum != verseRef.BookNum)
                return false;
            if (IsByChapter)
                if (vref.ChapterNum != verseRef.ChapterNum)
                    return false;
            return true;           
		}


        /// <summary>
        /// notDone is 0 and allOk is -1. notFound, duplicate and outOfOrder follow as -2, -3 and
        /// -4, so they never collide with a real offset.
        /// </summary>
        public enum ChapterStatus { notDone = 0, allOk = iStarting, notFound = iStarting - 1, duplicate = iStarting - 2, outOfOrder = iStarting - 3 };
        private const int iStarting = -1;
	}

 	
}
