/*
 * Checks that exceptions the program does not handle, and exceptions reported directly with an
 * attachment, arrive as cases on a local web server that stores each case in a numbered folder
 * holding a case.xml and any attached files. The constructor starts that server on a fresh temp
 * folder on a free port. It then points the report API at the server and sets a registration path
 * that does not exist. The test raises exceptions through the Windows Forms thread-exception path
 * and through ErrorReporter. It then reads the stored cases back with Case and Field.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Synozo.Tests.Synozo.Import;
using WebServer;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	/// <summary>
	/// Errors the program doesn't know, reported to the problem-report server stand-in.
	/// </summary>
	[Collection("Projects")]
	public class ProblemReportTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "synozo-reports-" + Guid.NewGuid().ToString("N"));
		private readonly LoopbackWebServer server;

		public ProblemReportTests()
		{
			server = new LoopbackWebServer(folder, 0);
			// Runs ProblemReporter's static constructor at this point, so whatever it sets up has
			// already run before the server address is assigned below.
			RuntimeHelpers.RunClassConstructor(typeof(ProblemReporter).TypeHandle);
			FogBugzApi.Url = server.Address + "api.asp";
			// No registration: the report goes without an email.
			RegistrationInfo.SetRegistrationFilePath(Path.Combine(folder, "none", "RegistrationInfo.xml"));
		}

		public void Dispose()
		{
			server.Dispose();
			// The server is disposed first, and then the recursive delete removes the temp folder
			// together with every case the server wrote into it.
			Directory.Delete(folder, true);
		}

		class UnknownTestException : Exception
		{
			public UnknownTestException(string message) : base(message)
			{
			}
		}

		/// <summary>Another type: another error (the type is part of the report's key).</summary>
		class OtherTestException : UnknownTestException
		{
			public OtherTestException(string message) : base(message)
			{
			}
		}

		/// <summary>
		/// Throwing and catching gives the exception a stack trace, as a real failure would have,
		/// before it is handed to the reporters.
		/// </summary>
		private static Exception Thrown(Exception exception)
		{
			try
			{
				throw exception;
			}
			catch (Exception e)
			{
				return e;
			}
		}

		/// <summary>
		/// Case numbers follow the order in which the server received the sends, so case 1 is the
		/// first report and case 2 the second.
		/// </summary>
		private XmlDocument Case(int number)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(server.CasesFolder, number.ToString(), "case.xml"));
			return doc;
		}

		private static string Field(XmlDocument doc, string name)
		{
			// Selects the field element whose name attribute matches; if there is no such field,
			// SelectSingleNode returns null and reading InnerText throws.
			return doc.SelectSingleNode("case/field[@name='" + name + "']").InnerText;
		}

		[Fact]
		public void UnknownErrorsReachTheServerWithDetailsAndAttachmentOncePerRun()
		{
			ErrorReporter.SetupExceptionHandlers();
			Exception first = Thrown(new UnknownTestException("first failure"));
			Exception second = Thrown(new OtherTestException("second failure"));
			// The progress popup of a slow send is left to close by itself.
			var captions = MessageBoxes.CloseWhile(() =>
			{
				Application.OnThreadException(first);
				ErrorReporter.Default.ReportException(second, new ProblemReportAttachment("log.txt", Encoding.UTF8.GetBytes("the log")));
				// The same exception raised a second time in one run yields no new case, which is
				// why the server ends with only two folders.
				Application.OnThreadException(first);
			}, form => form.Text == "Internal Error");

			Assert.Equal(new[] { "Internal Error", "Internal Error" }, captions);
			// Folder names are compared as strings; with only "1" and "2" present, the ordering is
			// fixed.
			Assert.Equal(new[] { "1", "2" }, Directory.GetDirectories(server.CasesFolder).Select(Path.GetFileName).OrderBy(n => n));
			XmlDocument firstCase = Case(1);
			Assert.Equal("Exceptions", Field(firstCase, "sProject"));
			Assert.StartsWith("Exception: ", Field(firstCase, "sTitle"));
			Assert.Contains(typeof(UnknownTestException).FullName, Field(firstCase, "sTitle"));
			Assert.Contains("Message: first failure", Field(firstCase, "sEvent"));
			// With no registration file, the email line in the event text is empty and the
			// customer email field is blank.
			Assert.Matches("Email: \r?\n", Field(firstCase, "sEvent"));
			Assert.Equal("", Field(firstCase, "sCustomerEmail"));
			XmlDocument secondCase = Case(2);
			Assert.Contains("Message: second failure", Field(secondCase, "sEvent"));
			// Only the second case carries an attachment, and the file is stored under its given
			// name in that case's folder.
			Assert.Equal("1", Field(secondCase, "nFileCount"));
			Assert.Equal("the log", File.ReadAllText(Path.Combine(server.CasesFolder, "2", "log.txt")));
		}
	}
}
