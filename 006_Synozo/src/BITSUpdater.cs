/*
 * Keeps one named BITS download job in step with the update list from UpdateInfo, then installs
 * the downloaded updates on a later start. Setup must run first: it creates the download folder
 * and the BITS Manager, and it subscribes to job changes so that a finished transfer starts a
 * background Update. Update, Cancel and GetProgress share the static job handle, manager and flags
 * under syncHandle. When a transfer completes, Update writes UpdateInfo.xml as a marker and
 * reports Restart. ApplyDownloadedUpdates later reads that marker, runs the updater executable on
 * each file, and relaunches the application through a temporary copy of an embedded launcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;
using System.Net.BITS;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using NetLoc;
using System.Text;
using System.ComponentModel;
using System.Linq;
using File = System.IO.File;

namespace Synozo
{
	/// <summary>
	/// All state is static, so a process holds one job handle and one set of flags; methods other
	/// than Setup expect manager to have been created already.
	/// </summary>
	public class BITSUpdater
	{
		/// <summary>
		/// Compared with Win32Exception.NativeErrorCode when an update run fails and needs
		/// elevation.
		/// </summary>
		private const int ERROR_ACCESS_DENIED = 5;
		private const int ERROR_ELEVATION_REQUIRED = 740;
		private const int ERROR_CANCELLED = 1223;

		/// <summary>
		/// Stays null if Setup was never called or threw; Update then returns Error and
		/// CheckForUpdateSync returns false.
		/// </summary>
		private static Manager manager;
		private static string jobName;
		private static string downloadFolder;
		private static string updateInfoPath;
		/// <summary>
		/// Cached handle, matched to the BITS queue by display name; it is reset to null after
		/// completion, error or cancel, so the next call looks it up again or builds a new job.
		/// </summary>
		private static Job job;
		private static object syncHandle = new object();
		/// <summary>
		/// Once a completed transfer sets this, Update returns Restart for the rest of the process
		/// without querying again.
		/// </summary>
		private static bool restartNeeded = false;
		/// <summary>
		/// Makes the Transferred notification start only one background check; Update clears it
		/// when it creates a new job.
		/// </summary>
		private static bool transferCompleted = false;
		/// <summary>
		/// Set by PromptRestart so the background path shows the restart message only once.
		/// </summary>
		private static bool restartReminded = false;

		public enum Status
		{
			None,
			Downloading,
			Restart,
			Error,
			QueryFailed
		}

		public static void Setup(string jobName, string downloadFolder)
		{
			BITSUpdater.jobName = jobName;
			BITSUpdater.downloadFolder = downloadFolder;

			try
			{
				if (!Directory.Exists(downloadFolder))
					Directory.CreateDirectory(downloadFolder);
				updateInfoPath = Path.Combine(downloadFolder, "UpdateInfo.xml");

				// The manager is created only after the folder exists; any failure is traced and
				// leaves manager null.
				manager = new Manager();
				manager.OnModfication +=
					new EventHandler<JobModificationEventArgs>(manager_OnModfication);
				// If InternetDisabler is active, any job with this name left in the queue is
				// cancelled and removed at startup.
				if (InternetDisabler.Active)
					Cancel();
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.TraceError(e.Message);
			}
		}

		private static void manager_OnModfication(object sender, JobModificationEventArgs e)
		{
			// The manager reports changes for every BITS job, so only the job with this display
			// name is handled.
			if (e.Job != null && e.Job.DisplayName == jobName)
			{
				System.Diagnostics.Trace.TraceInformation("Job {0}: {1} {2}/{3} {4}", e.Job.DisplayName, e.Job.State, e.Job.Progress.BytesTransferred,
					e.Job.Progress.BytesTotal, e.Error);
				if (e.Job.State == JobState.Transferred && !transferCompleted)
				{
					// The flag is set before the thread starts, so repeated Transferred events
					// launch a single check.
					transferCompleted = true;
					CheckForUpdateAsync();
				}
			}
		}

		static ThreadStart threadFunc;

		public static void CheckForUpdateAsync()
		{
			// The delegate is built once and reused; each call still starts a new thread, and
			// exceptions in it are swallowed.
			if (threadFunc == null)
				threadFunc = delegate()
				{
					try
					{
						if (Update() == Status.Restart)
						{
							if (!restartReminded)
								PromptRestart();
						}
					}
					catch (Exception)
					{
						// We don't want to crash
					}
				};

			var thread = new Thread(threadFunc);
			thread.Start();
		}

		/// <summary>
		/// Returns false only when manager is null, the update query failed, or an exception was
		/// thrown; every other status shows a matching message box and returns true.
		/// </summary>
		public static bool CheckForUpdateSync()
		{
			if (manager == null)
				return false;

			try
			{
				switch (Update())
				{
					case Status.None:
						MessageBox.Show(NetLoc.Localizer.Str("Application is up-to-date."),
							NetLoc.Localizer.Str("Software Updates"),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case Status.Downloading:
						MessageBox.Show(string.Format(NetLoc.Localizer.Str("Software updates for {0} are downloading."),
							UpdateInfo.AppName),
							NetLoc.Localizer.Str("Software Updates"),
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						break;
					case Status.Restart:
						PromptRestart();
						break;
					case Status.Error:
						MessageBox.Show(NetLoc.Localizer.Str("Error downloading software updates. Please turn off auto updates."),
							NetLoc.Localizer.Str("Software Updates"),
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						break;
					case Status.QueryFailed:
						return false;
				}
				return true;
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				return false;
			}
		}

		static ThreadStart msgBoxThreadFunc;

		private static void PromptRestart()
		{
			// The flag is set before the message box is queued, and the box is marshalled to the
			// UI thread because callers may be background threads.
			restartReminded = true;
			if (msgBoxThreadFunc == null)
				msgBoxThreadFunc = delegate() {
					MessageBox.Show(
						string.Format(NetLoc.Localizer.Str("Software updates for {0} are ready to install. Please restart the application at your convenience."),
							UpdateInfo.AppName),
						NetLoc.Localizer.Str("Software Updates"),
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				};
			Utilities.Progress.ProgressUtils.InvokeOnUIThread(msgBoxThreadFunc);
		}

		public static Status Update()
		{
			// The whole check runs under the lock so that Cancel and GetProgress never see a
			// half-built job.
			lock (syncHandle)
			{
				if (manager == null)
					return Status.Error;

				if (restartNeeded)
					return Status.Restart;

				// Get current list of updates before grabbing job handle
				List<UpdateInfo.Update> updates =
					UpdateInfo.GetUpdates(UpdateInfo.Priorities.Normal);
				// Returning before the job is looked up leaves any existing download untouched
				// until a query succeeds.
				if (!UpdateInfo.LastQuerySuccessful)
				{
					// Must try query again.
					// Preserving the download job is problematic in case
					// there are some files we already downloaded that are
					// still wanted (their URL not changed)
					return Status.QueryFailed;
				}

				var updateFiles = updates.SelectMany(u => u.UpdateFile).ToList();

				if (job == null)
				{
					manager.Jobs.Update();
					job = manager.Jobs.Cast<Job>().FirstOrDefault(j => j.DisplayName == jobName);
				}

				if (job != null)
				{
					Trace.TraceInformation("BITS Job status: {0}", job.State);
					var remoteFileList = job.Files.Cast<System.Net.BITS.File>().Select(f => f.RemoteFileName).ToArray();
					var updateFileList = updateFiles.Select(f => f.Url).ToArray();
					// The comparison depends on order: a job holding URLs [a, b] against updates
					// giving [b, a] counts as changed, so the job is cancelled and rebuilt.
					if (!remoteFileList.SequenceEqual(updateFileList))
					{
						Trace.WriteLine(String.Format("Job files changed. \r\nWere:\r\n{0}\r\nAre:\r\n{1}",
							String.Join("\r\n", remoteFileList), String.Join("\r\n", updateFileList)));
						// Remove existing job since it is different from what we are looking for now.
						Cancel();
					}
				}

				// This runs after a mismatched job has been cancelled, so an empty update list
				// leaves no job behind.
				if (updateFiles.Count == 0)
					return Status.None;

				if (job == null)
				{
					// Local file names go through GetLocalUpdatePath, which throws for names that
					// resolve outside the download folder; that exception leaves Update.
					job = new Job(jobName);
					job.AutoComplete = false; // Take Complete call to fire Transferred event
					job.AutoCancelOnTransientError = false;
					foreach (var uf in updateFiles)
					{
						var localFile = GetLocalUpdatePath(uf.FileName);
						job.Files.Add(uf.Url, localFile);
						Trace.TraceInformation("Added update file {0} <= {1}", localFile, uf.Url);
					}

					// Both flags are reset so the new job's Transferred event can start a fresh
					// background check.
					restartNeeded = false;
					transferCompleted = false;
					manager.Jobs.Add(job);
					job.Resume();
				}

				// Because AutoComplete is off, the job stays in Transferred until Complete is
				// called, and BITS only makes the downloaded files available under their local
				// names at that call.
				if (job.State == JobState.Transferred)
				{
					try
					{
						job.Complete();
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.TraceError(e.Message);
						job.Cancel();
						manager.Jobs.Remove(job);
						job = null;
						return Status.Error;
					}
					// Record the update info that was valid when downloading
					// started, as it is displayed to user before download.
					UpdateInfo updateInfo = new UpdateInfo();
					updateInfo.Updates = new List<UpdateInfo.Update>();
					updateInfo.Updates.AddRange(updates);
					using (StreamWriter writer = new StreamWriter(updateInfoPath))
						UpdateInfo.Serializer.Serialize(writer, updateInfo);
					// Clearing job while setting restartNeeded means later calls return Restart
					// without touching BITS.
					restartNeeded = true;
					job = null;
					return Status.Restart;
				}

				if (job.State == JobState.Error)
				{
					System.Diagnostics.Trace.TraceError("Update job cancelled: {0}", job.Error.Description);
					job.Cancel();
					manager.Jobs.Remove(job);
					job = null;
					return Status.Error;
				}

				// Every other state, such as queued, connecting, transferring or a transient
				// error, is reported as Downloading.
				return Status.Downloading;
			}
		}

		public static void Cancel()
		{
			lock (syncHandle)
			{
				try
				{
					if (manager == null)
						return;

					// Looks the job up by name when none is cached, so a job left over from an
					// earlier process can be cancelled too.
					LoadJob();
					if (job == null)
						return;

					// can't cancel if complete
					if (job.CanCancel)
						job.Cancel();
					// The job is removed from the manager's list even when it could not be
					// cancelled.
					manager.Jobs.Remove(job);
					manager.Jobs.Update();
					job = null;
				}
				catch (System.Exception e)
				{
					System.Diagnostics.Trace.TraceError("Error cancelling BITS: {0}", e.Message);
				}
			}
		}

		/// <returns>portion of update that has been downloaded</returns>
		public static double GetProgress()
		{
			lock (syncHandle)
			{
				try
				{
					LoadJob();
					if (job == null || job.Progress.BytesTotal == 0)
						return 1.0;
					return (double)job.Progress.BytesTransferred / job.Progress.BytesTotal;
				}
				catch (Exception)
				{
					return 0.0;
				}
			}
		}

		/// <summary>
		/// UpdateInfo.xml exists only between a completed download and the start of installation,
		/// so it serves as the pending-install marker.
		/// </summary>
		public static bool HasDownloadedUpdates()
		{
			return File.Exists(updateInfoPath);
		}

		public static void CancelDownloadedUpdates()
		{
			if (HasDownloadedUpdates())
				File.Delete(updateInfoPath);
		}

		/// <summary>
		/// Once the marker exists, this always ends the process. Installation errors are reported
		/// and the marker is deleted, then the application is relaunched either way.
		/// </summary>
		public static void ApplyDownloadedUpdates(string ptwUpdatePath)
		{
			if (!File.Exists(updateInfoPath))
				return;

			try
			{
				// Do startup housekeeping so we don't have to try to shadow start again later
				ApplyDownloadedUpdatesInternal(ptwUpdatePath);
			}
			catch (Exception e)
			{
				// The original file(s) will still be there, so this is
				// not fatal. Report and then restart regardless.
				// If this is another instance, for now we trust the user
				// to find out why the upgrade did not take if the new
				// version turns out not to work.
				CancelDownloadedUpdates();
				ErrorReporter.Default.ReportException(e);
			}

			// Restart old version after updating
			var path = new System.Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;
			Trace.TraceInformation("Restarting patched application {0}", path);
			Trace.Flush();
			Process.Start(CopyShadowStart(),
				string.Format("-nocopy -nodelay -noshadow -waitexit {0} \"{1}\"",
				Process.GetCurrentProcess().Id, path));
			Environment.Exit(0);
		}

		/// <exception cref="System.ApplicationException">corrupted new program files</exception>
		private static void ApplyDownloadedUpdatesInternal(string ptwUpdatePath)
		{
			if (!File.Exists(ptwUpdatePath))
				throw new ArgumentException(string.Format("Can't find PtwUpdate.exe: {0}", ptwUpdatePath));

			if (!AppDomain.CurrentDomain.ShadowCopyFiles)
			{
				// Put work dir in shadow to avoid locking program files
				var path = new System.Uri(Assembly.GetEntryAssembly().CodeBase).LocalPath;
				Trace.TraceInformation("Restarting in shadow {0}", path);
				Trace.Flush();
				Process.Start(CopyShadowStart(),
					string.Format("-nocopy -nodelay -waitexit {0} \"{1}\"",
					Process.GetCurrentProcess().Id, path));
				Environment.Exit(0);
			}

			UpdateInfo updateInfo;
			using (StreamReader reader = new StreamReader(updateInfoPath))
				updateInfo = UpdateInfo.Serializer.Deserialize(reader) as UpdateInfo;
			// The marker is deleted before anything is installed, so a failure partway through
			// does not cause a repeat attempt on the next start.
			File.Delete(updateInfoPath);

			foreach(var product in UpdateInfo.CurrentProducts)
			{
				// Only the first update that applies is installed for each product.
				var update = updateInfo.Updates.FirstOrDefault(u =>
					UpdateInfo.DoesUpdateApply(u, product));
				if (update != null)
				{
					string[] localFiles = update.UpdateFile.Select(
						uf => GetLocalUpdatePath(uf.FileName)).ToArray();
					foreach (var localFile in localFiles)
					{
						var args = string.Format("\"{0}\" /i /q", localFile);
						// Execute synchronously
						try
						{
							// ProgressUtils.Execute runs RunUpdate synchronously with cancelling
							// disabled; its exceptions reach the handlers below.
							Utilities.Progress.ProgressUtils.Execute("Applying software updates", Utilities.Progress.CancelModes.None, () =>
								RunUpdate(ptwUpdatePath, localFile, args));
						}
						catch(Win32Exception e)
						{
							// Handle necessity of elevation
							if (e.NativeErrorCode == ERROR_ELEVATION_REQUIRED)
							{
								bool isOk = false;
								string caption = Localizer.Str("Synozo Update");
								MessageBox.Show(Localizer.Str("For the Synozo update to succeed, " +
									"you will need to provide special permission."), caption,
									MessageBoxButtons.OK);
								while (!isOk)
								{
									try
									{
										UpdateAsShell(ptwUpdatePath, localFile, args);
										isOk = true;
									}
									catch(Win32Exception e2)
									{
										if (e2.NativeErrorCode == ERROR_CANCELLED)
										{
											var result = MessageBox.Show(Localizer.Str(
												"In order for the update to be successfully applied, " +
												"you need to give permission.\r\n" +
												"Would you like to try again?"), caption,
												MessageBoxButtons.RetryCancel);
											// Leaving the loop falls through to the File.Delete
											// below, so the downloaded file is removed even though
											// it was not applied.
											if (result == DialogResult.Cancel)
												break;
										}
										else if (e2.NativeErrorCode == ERROR_ACCESS_DENIED)
										{
											MessageBox.Show(Localizer.Str("Update could not be applied. " +
												"You will need to have an administrator update Synozo for you."),
												caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
											break;
										}
										else
											throw;
									}
								}
							}
							else
								throw;
						}
						catch(ApplicationException e)
						{
							// Handle case where we are blocked from applying updates because the user
							// hasn't closed their Synozo files which can be locked
							if (e.Message.Contains("Close all programs and retry patch"))
							{
								Trace.TraceError(e.Message);
								MessageBox.Show(Localizer.Str("A file is in use " +
									"so the Synozo auto-update cannot complete. Close other programs " +
									"that may be accessing Synozo files. You should try rebooting if " +
									"you see this warning a second time."), Localizer.Str("Synozo"),
									MessageBoxButtons.OK, MessageBoxIcon.Error);
								continue;
							}
							else if (e.Message.StartsWith("Failed update"))
							{
								MessageBox.Show(Localizer.Str("You need write and modify permissions " +
									"to the Synozo 7 program folder so that Synozo can auto-update."),
									Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								Trace.Fail("FB 5453", e.ToString());
								continue;
							}
							throw;
						}
						// Reached only after a successful run or after the elevation loop has
						// ended.
						File.Delete(localFile);
					}
				}
			}
		}


		/// <summary>
		/// Runs the updater in the file's folder and waits up to 5 * 60 * 1000 = 300000 ms. It
		/// writes two blank lines to standard input, logs its output, and turns a nonzero exit code
		/// into an ApplicationException whose message starts with "Failed update".
		/// </summary>
		private static void RunUpdate(string ptwUpdatePath, string localFile, string args)
		{
			using (var exeRunner = new ExeRunner())
			{
				exeRunner.ExecutableFullPath = ptwUpdatePath;
				exeRunner.WorkingDirectory = Path.GetDirectoryName(localFile);
				exeRunner.WaitMilliseconds = 5 * 60 * 1000;
				exeRunner.OutputEncoding = Encoding.UTF8;
				exeRunner.StderrIsException = false;
				exeRunner.ExitCodeIsException = false;
				exeRunner.StandardInputData = "\r\n\r\n";

				Trace.WriteLine(localFile);
				exeRunner.Run(args);
				Trace.WriteLine(exeRunner.StandardOutput);
				if (exeRunner.StandardError != "")
					Trace.TraceError(exeRunner.StandardError);
				if (exeRunner.ExitCode != 0)
				{
					Trace.TraceError("Error code {0}", exeRunner.ExitCode);
					throw new ApplicationException(string.Format("Failed update {0}: {1}",
						localFile, exeRunner.StandardOutput + "\r\n" + exeRunner.StandardError));
				}
			}
		}

		/// <summary>
		/// Shell execution lets Windows show its elevation prompt; a refused prompt surfaces as a
		/// Win32Exception with ERROR_CANCELLED from proc.Start.
		/// </summary>
		private static void UpdateAsShell(string ptwUpdatePath, string localFile, string args)
		{
			var proc = new Process();
			var startInfo = proc.StartInfo;
			startInfo.FileName = ptwUpdatePath;
			startInfo.WorkingDirectory = Path.GetDirectoryName(localFile);
			startInfo.UseShellExecute = true;
			startInfo.Arguments = args;
			proc.Start();
			proc.WaitForExit();
			if (proc.ExitCode != 0)
			{
				Trace.TraceError("Error code {0}", proc.ExitCode);
				throw new ApplicationException(string.Format("Failed update {0}: exit code {1}",
					localFile, proc.ExitCode));
			}
		}

		/// <summary>
		/// Copies the contained ShadowStart.exe to a temp location
		/// </summary>
		private static string CopyShadowStart()
		{
			// A random file name keeps copies left by earlier relaunches from clashing with the
			// new one.
			var localPath = Path.Combine(Path.GetTempPath(),
				string.Format("ShadowStart{0}.exe", Path.GetRandomFileName()));

			// The embedded resource is streamed into the temp file in 1024-byte chunks until Read
			// returns 0.
			var startStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Synozo.ShadowStart.exe");
			var buffer = new byte[1024];
			var fileStream = new FileStream(localPath, FileMode.Create);
			while (true)
			{
				var bytesRead = startStream.Read(buffer, 0, buffer.Length);
				if (bytesRead <= 0)
					break;
				fileStream.Write(buffer, 0, bytesRead);
			}
			fileStream.Close();
			startStream.Close();
			return localPath;
		}

		/// <summary>
		/// Gets the local path of an update file, which must lie inside the download folder
		/// </summary>
		private static string GetLocalUpdatePath(string fileName)
		{
			// Example: with the folder C:\Dl, the name ..\x.exe resolves to C:\x.exe, which does
			// not start with C:\Dl\, so it is rejected.
			var localFile = Path.Combine(downloadFolder, fileName);
			// Adding exactly one trailing separator stops a sibling such as C:\Dl2\x.exe from
			// passing the prefix test.
			var folder = Path.GetFullPath(downloadFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
				+ Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(localFile).StartsWith(folder, StringComparison.OrdinalIgnoreCase))
				throw new InvalidDataException(string.Format("Update file name outside download folder: {0}", fileName));
			return localFile;
		}

		/// <summary>
		/// Needs a non-null manager and is only called while syncHandle is held; it refreshes the
		/// BITS job list before searching it by display name.
		/// </summary>
		private static void LoadJob()
		{
			if (job == null)
			{
				manager.Jobs.Update();
				job = manager.Jobs.Cast<Job>().FirstOrDefault(j => j.DisplayName == jobName);
			}
		}
	}
}
