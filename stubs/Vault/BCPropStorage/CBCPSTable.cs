// Stand-in: vault interop property table.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	using System;

	/// <summary>A table of rows by column, tagged with the application that wrote it.</summary>
	public class CBCPSTable
	{
		public string Application { get; set; }
		public CBCPSColumnDefCollection ColumnDefs { get; set; } = new CBCPSColumnDefCollection();
		public CBCPSRowCollection Rows { get; set; } = new CBCPSRowCollection();

		/// <summary>The cell of a row and column, null when none.</summary>
		public CBCPSProperty get_Property(string rowId, string columnName)
		{
			CBCPSRow row = Rows.m_items.Find(r => string.Equals(r.RowID, rowId, StringComparison.OrdinalIgnoreCase));
			return row?.m_items.Find(c => c.ColumnDef != null && string.Equals(c.ColumnDef.Name, columnName, StringComparison.OrdinalIgnoreCase));
		}
	}
}
