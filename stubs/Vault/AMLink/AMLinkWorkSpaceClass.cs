// Stand-in: the vault interop workspace over a folder vault.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Xml.Linq;

	/// <summary>The workspace of the folder vault named by VAULT_DIR.</summary>
	public class AMLinkWorkSpaceClass : IAMLinkWorkSpace11, IAMLinkWorkSpace20, IAMLinkWorkSpace21
	{
		private static readonly string[] m_refTypes = { "General", "Model", "CAD", "DWF", "Keynote", "Decal", "Central", "Exported" };
		private readonly Dictionary<amlinkFeature, object> m_features = new Dictionary<amlinkFeature, object>();
		private amlinkAccessMode m_mode = amlinkAccessMode.amlinkAccessDefault;

		public int EnableUI { get; set; } = 1;

		/// <summary>ReadWrite unless VAULT_ACCESS=read or read-only was asked for.</summary>
		public amlinkAccessMode AccessMode
		{
			get
			{
				if (m_mode == amlinkAccessMode.amlinkAccessReadOnly
					|| string.Equals(Environment.GetEnvironmentVariable("VAULT_ACCESS"), "read", StringComparison.OrdinalIgnoreCase))
				{
					return amlinkAccessMode.amlinkAccessReadOnly;
				}
				return m_mode == amlinkAccessMode.amlinkAccessDefault ? amlinkAccessMode.amlinkAccessReadWrite : m_mode;
			}
		}

		public void Initialise()
		{
			InitialiseEx2(amlinkAccessMode.amlinkAccessDefault, amlinkClientID.amlinkClientRevit);
		}

		public void InitialiseEx2(amlinkAccessMode mode, amlinkClientID client)
		{
			m_mode = mode;
		}

		public void set_FeatureValue(amlinkFeature feature, object value)
		{
			m_features[feature] = value;
		}

		public object get_FeatureValue(amlinkFeature feature)
		{
			object value;
			return m_features.TryGetValue(feature, out value) ? value : null;
		}

		public AMLinkObject CreateAMLinkObject(amlinkObjectType type)
		{
			switch (type)
			{
				case amlinkObjectType.amlinkObjectProperty:
					return new AMLinkProperty();
				case amlinkObjectType.amlinkObjectPropertyCollection:
					return new AMLinkObjectCollection();
				case amlinkObjectType.amlinkObjectReference:
					return new AMLinkReference();
				case amlinkObjectType.amlinkObjectReferenceColl:
					return new AMLinkReferenceCollection();
				case amlinkObjectType.amlinkObjectRefTypeColl:
					return new AMLinkRefTypeCollection();
			}
			throw new COMException("Unknown object type.", unchecked((int)0x80070057));
		}

		public AMLinkRefType GetRefTypeByName(string name)
		{
			foreach (string known in m_refTypes)
			{
				if (string.Equals(known, name, StringComparison.OrdinalIgnoreCase))
				{
					return new AMLinkRefType(known);
				}
			}
			throw new COMException("Unknown reference type " + name + ".", unchecked((int)0x80070057));
		}

		public AMLinkDocument GetAMLinkDocFromPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			XElement rec = VaultStore.ByPath(VaultStore.Load(), path);
			return rec == null ? null : new AMLinkDocument(this, (string)rec.Attribute("id"));
		}

		public AMLinkDocument CreateAMLinkDocFromPathEx(string path, string docType, bool withUI)
		{
			return Import(path);
		}

		public AMLinkDocument CreateAMLinkDocFromPathEx2(string path, string vaultPath, string docType, bool withUI)
		{
			return Import(path);
		}

		public AMLinkDocumentCollection ImportAMLinkDocuments(Array paths, object docTypes, object folders, bool silent)
		{
			AMLinkDocumentCollection docs = new AMLinkDocumentCollection();
			foreach (object path in paths)
			{
				AMLinkDocument doc = Import(path as string);
				if (doc != null)
				{
					docs.m_items.Add(doc);
				}
			}
			return docs;
		}

		public amlinkFileMode get_FileMode(AMLinkDocument doc)
		{
			return doc.FileMode;
		}

		public AMLinkObjectCollection ReadPropertyMapFromFile(string iniPath, string section)
		{
			return VaultIni.PropertyMap(iniPath, section);
		}

		public string GetAMEnvironmentFile(string vault, string fileName)
		{
			string path = Path.Combine(string.IsNullOrEmpty(vault) ? VaultStore.VaultDir : vault, fileName);
			return File.Exists(path) ? path : null;
		}

		/// <summary>The record of a path inside the workspace folder, created when new; else null.</summary>
		private AMLinkDocument Import(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string full = VaultStore.Normalize(path);
			string root = VaultStore.WorkspaceDir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			XDocument doc = VaultStore.Load();
			XElement rec = VaultStore.ByPath(doc, full);
			if (rec == null)
			{
				int id = (int?)doc.Root.Attribute("next") ?? 1;
				doc.Root.SetAttributeValue("next", id + 1);
				amlinkFileMode mode = amlinkFileMode.amlinkFileVersioned;
				foreach (KeyValuePair<string, string> line in VaultIni.Section(GetAMEnvironmentFile(null, "AMRevit.ini"), "Vault"))
				{
					if (string.Equals(line.Key, "FileMode", StringComparison.OrdinalIgnoreCase) && string.Equals(line.Value, "AsIs", StringComparison.OrdinalIgnoreCase))
					{
						mode = amlinkFileMode.amlinkFileAsIs;
					}
				}
				rec = new XElement("record",
					new XAttribute("id", id.ToString()),
					new XAttribute("path", full),
					new XAttribute("fileMode", mode.ToString()),
					new XAttribute("editable", true),
					new XAttribute("locked", false),
					new XAttribute("multiSheet", false));
				doc.Root.Add(rec);
				VaultStore.Save(doc);
			}
			return new AMLinkDocument(this, (string)rec.Attribute("id"));
		}
	}
}
