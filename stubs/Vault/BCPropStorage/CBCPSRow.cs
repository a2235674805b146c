// Stand-in: vault interop property table row.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	using System.Collections.Generic;

	/// <summary>One row of cells, keyed by RowID.</summary>
	public class CBCPSRow
	{
		internal readonly List<CBCPSProperty> m_items = new List<CBCPSProperty>();

		public string RowID { get; set; }

		public void AddItem(CBCPSProperty cell)
		{
			m_items.Add(cell);
		}
	}
}
