using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using RevitHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ICRevitLink.Tests
{
	/// <summary>
	/// A host stand-in with the add-in loaded through its manifest, on a vault and a workspace folder
	/// of its own, and the add-in's registry options in a registry folder of its own.
	/// </summary>
	internal class AddInSession : IDisposable
	{
		public static readonly string OutDir = Path.GetDirectoryName(typeof(AddInSession).Assembly.Location);

		public readonly string Root = Path.Combine(Path.GetTempPath(), "icrl-" + Guid.NewGuid().ToString("N"));
		public readonly Host Host = new Host();
		public string StartOutput;

		static AddInSession()
		{
			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
			{
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "icrl-registry-" + Guid.NewGuid().ToString("N")));
			}
		}

		/// <summary>
		/// Sets the registry options (name, value pairs) and the vault's ini, then starts the add-in.
		/// </summary>
		public AddInSession(string iniText = "", params object[] regOptions)
		{
			Directory.CreateDirectory(VaultDir);
			Directory.CreateDirectory(Workspace);
			File.WriteAllText(Path.Combine(VaultDir, "AMRevit.ini"), iniText);
			Environment.SetEnvironmentVariable("VAULT_DIR", VaultDir);
			Environment.SetEnvironmentVariable("VAULT_WORKSPACE", Workspace);
			Environment.SetEnvironmentVariable("BCLINKSYNC_LOG", Path.Combine(Root, "sync.log"));
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(OptionsKey()))
			{
				foreach (string name in key.GetValueNames())
				{
					key.DeleteValue(name);
				}
				for (int i = 0; i + 1 < regOptions.Length; i += 2)
				{
					key.SetValue((string)regOptions[i], regOptions[i + 1]);
				}
			}
			StartOutput = Host.LoadAddIn(Path.Combine(OutDir, "ICRevitLink.addin"));
		}

		public string VaultDir
		{
			get { return Path.Combine(Root, "vault"); }
		}

		public string Workspace
		{
			get { return Path.Combine(Root, "work"); }
		}

		public string Run(string line)
		{
			return Host.Execute(line);
		}

		/// <summary>
		/// Writes a file under the session's root and returns its full path.
		/// </summary>
		public string Write(string relPath, string text)
		{
			string path = Path.Combine(Root, relPath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// The vault's record of a path, after changing it when a change is given.
		/// </summary>
		public XElement Record(string path, Action<XElement> change = null)
		{
			string file = Path.Combine(VaultDir, "records.xml");
			XDocument records = XDocument.Load(file);
			XElement record = records.Root.Elements("record").Single(r => (string)r.Attribute("path") == path);
			if (change != null)
			{
				change(record);
				records.Save(file);
			}
			return record;
		}

		/// <summary>
		/// The lines that the sync helper logged, once there are as many as expected or 10 s passed.
		/// </summary>
		public string[] SyncLog(int expected)
		{
			string log = Path.Combine(Root, "sync.log");
			for (int i = 0; i < 100 && (File.Exists(log) ? File.ReadAllLines(log).Length : 0) < expected; ++i)
			{
				System.Threading.Thread.Sleep(100);
			}
			return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
		}

		public static string Property(XElement record, string name)
		{
			return (string)record.Elements("property").SingleOrDefault(p => (string)p.Attribute("name") == name);
		}

		public string Parameter(string name)
		{
			return Host.ActiveDocument.ProjectInformation.GetParameters(name)[0].AsString();
		}

		public void Dispose()
		{
			if (!Host.HasQuit)
			{
				Host.Execute("quit");
			}
			Directory.Delete(Root, true);
		}

		/// <summary>
		/// The registry key of the add-in's options, as its own code names it.
		/// </summary>
		private static string OptionsKey()
		{
			string source = File.ReadAllText(Path.Combine(OutDir, "..", "src", "ICRevitUtils", "RevitRegistryOptions.cs"));
			return Regex.Match(source, "OpenSubKey\\(@\"([^\"]+)\"\\)").Groups[1].Value;
		}
	}
}
