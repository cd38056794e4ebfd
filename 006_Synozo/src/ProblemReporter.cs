#define TRACE

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;

using NetLoc;

using Utilities;
using Utilities.Progress;

namespace Synozo
{
	public class ProblemReporter
	{
		/// <summary>
		/// An event that is triggered when a problem report is manually created or an exception occurs so
		/// more information can be added into the "extra details" section of the problem report.
		/// </summary>
		public static event Action<ExtraDetailsEventArgs> ExtraDetailsNeeded;
		/// <summary>
		/// Stays null when InternetDisabler.Active was set at type initialization, so every later
		/// call that reaches api assumes sending was allowed at that time.
		/// </summary>
		static FogBugzApi api;
		static ProblemReporter()
		{
			if (!InternetDisabler.Active)
			{
				api = new FogBugzApi();
				FogBugzApi.Url = "http://support.example/api.asp";
				// The ProblemReportUrl setting (see README) points the reports at a server of this
				// machine.
				FogBugzApi.Url = ConfigurationManager.AppSettings["ProblemReportUrl"] ?? FogBugzApi.Url;
				api.Login("YOUR_API_TOKEN");
			}
		}

		/// <summary>Submits the case for the new problem.</summary>
		/// <param name="subject">The subject.</param>
		/// <param name="description">The description being reported.</param>
		/// <param name="customerEmail">The customer email address.</param>
		/// <param name="area">The area.</param>
		public static void ReportProblem(string subject, string description, string area, string customerEmail, params ProblemReportAttachment[] attachments)
		{
			InternetDisabler.VerifySafety();
			
			Dictionary<string, string> args = new Dictionary<string, string>();
			args["sTitle"] = subject;
			args["sProject"] = "Inbox";
			if(area != null)
				args["sArea"] = area;
			args["sCustomerEmail"] = customerEmail;
			args["ixMailbox"] = "1";
			args["sVersion"] = Application.ProductVersion;
			args["sEvent"] = description;
			if (attachments.Length > 0)
				args["nFileCount"] = attachments.Length.ToString();
			// Attachment data is read here, before the progress dialog, so log flushes and backup
			// listings run on the calling thread and any read error escapes before anything is
			// sent.
			Dictionary<string, byte[]>[] files = AttachFiles(attachments);
			XmlDocument doc = null;
			try
			{
				ProgressUtils.Execute(Localizer.Str("Sending problem report"), CancelModes.MarqueeNoUpdate,
				() =>
				{
					doc = api.XCmd("new", args, files);
					Trace.TraceInformation("Problem report sent: {0}", doc.InnerXml);
				});
				// Throws if the response lacks a response/case node or an ixBug attribute, since
				// only ProgressCancelledException is caught; after a cancel doc is still null and
				// this line throws too.
				var ixBug = doc.SelectSingleNode("response").SelectSingleNode("case").Attributes["ixBug"].Value;
				Trace.Assert(ixBug.Length > 0, "FB 13414", "No case number");
				MessageBox.Show(string.Format(Localizer.Str("Report transmitted successfully.  The case number is \"FB {0}\"."), ixBug),
					Localizer.Str("Synozo"));
			}
			catch (ProgressCancelledException)
			{
			}
		}

