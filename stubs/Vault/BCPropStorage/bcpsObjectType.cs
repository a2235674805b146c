// Stand-in: vault interop enum, property storage object kinds.
namespace BlueCieloECM.InnoCielo.Interop.BCPropStorage
{
	/// <summary>Property storage object kinds.</summary>
	public enum bcpsObjectType
	{
		bcpsObjectTable,
		bcpsObjectColumnDef,
		bcpsObjectColumnDefCollection,
		bcpsObjectRow,
		bcpsObjectRowCollection,
		bcpsObjectProperty
	}
}
