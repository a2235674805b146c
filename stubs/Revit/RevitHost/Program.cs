// Stand-in: the host program's entry; loads the named add-in manifests, then runs typed commands.
namespace RevitHost
{
	using System;

	/// <summary>Reads commands from standard input until quit or end of input.</summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Host host = new Host();
			foreach (string manifest in args)
			{
				Print(host.LoadAddIn(manifest));
			}
			string line;
			while (!host.HasQuit && (line = Console.ReadLine()) != null)
			{
				Print(host.Execute(line));
			}
			if (!host.HasQuit)
			{
				Print(host.Execute("quit"));
			}
			return 0;
		}

		private static void Print(string text)
		{
			if (!string.IsNullOrEmpty(text))
			{
				Console.WriteLine(text);
				Console.Out.Flush();
			}
		}
	}
}