		/// <summary>
		/// Keys already reported in this process; entries are never removed, so each key is sent at
		/// most once per session even if that send fails or is cancelled.
		/// </summary>
		static readonly HashSet<string> exceptionsEncountered = new HashSet<string>();
		/// <summary>
		/// Used by an exception handler to report an exception to the development support service.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="customerEmail">The email to mail the report to if the user chooses to send it manually.</param>
		public static void ReportException(Exception exception, string customerEmail, params ProblemReportAttachment[] attachments)
		{
			string subject;
			string description;
			string exceptionKey;
			// The key (product, version, exception type and optional source location) decides what
			// counts as a duplicate, so changing its format changes which errors are suppressed.
			FormatException(exception, false, out subject, out description, out exceptionKey);

			LogException(description, false);
			ReportException(subject, description, exceptionKey, false, customerEmail, attachments);
		}
		/// <summary>
		/// Formats an exception so it can be reported to the development support service.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="isTraceFail">If true, use the stack trace itself instead of the exception's stack trace.
		/// Only used for trace assertion errors, since stack trace wasn't generated that way.</param>
		/// <param name="subject">The subject.</param>
		/// <param name="description">The description being pramatically reported.</param>
		public static void FormatException(Exception exception, bool isTraceFail, out string subject, out string description, out string exceptionKey)
		{
			StringBuilder sb = new StringBuilder();
			if (isTraceFail)
				sb.AppendFormat("      Type: {0}\r\n", "Trace Fail");
			else
				sb.AppendFormat("      Type: {0}\r\n", exception.GetType());
			sb.AppendFormat("      Message: {0}\r\n", exception.Message);
			// Reads the private _HResult field by reflection; the lookup returns null, and
			// GetValue then throws, on a runtime without that field. The value prints as hex then
			// decimal, e.g. "80004005 (-2147467259)".
			sb.AppendFormat("      HResult: {0:X8} ({0})\r\n", 
				typeof(Exception).GetField("_HResult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(exception));
			sb.AppendLine(CreateStandardDetails());

			string stackTrace;
			if (isTraceFail)
				stackTrace = new StackTrace(5, true).ToString();
			else
			{
				StackTrace realStackTrace = new StackTrace(true); //true causes line numbers to be determined

				// Find last frame with reporting code
				int i;
				// Walks past frames belonging to the reporting methods themselves; i stops at the
				// first frame outside them, which is the code that asked for the report.
				for (i = 0; i < realStackTrace.FrameCount
					&& (Is(realStackTrace.GetFrame(i), "Synozo.ProblemReporter.FormatException") 
					|| Is(realStackTrace.GetFrame(i), "Synozo.ReportProblemForm.ReportException")
					|| Is(realStackTrace.GetFrame(i), "Synozo.ErrorReporter.ReportException")
					|| Is(realStackTrace.GetFrame(i), "Synozo.ProblemReporter.ReportException")
					|| Is(realStackTrace.GetFrame(i), "PublishingAssistant.frmPageToolsNew.MyExceptionReporter")
						); ++i)
				{
				}

				// With no frame left or no line number (no symbols), the whole current stack is
				// written instead of one line, leaving out frames with no file information.
				if (i >= realStackTrace.FrameCount || realStackTrace.GetFrame(i).GetFileLineNumber() == 0)
				{
					sb.AppendLine("Stack Reporting Exception:");
					foreach (StackFrame f in realStackTrace.GetFrames())
					{
						string match = f.ToString();
						// C++ crash reports so many unknown frames we have to omit them
						if (!match.Contains("filename unknown"))
							sb.AppendFormat("          {0}", match);
					}
					sb.AppendLine();
				}
				else
					sb.AppendFormat("Line Reporting Exception: {0}\r\n", realStackTrace.GetFrame(i));
				// The exception's own trace, empty if it was never thrown, drives the key; the
				// reporting stack above only goes into the description.
				stackTrace = exception.StackTrace ?? "";
	
			}
			sb.AppendFormat("Stack Trace: {0}\r\n", stackTrace);
			if (exception.Data != null)
			{
				foreach (var k in exception.Data.Keys)
				{
					sb.AppendFormat("Data {0}: {1}\r\n", k, exception.Data[k]);
					// Data values and inner traces are prepended, so the key regex below finds the
					// innermost source location first.
					stackTrace = exception.Data[k] + stackTrace;
				}
			}
			for (Exception ex = exception.InnerException; ex != null; ex = ex.InnerException)
			{
				sb.AppendFormat("Inner Type: {0}\r\n", ex.GetType());
				sb.AppendFormat("Inner Message: {0}\r\n", ex.Message);
				sb.AppendFormat("Inner HResult: {0:X8} ({0})\r\n", 
					typeof(Exception).GetField("_HResult", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ex));
				sb.AppendFormat("Inner Stack Trace: {0}\r\n", ex.StackTrace);
				stackTrace = ex.StackTrace + stackTrace;
			}

			if (exception is ConfigurationException)
				sb.AppendFormat("BareMessage: {0}\r\n", ((ConfigurationException) exception).BareMessage);

			exceptionKey = String.Format("{0} {1} {2}",
				Application.ProductName, Application.ProductVersion,
				!isTraceFail ? exception.GetType().FullName : exception.Message
			);

			string preface = isTraceFail ? "TraceFail" : "Exception";
			subject = preface + ": " + exceptionKey;

			// Possibly add file and line number to the keys, so they're handed in their distinctness.
			var matches = Regex.Matches(exception.Message, @"(File \"".+\"", line ([0-9]+), in .+)", RegexOptions.Multiline);
			if (matches.Count > 0)
			{
				var lastMatch = matches[matches.Count - 1].Value.Replace("\r", "");
				exceptionKey += " " + lastMatch;
				subject += " " + lastMatch;
			}
			else
			{
				// Takes the first "Name.cs:line 42" style match, giving for example "Form1.cs:42";
				// traces without line numbers add nothing to the key.
				var expKeyMatch = Regex.Match(stackTrace, @"(\w+\.(?:cs|vb)):\w+ ([0-9]+)");
				if (expKeyMatch.Success)
				{
					var file = expKeyMatch.Groups[1].Value + ":" + expKeyMatch.Groups[2].Value;
					exceptionKey += " " + file;
					subject += " " + file;
				}

				// Mercurial commands generate inconsistent stack frames that need to be ignored
				// in order to file reports on the exceptions that are thrown, which always start
				// with "Running command: ". Making the subject line unique also helps trying to
				// search for a report, so we want to make the subject line unique too.
				if (exception.GetType().Name == "HgCommandException" && exception.Message.StartsWith("Running command:"))
				{
					// Adds only the command word after "Running command: ", so differing arguments
					// and stack frames still give one key per command; the group is empty when no
					// word follows.
					exceptionKey += ", " + Regex.Match(exception.Message, @"^Running command: +([^ ]+) ").Groups[1].Value;
				}
			}

			description = string.Format("      Key: {0}\r\n{1}", exceptionKey, sb);
		}

		/// <summary>
		/// Determines if the specified stack frame is from the specified function
		/// </summary>
		/// <param name="sf">The stack frame to check</param>
		/// <param name="id">The function id in "Namespace.ClassName.FunctionName" format</param>
		/// <returns>True if the frame is from the specified function, false otherwise</returns>
		static bool Is(StackFrame sf, string id)
		{
			// Compares "Namespace.Class.Method" and ignores overloads; DeclaringType is null for
			// dynamic methods, which would make this throw.
			return sf.GetMethod().DeclaringType.FullName + "." + sf.GetMethod().Name == id;
		}

		public static string CreateStandardDetails()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("      Product Name: {0}\r\n", Application.ProductName);
			sb.AppendFormat("      Product Version: {0}\r\n", Application.ProductVersion);
			sb.AppendFormat("      RegUser: {0}\r\n", RegistrationInfo.GetRegistrationName());
			// Without a registration the email is empty, as ErrorReporter sends it.
			sb.AppendFormat("      Email: {0}\r\n", RegistrationInfo.RegistrationData == null ? "" : RegistrationInfo.RegistrationData.Email);
			sb.AppendFormat("      User: {0}\r\n", Environment.UserName);
			sb.AppendFormat("      Computer Name: {0}\r\n", Environment.GetEnvironmentVariable("COMPUTERNAME"));
			sb.AppendFormat("      OSVersion: {0} ({1})\r\n", Environment.OSVersion.VersionString, GetArchitectureString());
			sb.AppendFormat("      .NET Version: {0}\r\n", Environment.Version.ToString());
			sb.AppendFormat("      Html Renderer: {0}\r\n", Environment.GetEnvironmentVariable("ENGINE") ?? "IE");
			if (ExtraDetailsNeeded != null)
			{
				var args = new ExtraDetailsEventArgs();
				// A failing handler is ignored so that collecting extra details never stops the
				// report; anything it added before failing is still kept.
				Utilities.ErrorUtils.IgnoreErrors(() => ExtraDetailsNeeded(args));
				sb.Append(args);
			}
			return sb.ToString();
		}

		static string GetArchitectureString()
		{
			if (Platform.IsWindows)
				return Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") == "AMD64" ? "64-bit" : "32-bit";

			var pointerSize = new IntPtr(0);  // make sure we're using the right size on the stack
			// IntPtr is 4 bytes in a 32-bit process, so this gives the process bitness, not the OS
			// bitness.
			return Marshal.SizeOf(pointerSize) == 4 ? "32-bit" : "64-bit";
		}
		
		public static void LogException(string description, bool isTraceFail)
		{
			Trace.TraceError("{0}\r\n{1}", isTraceFail ? "### TraceFail ###" : "### Exception ###", description);
			// Flushed at once so the entry reaches the log even if the process ends during the
			// report.
			Trace.Flush();
		}
		/// <summary>
		/// Like the other ReportException, but this one reports an exception from native code, where
		/// the details have  been computed separarately.
		/// </summary>
		public static void ReportException(string subject, string description, string exceptionKey, bool isTraceFail, 
			string customerEmail, params ProblemReportAttachment[] attachments)
		{
			// Checked before the internet test, so a repeated key returns quietly and only its
			// first occurrence throws while the internet is disabled.
			if (exceptionsEncountered.Contains(exceptionKey))
				return; // Don't send duplicate exceptions during a session.
			exceptionsEncountered.Add(exceptionKey);

			if (InternetDisabler.Active)
				throw new InvalidOperationException("Internet disabled");

			Dictionary<string, string> args = new Dictionary<string, string>();
			args["sTitle"] = subject;
			args["sProject"] = "Exceptions";
			args["sCustomerEmail"] = customerEmail;
			args["ixMailbox"] = "1";
			args["sArea"] = Application.ProductName;
			args["sVersion"] = Application.ProductVersion;
			args["sScoutDescription"] = exceptionKey;
			args["sEvent"] = description;
			// Asks for the sScoutMessage column, the text shown to the user when the same issue is
			// reported again.
			args["cols"] = "sScoutMessage";
			if (attachments.Length > 0)
				args["nFileCount"] = attachments.Length.ToString();
			Dictionary<string, byte[]>[] files = AttachFiles(attachments);
			XmlDocument doc = null;
			string strEncoded = null;

			try
			{
				ProgressUtils.Execute(isTraceFail ? Localizer.Str("Sending trace report") : Localizer.Str("Sending problem report"),
					CancelModes.MarqueeNoUpdate, () => doc = api.XCmd("new", args, files));
			}
			catch (ProgressCancelledException)
			{
			}

			if (doc != null)
			{
				XmlNodeList messageElts = doc.GetElementsByTagName("sScoutMessage");
				// Any response without exactly one sScoutMessage element throws, even though the
				// case may already have been created.
				if (messageElts.Count != 1)
					throw new Exception(String.Format("Unexpected result from FogBugz:\r\n{0}", doc.InnerXml));
				// Empty or whitespace-only text turns into "", which shows the "Support has been
				// notified" message; null means nothing was sent (cancelled).
				strEncoded = (doc.InnerText.Trim().Length <= 0) ? "" : doc.InnerText;
			}

			if (!isTraceFail)
			{
				if (strEncoded == null)
					MessageBox.Show(Localizer.Str("An internal error has occurred.") + "\r\n" + subject, Localizer.Str("Internal Error"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				else if (strEncoded == "")
					MessageBox.Show(Localizer.Str("An internal error has occurred. Support has been notified.") + "\r\n" + subject,
						Localizer.Str("Internal Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				else
					MessageBox.Show(strEncoded, Localizer.Str("Internal Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (!string.IsNullOrEmpty(strEncoded))
			{
				MessageBox.Show(strEncoded, Localizer.Str("Internal Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public static void RequestManualSend(string destEmail, string zipPath)
		{
			RequestManualSend(destEmail, zipPath, "");
		}

		public static void RequestManualSend(string destEmail, string zipPath, string description)
		{
			// move file to the desktop
			int n = 0;
			string pathDest;
			do
			{
				// Tries ProblemReport0.zip, ProblemReport1.zip, … until a free name is found, so
				// earlier reports on the Desktop are not overwritten.
				pathDest = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
											   string.Format("ProblemReport{0}.zip", n));
				++n;
			} while (File.Exists(pathDest));
			File.Move(zipPath, pathDest);
			// Inform user of what has happened, and where the file is
			if (description.Length > 0)
				description = "\r\n\r\n(" + description + ")";

			MessageBox.Show(string.Format(Localizer.Str("Please email the problem report file {0} located on your Desktop to \"{1}\""),
					Path.GetFileName(pathDest), destEmail) + description,
					Localizer.Str("Synozo"));
		}

		static Dictionary<string, byte[]>[] AttachFiles(ProblemReportAttachment[] attachments)
		{
			// Each file is named File1..FileN, matching the nFileCount value sent with the same
			// request.
			Dictionary<string, byte[]>[] files = new Dictionary<string, byte[]>[attachments.Length];
			for (int i = 0; i < attachments.Length; ++i)
				files[i] = FogBugzApi.EncodeFile(string.Format("File{0}", i + 1), attachments[i].Name, attachments[i].Data);
			return files;
		}
	}

	public class ExtraDetailsEventArgs
	{
		readonly List<string> extraDetails = new List<string>();

		public void AddDetails(string details)
		{
			extraDetails.Add(details);
		}

		/// <summary>
		/// Each detail goes on its own indented CRLF line to fit the layout of the standard
		/// details.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string detail in extraDetails)
				sb.AppendFormat("      {0}\r\n", detail);
			return sb.ToString();
		}
	}

	public class ProblemReportAttachment
	{
		public string Name;

		private byte[] data;
		public virtual byte[] Data => data;

		/// <summary>
		/// Leaves data null; subclasses using this constructor must override Data.
		/// </summary>
		internal ProblemReportAttachment(string name)
		{
			Name = name;
		}

		public ProblemReportAttachment(string name, byte[] data)
		{
			Name = name;
			this.data = data;
		}

		public ProblemReportAttachment(string name, string path)
		{
			Name = name;
			// Reads at once, so a missing file throws while the attachment is being built and not
			// while sending.
			data = File.ReadAllBytes(Path.Combine(path, name));
		}
	}

	public class ProblemReportLogAttachment : ProblemReportAttachment
	{
		private readonly LogTraceListener logger;

		public ProblemReportLogAttachment(string name, LogTraceListener logger)
			: base(name)
		{
			this.logger = logger;
		}

		public override byte[] Data
		{
			get
			{
				// Flushed first so the attachment holds everything logged up to this point.
				logger.Flush();
				return Encoding.UTF8.GetBytes(logger.LogData);
			}
		}
	}

	public class ProblemReportDebugAttachment : ProblemReportAttachment
	{
		private readonly ExceptionBackupAction exceptionBackup;

		public ProblemReportDebugAttachment(ExceptionBackupAction exceptionBackup)
			: base("FilesInExceptionBackup.txt")
		{
			this.exceptionBackup = exceptionBackup;
		}

		public override byte[] Data
		{
			get
			{
				try
				{
					// Runs the backup each time Data is read; a failure becomes the attachment's
					// text so the report still goes out.
					return Encoding.UTF8.GetBytes(String.Join("\r\n", exceptionBackup().ToArray()));
				}
				catch (Exception ex)
				{
					Utilities.ErrorUtils.LogException(ex);
					return Encoding.UTF8.GetBytes("There was a problem making the exception backup:  " + ex.Message);
				}
			}
		}
	}
}
