/*
 * Profiling hooks whose four public methods are marked Conditional("TRACE") and have empty bodies,
 * so every call does nothing. Calls are removed from builds that don't define TRACE.
 */
using System.Text;
using System.Diagnostics;

namespace Utilities
{
	public class Profiling
	{
		private static Stopwatch swmark;
		private static StringBuilder output;

		static Profiling()
		{
			swmark = new Stopwatch();
			output = new StringBuilder();
		}

		[Conditional("TRACE")]
		public static void Write(string msg)
		{
		}

        [Conditional("TRACE")]
		public static void WriteFile(string fName)
		{
		}

        [Conditional("TRACE")]
		public static void Mark(string msg)
		{
		}

        [Conditional("TRACE")]
		public static void Mark()
		{
		}
	}
}
