// Stand-in: vault interop property storage, keeping tables in record streams.
// Stream content: <table application="..."><column name dispName direction hidden order type/>
// <row id="..."><cell column="name" type="String|...">value</cell></row></table>; a cell without
// a value has no type attribute.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	using System;
	using System.Runtime.InteropServices;
	using System.Xml.Linq;
	using BlueCieloECM.InnoCielo.Interop.AMLink;

	/// <summary>Writes and reads property tables in the streams of vault records.</summary>
	public class CBCPropStorageClass : IBCPropertyStorage
	{
		public object CreateBCPSObject(bcpsObjectType type)
		{
			switch (type)
			{
				case bcpsObjectType.bcpsObjectTable:
					return new CBCPSTable();
				case bcpsObjectType.bcpsObjectColumnDef:
					return new CBCPSColumnDef();
				case bcpsObjectType.bcpsObjectColumnDefCollection:
					return new CBCPSColumnDefCollection();
				case bcpsObjectType.bcpsObjectRow:
					return new CBCPSRow();
				case bcpsObjectType.bcpsObjectRowCollection:
					return new CBCPSRowCollection();
				case bcpsObjectType.bcpsObjectProperty:
					return new CBCPSProperty();
			}
			throw new COMException("Unknown object type.", unchecked((int)0x80070057));
		}

		public void WriteProperties(object stream, CBCPSTable table, int flags)
		{
			XElement tbl = new XElement("table", new XAttribute("application", table.Application ?? ""));
			foreach (CBCPSColumnDef col in table.ColumnDefs.m_items)
			{
				tbl.Add(new XElement("column", new XAttribute("name", col.Name ?? ""), new XAttribute("dispName", col.DispName ?? ""),
					new XAttribute("direction", col.Direction), new XAttribute("hidden", col.Hidden),
					new XAttribute("order", col.Order), new XAttribute("type", col.PropType)));
			}
			foreach (CBCPSRow row in table.Rows.m_items)
			{
				XElement rowEl = new XElement("row", new XAttribute("id", row.RowID ?? ""));
				foreach (CBCPSProperty cell in row.m_items)
				{
					XElement cellEl = new XElement("cell", new XAttribute("column", cell.ColumnDef?.Name ?? ""));
					if (cell.Value != null)
					{
						VaultStore.SetValue(cellEl, cell.Value);
					}
					rowEl.Add(cellEl);
				}
				tbl.Add(rowEl);
			}
			XDocument doc = VaultStore.Load();
			XElement el = VaultStream.Element(stream, doc, true);
			if (el == null)
			{
				throw new COMException("The record of the stream is gone.", VaultStore.E_FAIL);
			}
			el.RemoveNodes();
			el.Add(tbl);
			VaultStore.Save(doc);
		}

		public CBCPSTable ReadProperties(object stream)
		{
			XElement tbl = VaultStream.Element(stream, VaultStore.Load(), false)?.Element("table");
			if (tbl == null)
			{
				return null;
			}
			CBCPSTable table = new CBCPSTable { Application = (string)tbl.Attribute("application") };
			foreach (XElement col in tbl.Elements("column"))
			{
				table.ColumnDefs.AddItem(new CBCPSColumnDef
				{
					Name = (string)col.Attribute("name"),
					DispName = (string)col.Attribute("dispName"),
					Direction = (bcpsPropertyDirection)Enum.Parse(typeof(bcpsPropertyDirection), (string)col.Attribute("direction")),
					Hidden = (bool)col.Attribute("hidden"),
					Order = (int)col.Attribute("order"),
					PropType = (bcpsPropertyType)Enum.Parse(typeof(bcpsPropertyType), (string)col.Attribute("type"))
				});
			}
			foreach (XElement rowEl in tbl.Elements("row"))
			{
				CBCPSRow row = new CBCPSRow { RowID = (string)rowEl.Attribute("id") };
				foreach (XElement cellEl in rowEl.Elements("cell"))
				{
					row.AddItem(new CBCPSProperty
					{
						ColumnDef = table.ColumnDefs.get_ColumnDef((string)cellEl.Attribute("column")),
						Value = cellEl.Attribute("type") == null ? null : VaultStore.GetValue(cellEl)
					});
				}
				table.Rows.AddItem(row);
			}
			return table;
		}
	}
}
