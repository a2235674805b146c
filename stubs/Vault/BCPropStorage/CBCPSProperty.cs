// Stand-in: vault interop property table cell.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>One cell: its column and value.</summary>
	public class CBCPSProperty
	{
		public CBCPSColumnDef ColumnDef { get; set; }
		public object Value { get; set; }
	}
}
