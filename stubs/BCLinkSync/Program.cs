// Stand-in: the vault's link sync helper; it only says what it was asked to do.
using System;
using System.IO;
using System.Linq;

namespace BCLinkSync
{
	/// <summary>
	/// Prints its arguments on one line and appends that line to the file named by BCLINKSYNC_LOG.
	/// </summary>
	internal static class Program
	{
		private static int Main(string[] args)
		{
			// The first three arguments are timeout, lock name and command; the rest are paths, always quoted.
			string line = "BCLinkSync:" + string.Concat(args.Select((a, i) => " " + (i < 3 && a.Length > 0 && !a.Contains(" ") ? a : "\"" + a + "\"")));
			Console.WriteLine(line);
			string log = Environment.GetEnvironmentVariable("BCLINKSYNC_LOG");
			if (!string.IsNullOrEmpty(log))
			{
				File.AppendAllText(log, line + Environment.NewLine);
			}
			return 0;
		}
	}
}
