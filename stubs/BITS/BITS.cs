// Stand-in for the managed wrapper of the Windows background-transfer service (BITS), which can't
// be had here; only the members BITSUpdater calls. The service is this process: its jobs live as
// long as it does. A resumed job downloads its files one after another on a background thread (any
// URL WebRequest takes: http, file), each into a temporary file beside its local name; Complete
// moves them to their local names. Progress, the end of the transfer and errors are announced
// through each Manager's OnModfication.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Net.BITS
{
	public enum JobState
	{
		Queued,
		Connecting,
		Transferring,
		Suspended,
		Error,
		TransientError,
		Transferred,
		Acknowledged,
		Cancelled
	}

	/// <summary>Bytes of all the job's files: the total is known once each file has answered.</summary>
	public class JobProgress
	{
		public long BytesTotal { get; internal set; }
		public long BytesTransferred { get; internal set; }
	}

	public class JobError
	{
		internal JobError(string description)
		{
			Description = description;
		}

		public string Description { get; private set; }

		public override string ToString()
		{
			return Description;
		}
	}

	/// <summary>A file of a job: where it comes from and where it lands.</summary>
	public class File
	{
		internal File(string remoteFileName, string localFileName)
		{
			RemoteFileName = remoteFileName;
			LocalFileName = localFileName;
			TemporaryName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(localFileName)), "BIT" + Guid.NewGuid().ToString("N") + ".tmp");
		}

		public string RemoteFileName { get; private set; }
		public string LocalFileName { get; private set; }
		internal string TemporaryName { get; private set; }
	}

	public class FileCollection : IEnumerable
	{
		private readonly List<File> files = new List<File>();

		public void Add(string remoteFileName, string localFileName)
		{
			files.Add(new File(remoteFileName, localFileName));
		}

		internal List<File> Items
		{
			get { return files; }
		}

		public IEnumerator GetEnumerator()
		{
			return files.GetEnumerator();
		}
	}

	public class JobModificationEventArgs : EventArgs
	{
		public JobModificationEventArgs(Job job)
		{
			Job = job;
			Error = job.Error;
		}

		public Job Job { get; private set; }
		public JobError Error { get; private set; }
	}

	public class Job
	{
		/// <summary>Raised on every change of any job (state, progress).</summary>
		internal static event Action<Job> Modified;

		private Thread transfer;
		private volatile bool cancelled;

		public Job(string displayName)
		{
			DisplayName = displayName;
			State = JobState.Suspended;
			Progress = new JobProgress();
			Files = new FileCollection();
		}

		public string DisplayName { get; private set; }
		public JobState State { get; private set; }
		public JobProgress Progress { get; private set; }
		public FileCollection Files { get; private set; }
		public JobError Error { get; private set; }
		/// <summary>Completes the job as soon as its files are transferred.</summary>
		public bool AutoComplete { get; set; }
		public bool AutoCancelOnTransientError { get; set; }

		public bool CanCancel
		{
			get { return State != JobState.Acknowledged && State != JobState.Cancelled; }
		}

		/// <summary>Starts (or restarts after an error) the transfer of the files not yet transferred.</summary>
		public void Resume()
		{
			if (State != JobState.Suspended && State != JobState.Error && State != JobState.TransientError)
				return;
			Error = null;
			SetState(JobState.Queued);
			transfer = new Thread(Transfer) { IsBackground = true };
			transfer.Start();
		}

		/// <summary>Moves the transferred files to their local names; the job then leaves the service.</summary>
		public void Complete()
		{
			if (State != JobState.Transferred)
				throw new InvalidOperationException("The job's files are not transferred: " + State);
			foreach (File file in Files.Items)
			{
				if (System.IO.File.Exists(file.LocalFileName))
					System.IO.File.Delete(file.LocalFileName);
				System.IO.File.Move(file.TemporaryName, file.LocalFileName);
			}
			Manager.Leave(this);
			SetState(JobState.Acknowledged);
		}

		/// <summary>Stops the transfer and drops its temporary files; the job leaves the service.</summary>
		public void Cancel()
		{
			if (!CanCancel)
				throw new InvalidOperationException("The job is finished: " + State);
			cancelled = true;
			if (transfer != null && transfer != Thread.CurrentThread)
				transfer.Join();
			foreach (File file in Files.Items)
			{
				if (System.IO.File.Exists(file.TemporaryName))
					System.IO.File.Delete(file.TemporaryName);
			}
			Manager.Leave(this);
			SetState(JobState.Cancelled);
		}

		private void Transfer()
		{
			try
			{
				SetState(JobState.Connecting);
				Progress.BytesTransferred = 0;
				Progress.BytesTotal = 0;
				byte[] buffer = new byte[64 * 1024];
				foreach (File file in Files.Items)
				{
					using (WebResponse response = WebRequest.Create(file.RemoteFileName).GetResponse())
					using (Stream input = response.GetResponseStream())
					using (Stream output = System.IO.File.Create(file.TemporaryName))
					{
						Progress.BytesTotal += Math.Max(0, response.ContentLength);
						SetState(JobState.Transferring);
						int read;
						while (!cancelled && (read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
							Progress.BytesTransferred += read;
							RaiseModified();
						}
					}
					if (cancelled)
						return;
				}
				SetState(JobState.Transferred);
				if (AutoComplete)
					Complete();
			}
			catch (Exception e)
			{
				if (cancelled)
					return;
				Error = new JobError(e.Message);
				SetState(JobState.Error);
			}
		}

		private void SetState(JobState state)
		{
			State = state;
			RaiseModified();
		}

		private void RaiseModified()
		{
			Action<Job> modified = Modified;
			if (modified != null)
				modified(this);
		}
	}

	/// <summary>The jobs of the service, as a manager sees them since its last Update.</summary>
	public class JobCollection : IEnumerable
	{
		private List<Job> jobs = new List<Job>();

		public void Add(Job job)
		{
			lock (Manager.Service)
			{
				if (!Manager.Service.Contains(job))
					Manager.Service.Add(job);
			}
			jobs.Add(job);
		}

		/// <summary>Takes the job out of the service (its files are left where they are).</summary>
		public void Remove(Job job)
		{
			Manager.Leave(job);
			jobs.Remove(job);
		}

		/// <summary>Reads the service's jobs again.</summary>
		public void Update()
		{
			lock (Manager.Service)
				jobs = Manager.Service.ToList();
		}

		public IEnumerator GetEnumerator()
		{
			return jobs.GetEnumerator();
		}
	}

	public class Manager
	{
		/// <summary>The service's jobs, shared by all managers.</summary>
		internal static readonly List<Job> Service = new List<Job>();

		public Manager()
		{
			Jobs = new JobCollection();
			Jobs.Update();
			Job.Modified += job =>
			{
				EventHandler<JobModificationEventArgs> handler = OnModfication;
				if (handler != null)
					handler(this, new JobModificationEventArgs(job));
			};
		}

		public JobCollection Jobs { get; private set; }

		public event EventHandler<JobModificationEventArgs> OnModfication;

		internal static void Leave(Job job)
		{
			lock (Service)
				Service.Remove(job);
		}
	}
}
