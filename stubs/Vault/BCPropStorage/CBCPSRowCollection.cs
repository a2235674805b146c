// Stand-in: vault interop property table row list.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	using System.Collections.Generic;

	/// <summary>The rows of a property table.</summary>
	public class CBCPSRowCollection
	{
		internal readonly List<CBCPSRow> m_items = new List<CBCPSRow>();

		public void AddItem(CBCPSRow row)
		{
			m_items.Add(row);
		}
	}
}
