// Stand-in: the vault interop document class, one record of the folder vault.
namespace BlueCieloECM.InnoCielo.Interop.AMLink
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Windows.Forms;
	using System.Xml.Linq;

	/// <summary>A vault record; property and reference changes wait for ApplayChangesToDbase.</summary>
	public class AMLinkDocument : AMLinkObject, IAMLinkDocument5, IAMLinkDocument8, IAMLinkDocument9, IAMLinkDocument10,
		IAMLinkDocument11, IAMLinkDocument12, IAMLinkDocument20
	{
		private const int E_ABORT = unchecked((int)0x80004004);
		private readonly AMLinkWorkSpaceClass m_workSpace;
		private readonly Dictionary<string, object> m_pendingProps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, List<XElement>> m_pendingRefs = new Dictionary<string, List<XElement>>(StringComparer.OrdinalIgnoreCase);
		private bool m_pendingRevoke;

		internal AMLinkDocument(AMLinkWorkSpaceClass workSpace, string id)
		{
			m_workSpace = workSpace;
			Id = id;
		}

		internal string Id { get; }

		internal amlinkFileMode FileMode => (amlinkFileMode)Enum.Parse(typeof(amlinkFileMode), (string)VaultStore.Read(Id).Attribute("fileMode"));

		public string FileLocation => (string)VaultStore.Read(Id).Attribute("path");

		public AMLinkDocAddress DocumentAddress => new AMLinkDocAddress(Id, VaultStore.VaultDir);

		/// <summary>The record's hybrid part extensions, null when it has none.</summary>
		public object HybridPartsExtentions
		{
			get
			{
				string ext = (string)VaultStore.Read(Id).Attribute("hybridExt");
				return string.IsNullOrEmpty(ext) ? null : ext;
			}
		}

		public bool IsWritable => get_CanEdit(false);

		public AMLinkDocAttributes get_DocumentAttributes(amlinkDocAttributesType type)
		{
			XElement rec = VaultStore.Read(Id);
			XElement content = rec.Element("content");
			return new AMLinkDocAttributes(content == null ? 0 : (long)content.Attribute("size"), VaultStore.Flag(rec, "multiSheet"));
		}

		public bool get_CanEdit(bool checkOut)
		{
			XElement rec = VaultStore.Read(Id);
			return VaultStore.Flag(rec, "editable") && !VaultStore.Flag(rec, "locked")
				&& m_workSpace.AccessMode != amlinkAccessMode.amlinkAccessReadOnly;
		}

		/// <summary>Takes edit rights; false when the record is locked or the vault is read-only.</summary>
		public bool CreateWorkingCopy()
		{
			if (VaultStore.Flag(VaultStore.Read(Id), "locked") || m_workSpace.AccessMode == amlinkAccessMode.amlinkAccessReadOnly)
			{
				return false;
			}
			VaultStore.Change(Id, rec => rec.SetAttributeValue("editable", true));
			return true;
		}

		/// <summary>Writes the pending changes when save is true, else drops them.</summary>
		public void ApplayChangesToDbase(bool save)
		{
			bool pending = m_pendingProps.Count > 0 || m_pendingRefs.Count > 0 || m_pendingRevoke;
			if (save && pending)
			{
				RequireEdit();
				VaultStore.Change(Id, rec =>
				{
					foreach (KeyValuePair<string, object> prop in m_pendingProps)
					{
						rec.Elements("property").Where(p => string.Equals((string)p.Attribute("name"), prop.Key, StringComparison.OrdinalIgnoreCase)).Remove();
						if (prop.Value != null)
						{
							XElement el = new XElement("property", new XAttribute("name", prop.Key));
							VaultStore.SetValue(el, prop.Value);
							rec.Add(el);
						}
					}
					foreach (KeyValuePair<string, List<XElement>> refs in m_pendingRefs)
					{
						rec.Elements("reference").Where(r => string.Equals((string)r.Attribute("type"), refs.Key, StringComparison.OrdinalIgnoreCase)).Remove();
						rec.Add(refs.Value);
					}
					if (m_pendingRevoke)
					{
						rec.SetAttributeValue("revoked", true);
					}
				});
			}
			m_pendingProps.Clear();
			m_pendingRefs.Clear();
			m_pendingRevoke = false;
		}

		/// <summary>To: loads the record's values into the map; From: stores the map's changed values as pending.</summary>
		public void UpdateProperties(IAMLinkObjectCollection props, amlinkUpdateDir dir)
		{
			Dictionary<string, object> values = dir == amlinkUpdateDir.amlinkUpdateToProperties ? Properties() : null;
			for (int i = 0; i < props.Count; ++i)
			{
				AMLinkProperty prop = props[i] as AMLinkProperty;
				if (prop == null || string.IsNullOrEmpty(prop.AMName))
				{
					continue;
				}
				if (values != null && (prop.AllowedUpdateDir == amlinkUpdateDir.amlinkUpdateBoth || prop.AllowedUpdateDir == dir))
				{
					object value;
					prop.Load(values.TryGetValue(prop.AMName, out value) ? value : null);
				}
				else if (dir == amlinkUpdateDir.amlinkUpdateFromProperties && prop.IsChanged
					&& (prop.AllowedUpdateDir == amlinkUpdateDir.amlinkUpdateBoth || prop.AllowedUpdateDir == dir))
				{
					m_pendingProps[prop.AMName] = prop.Value;
				}
			}
		}

		public void UpdatePropertiesEx(IAMLinkObjectCollection props, amlinkUpdateDir dir, bool refresh)
		{
			UpdateProperties(props, dir);
		}

		/// <summary>The record's references of the given types.</summary>
		public AMLinkReferenceCollection GetReferencesFromDbase(AMLinkRefTypeCollection types, bool resolve)
		{
			AMLinkReferenceCollection refs = new AMLinkReferenceCollection();
			foreach (XElement el in VaultStore.Read(Id).Elements("reference"))
			{
				string type = (string)el.Attribute("type");
				if (types == null || types.Contains(type))
				{
					refs.Add(new AMLinkReference
					{
						RefType = new AMLinkRefType(type),
						Target = new AMLinkDocument(m_workSpace, (string)el.Attribute("target")),
						DisplayName = (string)el.Attribute("name")
					});
				}
			}
			return refs;
		}

		/// <summary>Replaces, as pending, the record's references of the given types.</summary>
		public void UpdateRefsInDbase(AMLinkReferenceCollection refs, AMLinkRefTypeCollection types)
		{
			RequireEdit();
			for (int i = 0; i < types.Count; ++i)
			{
				m_pendingRefs[types[i].Name] = new List<XElement>();
			}
			foreach (IAMLinkReference item in refs.m_items)
			{
				List<XElement> list;
				if (item.RefType != null && item.Target != null && m_pendingRefs.TryGetValue(item.RefType.Name, out list))
				{
					list.Add(new XElement("reference", new XAttribute("type", item.RefType.Name),
						new XAttribute("target", item.Target.Id), new XAttribute("name", item.DisplayName ?? "")));
				}
			}
		}

		/// <summary>Inflated stores the file's size and hash as a new content version.</summary>
		public void SyncCache(amlinkCacheStatusType state, bool silent)
		{
			if (state != amlinkCacheStatusType.amlinkCacheStateInflated)
			{
				return;
			}
			RequireEdit();
			string path = FileLocation;
			if (!File.Exists(path))
			{
				throw new COMException("File not found: " + path, VaultStore.E_FAIL);
			}
			byte[] bytes = File.ReadAllBytes(path);
			string hash;
			using (SHA1 sha = SHA1.Create())
			{
				hash = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "");
			}
			VaultStore.Change(Id, rec =>
			{
				XElement content = rec.Element("content");
				int version = content == null ? 1 : (int)content.Attribute("version") + 1;
				rec.SetElementValue("content", null);
				rec.Add(new XElement("content", new XAttribute("version", version), new XAttribute("size", bytes.LongLength), new XAttribute("sha1", hash)));
			});
		}

		/// <summary>A COM stream object for the record's named stream.</summary>
		public object GetStreamByName(string name, bool create, bool openExisting)
		{
			bool exists = VaultStore.Read(Id).Elements("stream").Any(s => (string)s.Attribute("name") == name);
			if (!exists && !create)
			{
				throw new COMException("No stream " + name + ".", unchecked((int)0x80030002));
			}
			return VaultStream.Open(Id, name);
		}

		public void RevokeWorkflow()
		{
			m_pendingRevoke = true;
		}

		/// <summary>existing true refreshes an attached part (false if not attached); false attaches it.</summary>
		public bool AttachHybridPart(AMLinkDocument part, bool existing)
		{
			RequireEdit();
			bool attached = VaultStore.Read(Id).Elements("hybridPart").Any(h => (string)h.Attribute("target") == part.Id);
			if (existing || attached)
			{
				return attached;
			}
			VaultStore.Change(Id, rec => rec.Add(new XElement("hybridPart", new XAttribute("target", part.Id))));
			return true;
		}

		/// <summary>Shows the record's properties; OK stores the edits and returns true.</summary>
		public bool EditAMPropertiesDlg()
		{
			if (m_workSpace.EnableUI == 0)
			{
				return false;
			}
			bool editable = get_CanEdit(false);
			using (VaultPropertyDialog dlg = new VaultPropertyDialog(Path.GetFileName(FileLocation), Properties(), editable))
			{
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					return false;
				}
				if (editable && dlg.Edits.Count > 0)
				{
					foreach (KeyValuePair<string, object> edit in dlg.Edits)
					{
						m_pendingProps[edit.Key] = edit.Value;
					}
					ApplayChangesToDbase(true);
				}
				return true;
			}
		}

		/// <summary>Lists referenced documents or documents referencing this one; Cancel throws E_ABORT.</summary>
		public void RunCommonDialog(amlinkComDlgType type)
		{
			if (m_workSpace.EnableUI == 0)
			{
				return;
			}
			XDocument doc = VaultStore.Load();
			List<string[]> rows = new List<string[]>();
			bool structure = type == amlinkComDlgType.amlinkDlgTypeDmsStructure;
			if (structure)
			{
				foreach (XElement el in VaultStore.ById(doc, Id).Elements("reference"))
				{
					XElement target = VaultStore.ById(doc, (string)el.Attribute("target"));
					rows.Add(new[] { (string)el.Attribute("name"), (string)el.Attribute("type"), target == null ? "" : (string)target.Attribute("path") });
				}
			}
			else
			{
				foreach (XElement rec in doc.Root.Elements("record"))
				{
					foreach (XElement el in rec.Elements("reference").Where(r => (string)r.Attribute("target") == Id))
					{
						rows.Add(new[] { Path.GetFileName((string)rec.Attribute("path")), (string)el.Attribute("type"), (string)rec.Attribute("path") });
					}
				}
			}
			string title = (structure ? "Referenced documents: " : "Where used: ") + Path.GetFileName(FileLocation);
			using (VaultListDialog dlg = new VaultListDialog(title, rows))
			{
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					throw new COMException("Cancelled by the user.", E_ABORT);
				}
			}
		}

		/// <summary>The record's property values with the pending ones laid over them.</summary>
		private Dictionary<string, object> Properties()
		{
			Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (XElement el in VaultStore.Read(Id).Elements("property"))
			{
				values[(string)el.Attribute("name")] = VaultStore.GetValue(el);
			}
			foreach (KeyValuePair<string, object> prop in m_pendingProps)
			{
				values[prop.Key] = prop.Value;
			}
			return values;
		}

		private void RequireEdit()
		{
			if (!get_CanEdit(false))
			{
				throw new COMException("The document has no edit rights.", VaultStore.E_NOWRITE);
			}
		}
	}
}
