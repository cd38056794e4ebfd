// Stand-in for the restarter that BITSUpdater copies out of Synozo.dll (Synozo.ShadowStart.exe) to
// start the program again after an update, which can't be had here. Arguments, as BITSUpdater gives
// them: [-nocopy] [-nodelay] [-noshadow] -waitexit <process id> "<program>" [its arguments].
// It waits for the given process to end, then starts the program. It copies nothing and never runs
// the program from a shadow copy, so -nocopy and -noshadow change nothing; -nodelay is the only way.
using System;
using System.Diagnostics;
using System.Linq;

namespace ShadowStart
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int i = 0;
			int waitFor = 0;
			for (; i < args.Length && args[i].StartsWith("-"); i++)
			{
				if (args[i] == "-waitexit" && i + 1 < args.Length)
					waitFor = int.Parse(args[++i]);
			}
			if (i >= args.Length)
			{
				Console.Error.WriteLine("Usage: ShadowStart.exe [-nocopy] [-nodelay] [-noshadow] -waitexit <pid> <program> [arguments]");
				return 1;
			}
			if (waitFor != 0)
			{
				try
				{
					using (Process process = Process.GetProcessById(waitFor))
						process.WaitForExit();
				}
				catch (ArgumentException)
				{
					// Already ended.
				}
			}
			string arguments = string.Join(" ", args.Skip(i + 1).Select(a => a.Contains(" ") ? "\"" + a + "\"" : a));
			Process.Start(new ProcessStartInfo(args[i], arguments) { UseShellExecute = false });
			return 0;
		}
	}
}
