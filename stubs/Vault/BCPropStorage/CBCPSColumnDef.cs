// Stand-in: vault interop property table column definition.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>One column of a property table.</summary>
	public class CBCPSColumnDef
	{
		public string Name { get; set; }
		public string DispName { get; set; }
		public bcpsPropertyDirection Direction { get; set; }
		public bool Hidden { get; set; }
		public int Order { get; set; }
		public bcpsPropertyType PropType { get; set; }
	}
}
