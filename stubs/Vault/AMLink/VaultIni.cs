// Stand-in: reader of the vault's AMRevit.ini.
// [PropertyMap] lines: AppName=VaultName[,Direction], split at the first '='. AppName is the
// add-in's "Owner.Property" name (may hold dots and colons). Direction: Both (default),
// ToFile (vault to model), FromFile (model to vault), None. Lines starting ';' or '#' are comments.
// [Vault] FileMode=Versioned|AsIs sets the file mode of new records (default Versioned).
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>Reads sections of an ini file.</summary>
	internal static class VaultIni
	{
		/// <summary>The key/value lines of one section, in file order; empty when missing.</summary>
		internal static List<KeyValuePair<string, string>> Section(string iniPath, string section)
		{
			List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
			if (string.IsNullOrEmpty(iniPath) || !File.Exists(iniPath))
			{
				return lines;
			}
			bool inSection = false;
			foreach (string raw in File.ReadAllLines(iniPath))
			{
				string line = raw.Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
					continue;
				}
				int eq = line.IndexOf('=');
				if (!inSection || eq <= 0 || line.StartsWith(";") || line.StartsWith("#"))
				{
					continue;
				}
				lines.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
			}
			return lines;
		}

		/// <summary>Builds a property map from the [PropertyMap]-style section.</summary>
		internal static AMLinkObjectCollection PropertyMap(string iniPath, string section)
		{
			AMLinkObjectCollection map = new AMLinkObjectCollection();
			foreach (KeyValuePair<string, string> line in Section(iniPath, section))
			{
				string name = line.Value;
				amlinkUpdateDir dir = amlinkUpdateDir.amlinkUpdateBoth;
				int comma = name.LastIndexOf(',');
				if (comma >= 0)
				{
					string word = name.Substring(comma + 1).Trim().ToLowerInvariant();
					bool known = true;
					switch (word)
					{
						case "both": dir = amlinkUpdateDir.amlinkUpdateBoth; break;
						case "tofile": dir = amlinkUpdateDir.amlinkUpdateToProperties; break;
						case "fromfile": dir = amlinkUpdateDir.amlinkUpdateFromProperties; break;
						case "none": dir = amlinkUpdateDir.amlinkUpdateNone; break;
						default: known = false; break;
					}
					if (known)
					{
						name = name.Substring(0, comma).Trim();
					}
				}
				AMLinkProperty prop = new AMLinkProperty { AppName = line.Key, AMName = name, AllowedUpdateDir = dir };
				prop.IsValid = !string.IsNullOrEmpty(name);
				map.Add(prop);
			}
			return map;
		}
	}
}
