// Stand-in: vault interop property table column list.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	using System;
	using System.Collections.Generic;

	/// <summary>The columns of a property table.</summary>
	public class CBCPSColumnDefCollection
	{
		internal readonly List<CBCPSColumnDef> m_items = new List<CBCPSColumnDef>();

		public void AddItem(CBCPSColumnDef column)
		{
			m_items.Add(column);
		}

		/// <summary>The column of that name, null when none.</summary>
		public CBCPSColumnDef get_ColumnDef(string name)
		{
			return m_items.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
