using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utilities;
using System.Diagnostics;

namespace Synozo.Checking
{
	/// <summary>
	/// Checking status for a particular book and check
	/// </summary>
	public class CheckingStatus
	{
        public CheckingStatus()
        {
        }

	    public CheckingStatus(string bookName, string check, string md5, int errors, int deniedErrors)
		{
			BookName = bookName;
			Check = check;
			MD5 = md5;
			// Stamped with local time when the status is created, not when it is saved.
			Date = System.DateTime.Now;
            Errors = errors;
            DeniedErrors = deniedErrors;
		}

	    public string BookName, Check, MD5;
		public System.DateTime Date;
		public int Errors, DeniedErrors;

		public bool Successful
		{
			get
			{
				// Only Errors decides success. DeniedErrors is stored but ignored here.
				return this.Errors == 0;
			}
		}
	};

	/// <summary>
	/// Persist info about checking run - was it successful, etc.
	/// </summary>
	public class CheckingStatuses : PersistedProjectFile
	{
		CheckingStatusData data;

		/// <summary>
		/// Use Get() instead of this constructor
		/// </summary>
		public CheckingStatuses(string scrTextName, string relPath) : base(scrTextName, relPath)
		{
			// Loads data so every accessor can use it without a null check.
			Reload();
		}

		/// <summary>
		/// Deserialize our data
		/// </summary>
		protected override void ReadFromDisk()
		{
			// If ReadXmlFile returns null, an empty record list is used instead.
			data = PersistedFile.ReadXmlFile<CheckingStatusData>(fileFullPath) ?? new CheckingStatusData();
		}

		protected override void WriteToDisk()
		{
			Memento.SetXml(data, fileFullPath);
		}

		/// <summary>
		/// Return the singleton
		/// </summary>
		/// <param name="scrTextName">Which ScrText</param>
		/// <returns>The checking update info</returns>
		public static CheckingStatuses Get(string scrTextName)
		{
			return FromCache(scrTextName, "CheckingStatus.xml", relPath => new CheckingStatuses(scrTextName, relPath));
		}

		public CheckingStatus GetCheckingStatus(string bookName, string check)
		{
			return data.GetCheckingStatus(bookName, check);
		}

		public void PutCheckingStatus(CheckingStatus checkingStatus)
		{
			// The lock is taken before the record list is changed.
			ObtainWriteLock();

			data.PutCheckingStatus(checkingStatus);
		}

		public IEnumerable<CheckingStatus> AllCheckingStatuses
		{
			get
			{
				return data.AllCheckingStatuses;
			}
		}

		public static string[] FormatErrors(ScrText scrText, BookSet books, Dictionary<CheckType, string> messages)
		{
			List<string> errors = new List<string>();

			CheckingStatuses cu = CheckingStatuses.Get(scrText.Name);
		    // The cache is shared across all check types, so each book's text is read and hashed
		    // at most once per call.
		    Dictionary<int, string> textMd5Cache = new Dictionary<int, string>();

			foreach (CheckType c in messages.Keys)
			{
				string failedBookNames = "";
				string failedBookIds = "";

				foreach (int bookNum in books.SelectedBookNumbers)
				{
					// Non-canonical book numbers are never reported.
					if (!Canon.IsCanonical(bookNum))
						continue;

					CheckingStatus cs = cu.GetCheckingStatus(Canon.BookNumberToId(bookNum), c.ToString());
					// A book with no stored status counts as failed, the same as one with errors.
					if ((cs == null) || !cs.Successful)
					{
						failedBookNames += ", " + Canon.BookNumberToName(bookNum);
						failedBookIds += ", " + Canon.BookNumberToId(bookNum);
					}
					else
					{
						// Check checksum
					    if (!textMd5Cache.ContainsKey(bookNum))
					        textMd5Cache.Add(bookNum, StringUtils.FindHashHex(scrText.GetText(bookNum), 0));

						// A passed check is reported again if the book text has changed since the
						// check, because the stored hash no longer matches.
						if (cs.MD5 != textMd5Cache[bookNum])
						{
							failedBookNames += ", " + Canon.BookNumberToName(bookNum);
							failedBookIds += ", " + Canon.BookNumberToId(bookNum);
						}
					}
				}

				if (failedBookNames.Length > 0)
				{
					// Substring(1) drops only the first comma. With two bad books the message gets
					// " A, B", so the list starts with a space after the message text.
					errors.Add(messages[c] + failedBookNames.Substring(1));
					Trace.TraceInformation("### {0} errors in: {1}", c.ToString(), failedBookIds.Substring(1));
				}
			}

			return errors.ToArray();
		}
	}

	/// <summary>
	/// Wrapper for a List of checking status (need the [XmlRoot])
	/// </summary>
	[XmlRoot("CheckingStatuses")]
	public class CheckingStatusData
	{
		[XmlElement("CheckingStatus")]
		public List<CheckingStatus> Records = new List<CheckingStatus>();

		/// <summary>
		/// Return read only view of data
		/// </summary>
		internal IEnumerable<CheckingStatus> AllCheckingStatuses
		{
			get
			{
				return Records;
			}
		}

		/// <summary>
		/// Return a particular checking status
		/// </summary>
		internal CheckingStatus GetCheckingStatus(string bookName, string check)
		{
			return Records.FirstOrDefault(record => record.BookName == bookName && record.Check == check);
		}

		/// <summary>
		/// Update the record set with the given checking status
		/// </summary>
		internal void PutCheckingStatus(CheckingStatus checkingStatus)
		{
			// At most one record exists per book and check. The old one is removed and the new one
			// goes to the end, so record order follows update order.
			CheckingStatus csOld = GetCheckingStatus(checkingStatus.BookName, checkingStatus.Check);
			if (csOld != null)
			{
				Records.Remove(csOld);
			}
			Records.Add(checkingStatus);
		}
	}
}
