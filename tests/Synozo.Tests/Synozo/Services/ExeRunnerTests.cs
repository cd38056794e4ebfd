/*
 * Runs /bin/sh with a script that writes one line to each output stream and exits with 3. It
 * checks that ExeRunner keeps both streams and the exit code, and that it raises ProgressChanged
 * for every line on the thread that called Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Synozo.Tests.Synozo.Services
{
	public class ExeRunnerTests
	{
		[Fact]
		public void OutsideProgramsOutputAndExitCodeAreCapturedAndItsLinesRaisedOnTheCallersThread()
		{
			List<string> lines = new List<string>();
			List<int> threads = new List<int>();
			using (ExeRunner runner = new ExeRunner { ExecutableFullPath = "/bin/sh" })
			{
				runner.ProgressChanged += (s, e) =>
				{
					lines.Add(e.Message);
					threads.Add(Thread.CurrentThread.ManagedThreadId);
				};

				runner.Run("-c \"echo out; echo err 1>&2; exit 3\"");

				Assert.Equal("out", runner.StandardOutput);
				Assert.Equal("err", runner.StandardError);
				Assert.Equal(3, runner.ExitCode);
			}
			// The two stream lines can arrive in either order, so they are sorted before
			// comparing.
			Assert.Equal(new[] { "err", "out" }, lines.OrderBy(l => l));
			Assert.All(threads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
		}
	}
}
