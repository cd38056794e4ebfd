using System.Collections.Generic;
using System.IO;

namespace Synozo.ProjectComments
{
	/// <summary>
	/// Status of comment threads recording which have been read.
	/// </summary>
	public static class ThreadStatus
	{
		private static Dictionary<string, int> threadStatus;

		/// <summary>
		/// Mark the thread as read.
		/// Returns true if the file changed.
		/// </summary>
		/// <param name="thread"></param>
		public static bool MarkThreadRead(CommentThread thread)
		{
			int num = thread.Comments.Count;
			// IsThreadRead also loads the cache, so threadStatus is non-null by this point.
			if (IsThreadRead(thread))
				return false;
			ReadThreadStatus();
			threadStatus[thread.Id] = num;
			// This appends instead of rewriting the file. ReadThreadStatus compacts the file later
			// when duplicates pile up.
			using (StreamWriter sw = new StreamWriter(ThreadStatusPath(), true))
				sw.Write(thread.Id + " " + num + "\r\n");
			return true;
		}
		private static string ThreadStatusPath()
		{
			return Path.Combine(ScrTextCollection.SettingsDirectory,
				@"ThreadStatus_" + SynozoUser.UserName + @".ths");
		}
		/// <summary>
		/// Return true if the thread is recorded as having been read.
		/// </summary>
		/// <param name="thread"></param>
		/// <returns></returns>
		public static bool IsThreadRead(CommentThread thread)
		{
			ReadThreadStatus();
			int num = 0; // default no comments in thread, no wonder we can't find any to read
			threadStatus.TryGetValue(thread.Id, out num);
			// A thread counts as read only while the stored comment count is at least the current
			// count. A new comment makes it unread again, and a thread with no record counts as
			// read only if it has no comments.
			return num >= thread.Comments.Count;
		}

		/// <summary>
		/// To force reread as eg when logging in as a new user.
		/// </summary>
		public static void RereadThreadStatus()
		{
			// Clearing the cache makes the next read use ThreadStatusPath again, which depends on
			// the current user name.
			threadStatus = null;
			ReadThreadStatus();
		}

		private static void ReadThreadStatus()
		{
			if (threadStatus != null)
				return;
			threadStatus = new Dictionary<string, int>();
			if (!File.Exists(ThreadStatusPath()))
				return;
			int count = 0;
			using (StreamReader sr = new StreamReader(ThreadStatusPath()))
			{
				string line = sr.ReadLine();
				while (line != null)
				{
					count++;		// count lines so can fix bad file
					line = line.Trim();
					string[] pieces = line.Split(' ');
					int num;
					// Lines that do not have exactly an id and a count are skipped. A later line
					// for the same id overrides an earlier one, so the last appended value wins.
					if (pieces.Length == 2 && int.TryParse(pieces[1], out num))
						threadStatus[pieces[0]] = num;
					line = sr.ReadLine();
				}
			}
			// The status file is only appended to, so repeated reads of a thread leave stale lines
			// behind. Once there are more than twice as many lines as distinct threads, it is
			// rewritten. For example, 9 lines with 4 threads gives 9/2 = 4, which does not trigger
			// a rewrite; 10 lines gives 5 and does.
			if (count/2 > threadStatus.Keys.Count)
				RewriteThreadStatus();
		}
		// Rewrite the file from scratch (or no file).
		private static void RewriteThreadStatus()
		{
			using (StreamWriter sw = new StreamWriter(ThreadStatusPath()))
				foreach (string id in threadStatus.Keys)
					sw.Write(id + " " + threadStatus[id] + "\r\n");
			return;
		}
	}
}
