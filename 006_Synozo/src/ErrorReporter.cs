/*
 * Turns exceptions into user-facing messages. ReportException walks an exception and its
 * InnerException chain and stops at the first level whose type it recognises. For that level it
 * logs through ErrorUtils and shows a localized message box, most of them marshalled to the UI
 * thread through ProgressUtils. If no level matches, the original exception goes to the
 * ExceptionReporter delegate when one is set, otherwise to ProblemReporter. SetupExceptionHandlers
 * attaches the shared Default instance to WinForms thread exceptions and AppDomain unhandled
 * exceptions, and those handlers are removed again at application exit.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Utilities;
using Utilities.Progress;

namespace Synozo
{
	public class ErrorReporter
	{
		/// <summary>
		/// Has the same shape as the attachment overload of ReportException, so a replacement
		/// reporter gets the same arguments.
		/// </summary>
		public delegate void ReportExceptionDelegate(Exception exception, params ProblemReportAttachment[] attachments);

		/// <summary>
		/// When set, this receives every exception whose chain matches no known type, and
		/// ProblemReporter is not called.
		/// </summary>
		public ReportExceptionDelegate ExceptionReporter;

		/// <summary>
		/// Raised before the exception is queued for reporting, with the raw WinForms event args.
		/// </summary>
		public event EventHandler<ThreadExceptionEventArgs> ApplicationThreadExceptionThrown;

		public event EventHandler<UnhandledExceptionEventArgs> ApplicationUnknownExceptionThrown;

		/// <summary>
		/// The static handlers are wired to this instance, so ExceptionReporter and the events must
		/// be set on Default to affect application-wide errors.
		/// </summary>
		public static readonly ErrorReporter Default = new ErrorReporter();

		[Obsolete]
		public static void SetupExceptionHandlers(string destEmail)
		{
			// The address is ignored, so this behaves exactly like the parameterless overload.
			SetupExceptionHandlers();
		}

		public static void SetupExceptionHandlers()
		{
			// Each call adds another subscription, so call this once; a second call would report
			// each exception twice.
			Application.ThreadException += Default.Application_ThreadException;
			AppDomain.CurrentDomain.UnhandledException += Default.CurrentDomain_UnhandledException;
			Application.ApplicationExit += Application_ApplicationExit;
		}

		public ErrorReporter()
		{
		}

		[Obsolete]
		public ErrorReporter(string destEmail)
		{
		}

		[Obsolete]
		public static void AddExtraInfo(string info)
		{
		}

		[Obsolete]
		public string DestEmail
		{
			get
			{
				return "";
			}
			set
			{
			}
		}

		/// <summary>
		/// Prefers FileNotFoundException.FileName, then the text between the first and last single
		/// quote, then between double quotes. For "Could not find file 'C:\a.txt'." it returns
		/// C:\a.txt. A quote at index 0 never counts, and the result is "unknown" when nothing
		/// matches.
		/// </summary>
		public static string ExtractFilename(Exception ex)
		{
			if (ex is FileNotFoundException)
			{
				FileNotFoundException ex2 = ex as FileNotFoundException;
				if (!string.IsNullOrEmpty(ex2.FileName))
				{
					return ex2.FileName;
				}
			}
			string message = ex.Message;
			int num = message.IndexOf('\'');
			int num2 = message.LastIndexOf('\'');
			if (num > 0 && num2 > num)
			{
				return message.Substring(num + 1, num2 - num - 1);
			}
			num = message.IndexOf('"');
			num2 = message.LastIndexOf('"');
			if (num > 0 && num2 > num)
			{
				return message.Substring(num + 1, num2 - num - 1);
			}
			return "unknown";
		}

		/// <summary>
		/// Returns the text between the first beforeMessage and the last afterMessage. For "Error:
		/// file [a.txt] locked" with "[" and "]", num is 12 and num2 is 18, so Substring(13, 5)
		/// gives "a.txt". A marker at index 0 gives "unknown".
		/// </summary>
		public static string ExtractFilename(string message, string beforeMessage, string afterMessage)
		{
			int num = message.IndexOf(beforeMessage, StringComparison.Ordinal);
			int num2 = message.LastIndexOf(afterMessage, StringComparison.Ordinal);
			if (num > 0 && num2 >= num + beforeMessage.Length)
			{
				return message.Substring(num + beforeMessage.Length, num2 - num - beforeMessage.Length);
			}
			return "unknown";
		}

		public void ReportException(Exception exception)
		{
			this.ReportException(exception, new ProblemReportAttachment[0]);
		}

		public static void ReportConnectionLostException()
		{
			// Unlike most branches of ReportException, this and ReportAccessDeniedException show
			// the box directly on the calling thread.
			MessageBox.Show(Localizer.Str("Synozo could not connect to the Internet server or lost its connection to the Internet server.\n\nIf you are trying to Send/Receive via the Internet Server, please look in Help for \"Connection Lost\" in order to solve this problem."), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		public static void ReportAccessDeniedException(string fileName)
		{
			MessageBox.Show(string.Format(Localizer.Str("Synozo cannot perform this operation because access to a file ({0}) is denied.\n\nPlease look in Help for \"Access denied\" in order to solve this problem."), fileName), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Unwraps one FileWriteException level and logs itself, so callers do not log first. A
		/// missing fileName is recovered from the message.
		/// </summary>
		public static void ReportFileException(Exception exception, string fileName)
		{
			if (exception is FileWriteException)
			{
				exception = exception.InnerException;
			}
			ErrorUtils.LogException(exception);
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = ErrorReporter.ExtractFilename(exception);
			}
			if (exception is IOException)
			{
				// The low 16 bits of an HRESULT hold the Win32 code; codes 112 and 39 get the
				// disk-full text.
				long num = Marshal.GetHRForException(exception) & 0xFFFFL;
				if (num == 112L || num == 39L)
				{
					MessageBox.Show(string.Format(Localizer.Str("Disk is full. Synozo cannot save file: \n{0}"), fileName), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			// Every other case, including any non-IO exception, is reported as a locked file.
			MessageBox.Show(string.Format(Localizer.Str("Synozo cannot perform this operation because a file ({0}) is currently locked.\n\nPlease look in Help for \"Locked files\" in order to solve this problem."), fileName), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Each level of the chain is tested in a fixed order. For example,
		/// DirectoryNotFoundException and FileNotFoundException must come before the general
		/// IOException branch, because they derive from it. A match at an outer level wins over any
		/// inner one.
		/// </summary>
		public void ReportException(Exception exception, params ProblemReportAttachment[] attachments)
		{
			Exception thisException = exception;
			while (thisException != null)
			{
				if (thisException is SafetyCheckException)
				{
					// Logs the outer exception, not the matching level, so the log keeps the whole
					// chain.
					ErrorUtils.LogException(exception);
					ProgressUtils.InvokeOnUIThread(delegate()
					{
						MessageBox.Show(thisException.Message, Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					});
					return;
				}
				if (thisException is FileWriteException)
				{
					// Access denied while writing is logged as the inner exception and names the
					// file carried by FileWriteException.
					if (thisException.InnerException is UnauthorizedAccessException)
					{
						ErrorUtils.LogException(thisException.InnerException);
						ReportAccessDeniedException((thisException as FileWriteException).Filename);
						return;
					}
					ErrorUtils.LogException(exception);
					ReportFileException(thisException, (thisException as FileWriteException).Filename);
					return;
				}
				else if (thisException is ChapterizationException)
				{
					ErrorUtils.LogException(exception);
					ProgressUtils.InvokeOnUIThread(delegate()
					{
						MessageBox.Show(thisException.Message, Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					});
					return;
				}
				else
				{
					// The message tests are ordinal, case-sensitive substring matches on the
					// IOException text.
					if (thisException is CannotConnectException || (thisException is IOException && thisException.Message.IndexOf("The read operation failed", StringComparison.Ordinal) > -1))
					{
						ErrorUtils.LogException(exception);
						ErrorReporter.ReportConnectionLostException();
						return;
					}
					if (thisException is UnauthorizedAccessException || (thisException is IOException && thisException.Message.IndexOf("denied.", StringComparison.Ordinal) > -1))
					{
						ErrorUtils.LogException(exception);
						ErrorReporter.ReportAccessDeniedException(ErrorReporter.ExtractFilename(thisException));
						return;
					}
					if (thisException is DirectoryNotFoundException)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(delegate()
						{
							MessageBox.Show(string.Format(Localizer.Str("Synozo cannot perform this operation because a folder ({0}) is missing.\n\nPlease look in Help for \"Folder Missing\" in order to solve this problem."), ErrorReporter.ExtractFilename(thisException)), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						});
						return;
					}
					if (thisException is FileNotFoundException)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(delegate()
						{
							MessageBox.Show(string.Format(Localizer.Str("Synozo cannot perform this operation because a file ({0}) is missing.\n\nPlease look in Help for \"File Missing\" in order to solve this problem."), ErrorReporter.ExtractFilename(thisException)), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						});
						return;
					}
					// No LogException here because ReportFileException logs the level passed to
					// it.
					if (thisException is IOException)
					{
						ErrorReporter.ReportFileException(thisException, null);
						return;
					}
					if (thisException is CorruptXMLException)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(delegate()
						{
							MessageBox.Show(string.Format(Localizer.Str("The XML in a file ({0}) is corrupted.\n\nPlease look in Help for \"Corrupted File\" in order to solve this problem."), (thisException as CorruptXMLException).Filename), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						});
						return;
					}
					// Native error 1223 and ThreadAbortException end reporting silently, with no
					// log and no message.
					if ((thisException is Win32Exception && (thisException as Win32Exception).NativeErrorCode == 1223) || thisException is ThreadAbortException)
					{
						return;
					}
					// A VerseRefException without InvalidVerseRef falls through to the next inner
					// level.
					if (thisException is VerseRefException && (thisException as VerseRefException).InvalidVerseRef != null)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(delegate()
						{
							MessageBox.Show(string.Format(Localizer.Str("A invalid verse reference was found during the last command ({0}).\n\nYou can find and correct this problem by running the chapter/verse check."), (thisException as VerseRefException).InvalidVerseRef), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						});
						return;
					}
					if (thisException is ProjectNotFoundException)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(delegate()
						{
							MessageBox.Show(string.Format(Localizer.Str("Synozo project could not be found: {0}"), (thisException as ProjectNotFoundException).ProjectName), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						});
						return;
					}
					if (thisException is SynozoNotRegisteredException)
					{
						ErrorUtils.LogException(exception);
						ProgressUtils.InvokeOnUIThread(new ThreadStart(ErrorReporter.ShowNotRegisteredMessage));
						return;
					}
					// A null InnerException ends the loop, and the exception counts as
					// unrecognised.
					thisException = thisException.InnerException;
				}
			}
			// Reached only when no level of the chain matched.
			if (this.ExceptionReporter != null)
			{
				this.ExceptionReporter(exception, attachments);
				return;
			}
			ErrorUtils.IgnoreErrors(delegate()
			{
				Exception exception2 = exception;
				string userEmail;
				// Without registration data the report is sent with an empty email.
				if (RegistrationInfo.RegistrationData == null)
				{
					userEmail = "";
				}
				else
				{
					userEmail = RegistrationInfo.RegistrationData.Email;
				}
				ProblemReporter.ReportException(exception2, userEmail, attachments);
			});
		}

		[Obsolete]
		public void ReportMessage(string subject, string msg)
		{
		}

		/// <summary>
		/// Reports synchronously on whichever thread raised the event, after notifying subscribers.
		/// ExceptionObject is cast directly to Exception.
		/// </summary>
		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (this.ApplicationUnknownExceptionThrown != null)
			{
				this.ApplicationUnknownExceptionThrown(this, e);
			}
			ReportException((Exception)e.ExceptionObject);
		}

		private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (this.ApplicationThreadExceptionThrown != null)
			{
				this.ApplicationThreadExceptionThrown(this, e);
			}
			// Copied to a local so the deferred delegate captures the exception rather than the
			// event args.
			Exception exception = e.Exception;
			// Reporting is queued for later on the UI thread instead of running inside the
			// ThreadException callback.
			ProgressUtils.InvokeLaterOnUIThread(delegate()
			{
				ReportException(exception);
			});
		}

		private static void Application_ApplicationExit(object s, EventArgs e)
		{
			// Only Default's two handlers are removed; the ApplicationExit subscription itself
			// stays.
			Application.ThreadException -= Default.Application_ThreadException;
			AppDomain.CurrentDomain.UnhandledException -= Default.CurrentDomain_UnhandledException;
		}

		private static void ShowNotRegisteredMessage()
		{
			MessageBox.Show(Localizer.Str("Your Synozo registration is limited and does not include the authorization to use Source Language Tools or other standard text resources."), Localizer.Str("Synozo"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}
}
