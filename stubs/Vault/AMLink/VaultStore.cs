// Stand-in: the folder vault's record file, read and written on every lookup and change.
// records.xml in VAULT_DIR:
// <records next="N">                       next free document id
//   <record id path fileMode="amlinkFileVersioned|amlinkFileAsIs" editable locked multiSheet
//           [hybridExt="dwf"] [revoked="true"]>
//     <property name type="String|DateTime|Int32|Boolean">value</property>
//     <reference type="Model" target="id" name="display name"/>
//     <hybridPart target="id"/>
//     <content version="N" size="bytes" sha1="hex"/>
//     <stream name="..."><table application>(see CBCPropStorageClass)</table></stream>
//   </record>
// </records>
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>Loads and saves the vault's records.xml.</summary>
	internal static class VaultStore
	{
		internal const int E_NOWRITE = unchecked((int)0x8004104D);
		internal const int E_FAIL = unchecked((int)0x80004005);

		/// <summary>The vault folder, from VAULT_DIR.</summary>
		internal static string VaultDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("VAULT_DIR");
				if (string.IsNullOrEmpty(dir))
				{
					throw new COMException("VAULT_DIR is not set.", E_FAIL);
				}
				return Path.GetFullPath(dir);
			}
		}

		/// <summary>The folder whose files may be imported, from VAULT_WORKSPACE or the vault's parent.</summary>
		internal static string WorkspaceDir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("VAULT_WORKSPACE");
				return Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.GetDirectoryName(VaultDir.TrimEnd('/', '\\')) : dir);
			}
		}

		private static string FilePath => Path.Combine(VaultDir, "records.xml");

		internal static XDocument Load()
		{
			return File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("records", new XAttribute("next", 1)));
		}

		internal static void Save(XDocument doc)
		{
			Directory.CreateDirectory(VaultDir);
			doc.Save(FilePath);
		}

		internal static string Normalize(string path)
		{
			return Path.GetFullPath(path);
		}

		internal static XElement ByPath(XDocument doc, string path)
		{
			string full = Normalize(path);
			return doc.Root.Elements("record").FirstOrDefault(r => string.Equals((string)r.Attribute("path"), full, StringComparison.OrdinalIgnoreCase));
		}

		internal static XElement ById(XDocument doc, string id)
		{
			return doc.Root.Elements("record").FirstOrDefault(r => (string)r.Attribute("id") == id);
		}

		/// <summary>The current state of one record; throws when it was removed.</summary>
		internal static XElement Read(string id)
		{
			XElement rec = ById(Load(), id);
			if (rec == null)
			{
				throw new COMException("The vault holds no record " + id + ".", E_FAIL);
			}
			return rec;
		}

		/// <summary>Applies a change to one record and saves the file.</summary>
		internal static void Change(string id, Action<XElement> change)
		{
			XDocument doc = Load();
			XElement rec = ById(doc, id);
			if (rec == null)
			{
				throw new COMException("The vault holds no record " + id + ".", E_FAIL);
			}
			change(rec);
			Save(doc);
		}

		internal static bool Flag(XElement rec, string name)
		{
			return (bool?)rec.Attribute(name) ?? false;
		}

		/// <summary>Writes a typed value into an element.</summary>
		internal static void SetValue(XElement el, object value)
		{
			string type = "String";
			string text = Convert.ToString(value, CultureInfo.InvariantCulture);
			if (value is DateTime)
			{
				type = "DateTime";
				text = XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			}
			else if (value is int)
			{
				type = "Int32";
			}
			else if (value is bool)
			{
				type = "Boolean";
				text = XmlConvert.ToString((bool)value);
			}
			el.SetAttributeValue("type", type);
			el.Value = text ?? "";
		}

		/// <summary>Reads a typed value from an element.</summary>
		internal static object GetValue(XElement el)
		{
			switch ((string)el.Attribute("type"))
			{
				case "DateTime":
					return XmlConvert.ToDateTime(el.Value, XmlDateTimeSerializationMode.RoundtripKind);
				case "Int32":
					return int.Parse(el.Value, CultureInfo.InvariantCulture);
				case "Boolean":
					return XmlConvert.ToBoolean(el.Value);
				default:
					return el.Value;
			}
		}
	}
}
